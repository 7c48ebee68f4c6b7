/// <summary>
/// The story letters shown on the letter screen before (and at the end of) a chapter's levels.
/// The names are the keys of the localised story strings; None means no letter.
/// </summary>
public enum LocalizedStoryStringID
{
	None,

	// Chapter 1
	Chap1_10_letter,
	Chap1_30_letter,
	Chap1_31_letter,
	Chap1_40_letter,
	Chap1_50_letter,
	Chap1_60_letter,
	Chap1_End_letter,
	Chap1_301_letter,
	Chap1_302_letter,
	Chap1_401_letter,
	Chap1_402_letter,
	Chap1_501_letter,
	Chap1_502_letter,

	// Chapter 2
	Chap2_10_letter,
	Chap2_20_letter,
	Chap2_30_letter,
	Chap2_40_letter,
	Chap2_50_letter,
	Chap2_60_letter,
	Chap2_70_letter,
	Chap2_End_letter,
	Chap2_101_letter,
	Chap2_301_letter,
	Chap2_302_letter,
	Chap2_401_letter,
	Chap2_601_letter,
	Chap2_602_letter,

	// Chapter 3
	Chap3_10_letter,
	Chap3_20_letter,
	Chap3_30_letter,
	Chap3_40_letter,
	Chap3_50_letter,
	Chap3_60_letter,
	Chap3_70_letter,
	Chap3_80_letter,
	Chap3_End_letter,
	Chap3_101_letter,
	Chap3_201_letter,
	Chap3_301_letter,
	Chap3_401_letter,
	Chap3_601_letter,
	Chap3_602_letter
}
