/*
 * Pairs an integer page value with paper dimensions, both stored by the constructor exactly as
 * passed.
 */
namespace FlexCel.Pdf
{
	using FlexCel.Core;

	internal class DerivedType
	{
		internal int CbProlog;
		internal TPaperDimensions TwoFactorSms;

		internal DerivedType(
			int page,
			TPaperDimensions paperDimensions
		)
		{
			this.CbProlog = page;
			this.TwoFactorSms = paperDimensions;
		}
	}
}
