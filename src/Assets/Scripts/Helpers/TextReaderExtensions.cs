/*
 * Line-based reading helpers for text split into delimited fields.
 */
using System.IO;

public static class TextReaderExtensions 
{
	public static void SkipLines(this StringReader textReader, int lineCount)
	{
		for (int lineIndex = 0; lineIndex < lineCount; ++lineIndex)
		{
			textReader.ReadLine();
		}
	}

	public static string[] ReadWords(this TextReader textReader)
	{
		return ReadWords(textReader, ',');
	}

	/// <summary>
	/// Returns an empty array at the end of input; fields are split as they are, without trimming.
	/// </summary>
	public static string[] ReadWords(this TextReader textReader, char splitCharacter)
	{
		string textLine = textReader.ReadLine();
		return textLine != null ? textLine.Split(splitCharacter) : new string[0];
	}
}
