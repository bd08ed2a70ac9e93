/*
 * Writes a comment annotation. Its subtype and icon come from enum names, its contents from the
 * stored text, and its opacity is added only when TotalAmount is set.
 */
using FlexCel.Pdf;

namespace FlexCel.Pdf
{
	internal class FieldProjector: CInt64Id
	{
        private readonly string RvaTarget;
        private readonly TPdfCommentProperties MainBus;

		internal FieldProjector(double Border, double UserStackFrame, double IndexFilePath, double RoutePrefixUrl, string BucketColumn, TPdfCommentProperties Durable):
			base(Border, UserStackFrame, IndexFilePath, RoutePrefixUrl)
		{
            RvaTarget = BucketColumn;
            MainBus = Durable;
		}

		/// <summary>
		/// Runs the base step for its effects, but discards the base result and returns
		/// ApproveOnSetup instead.
		/// </summary>
		internal override int ExtendInfinite(DropModel LastAccessDate)
		{
			base.ExtendInfinite(LastAccessDate);
			return ApproveOnSetup;
		}

		internal override void IsKnownType(CronTrigger IsDebugging, DropModel ArgExpr, NaiveUriRouter Centimeters)
		{
			GetVariables(IsDebugging, ArgExpr);
			// The enum name is written as a PDF name, for example a CommentType member written
			// with a leading slash.
			Topics.LoadDefault(IsDebugging, TPdfToken.SubtypeName, "/" + Core.DoubleClass.EnumGetName(MainBus.CommentType));
			Topics.CreateIsFalse(IsDebugging, TPdfToken.ContentsName, RvaTarget);
            Topics.LoadDefault(IsDebugging, TPdfToken.NameName, "/" + Core.DoubleClass.EnumGetName(MainBus.Icon));

			// The CA entry uses TestNewSyntax, which does not clamp, so the opacity is written
			// with up to four decimals.
			if (IsDebugging.TotalAmount) Topics.LoadDefault(IsDebugging, TPdfToken.CAName, RandomClass.TestNewSyntax(MainBus.Opacity));

			// Tokenise closes the dictionary that GetVariables opened, so both must stay around
			// these entries.
			Tokenise(IsDebugging, ArgExpr);
		}
	}
}
