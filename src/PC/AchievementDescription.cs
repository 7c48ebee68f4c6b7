using System.Collections.Generic;

/// <summary>
/// One achievement as the social game network describes it: the fields are, in order, the identifier,
/// the points it is worth, the title, and the descriptions before and after it is earned.
/// </summary>
public class AchievementDescription
{
	private const int IDField = 0;
	private const int TitleField = 2;

	public AchievementDescription(List<string> fields)
	{
		ID = fields.Count > IDField ? fields[IDField] : string.Empty;
		Title = fields.Count > TitleField ? fields[TitleField] : string.Empty;
	}

	public string ID { get; private set; }

	public string Title { get; private set; }
}
