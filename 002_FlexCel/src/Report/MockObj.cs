/*
 * Both members are negative, -1 and -2, so the default 0 matches neither.
 */
namespace FlexCel.Report
{
	internal enum MockObj
	{
		Salt2 = -1,
		ErrorOutput = -2,
	}
}
