/*
 * Int enum of 24 members with values from 0 through 23 without gaps; with no access modifier, the
 * type is internal.
 */
namespace FlexCel.Render
{
	enum BraceStyle : int
	{
		IsJson = 0,
		ApiLogger = 1,
		ConstKey = 2,
		SasKeySetting = 3,
		AllWarnings = 4,
		ScriptPipeline = 5,
		References = 6,
		UseCookies = 7,
		Amazon = 8,
		UriRouter = 9,
		Subtraction = 10,
		LineStart = 11,
		Minimized = 12,
		StartIndex = 13,
		Public = 14,
		Megaphone = 15,
		ClearOne = 16,
		FnDo6 = 17,
		MaxBufferPages = 18,
		IsConverting = 19,
		MissingType = 20,
		FixedYear = 21,
		Labels = 22,
		Locker = 23,
	}
}
