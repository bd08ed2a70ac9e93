/*
 * Comment annotation built from comment properties. It writes its subtype and icon as PDF names,
 * the comment text as Contents, and an opacity entry only when allowed.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class PdbFile : LeafPad
	{
        private string Birthday;
        private TPdfCommentProperties SeatTypeId;

        internal PdbFile(double attributesNo, double PaperSizeType, double PjClassName, double pjImportName, string to, 
            TPdfCommentProperties commentOptions)
            : base(attributesNo, PaperSizeType, PjClassName, pjImportName)
        {
            Birthday = to;
            this.SeatTypeId= commentOptions;
        }

        internal override int ScaleRectangle(FailFastLogger xref)
        {
            // Runs the base step and then returns Character.
            base.ScaleRectangle(xref);
            return this.Character;
        }

        internal override void ThenContains(GoogleClient hdr, FailFastLogger xref, FullInput render)
        {
            TestAmbiguous(hdr, xref);
            // The subtype name is a slash followed by the text GeoNearOptions.TestBAsA gives for
            // the CommentType enum value.
            QueryBlock.TestPullQuery(hdr, TPdfToken.SubtypeName, "/" + GeoNearOptions.TestBAsA(typeof(TPdfCommentType), SeatTypeId.CommentType));

			QueryBlock.ParseBlobEntry(hdr, TPdfToken.ContentsName, this.Birthday);
			QueryBlock.TestPullQuery(hdr, TPdfToken.NameName, "/" + GeoNearOptions.TestBAsA(typeof(TPdfCommentIcon), SeatTypeId.Icon));

	        // The CA opacity entry is written only when the header's OtherSub flag is set.
	        if (hdr.OtherSub)
	        {
		        QueryBlock.TestPullQuery(hdr, TPdfToken.CAName, StepDefinition.GetDimensions(SeatTypeId.Opacity));
	        }

	        Input6(hdr, xref);
        }
    }
}
