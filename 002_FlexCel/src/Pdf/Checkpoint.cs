/*
 * PrefixAlias becomes 0x200d, one past CommandTexts; the others are explicit codes.
 */
namespace FlexCel.Pdf
{
	internal enum Checkpoint
	{
		CommandTexts = 0x200c,
		PrefixAlias,
		Strength = 6042,
		RightButton = 6070,
		OutAccess = 6086,
		FinishButton = 6081,
		Continuous = 6098,
	}
}
