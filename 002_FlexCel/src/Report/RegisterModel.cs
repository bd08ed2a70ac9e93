/*
 * Pairs two strings, Binary and RepeatCount, that its constructor sets together.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
struct RegisterModel
	{
	public string Binary;
	public string RepeatCount;
	public RegisterModel(string aBinary, string aRepeatCount)
		{
		RepeatCount = aRepeatCount;
		Binary = aBinary;
		}
	}
}
