/*
 * Link annotation that points to a separate action object. The constructor keeps the given text
 * for Contents and stores a delimited PDF string made from that text's bytes after
 * ObjectScanner.GetBounds. ScaleRectangle takes the action's number from xref. ThenContains writes
 * the annotation with Subtype Link, an A reference and Contents, then writes the action object
 * itself.
 */
using FlexCel.Core;
using System.Text;
using System.Security.Cryptography;

namespace FlexCel.Pdf
{
    internal class SimpleExample : LeafPad
	{
        private string PendingWaits;
        private string FullnameRow;
        private int NotMaster;

        internal SimpleExample(double attributesNo, double PaperSizeType, double PjClassName, double accuracyFactor, string jmpTable)
            : base(attributesNo, PaperSizeType, PjClassName, accuracyFactor)
        {
            // Bytes are converted in both directions with the same KeySeq.LowerDashes encoding.
            byte[] saHash = ObjectScanner.GetBounds(KeySeq.LowerDashes.GetBytes(jmpTable));
            PendingWaits = Subscriptions.FixupElement(TPdfToken.OpenString) + KeySeq.LowerDashes.GetString(saHash, 0, saHash.Length) + Subscriptions.FixupElement(TPdfToken.CloseString);
            this.FullnameRow = jmpTable;
        }

        internal override int ScaleRectangle(FailFastLogger xref)
        {
            base.ScaleRectangle(xref);
            // NotMaster must be set here before ThenContains, which writes it as the A reference
            // and as the action object's number.
            NotMaster = xref.ColumnName16();
            return this.Character;
        }

        internal override void ThenContains(GoogleClient hdr, FailFastLogger xref, FullInput render)
        {
            TestAmbiguous(hdr, xref);
            QueryBlock.CalcMD5(hdr, TPdfToken.SubtypeName, TPdfToken.LinkName);
            QueryBlock.TestPullQuery(hdr, TPdfToken.AName, PersonForXml.MapAliases(NotMaster));

            QueryBlock.ParseBlobEntry(hdr, TPdfToken.ContentsName, FullnameRow);

            Input6(hdr, xref);
            // The action object is written only after Input6 has run for the annotation.
            PrintCharacter(hdr, xref);
        }


        private void PrintCharacter(GoogleClient hdr, FailFastLogger xref)
        {
            PersonForXml.Base64Encode(xref, hdr, NotMaster);

            QueryBlock.KillCursor(hdr);
            // The stored string is inserted as argument 0 of the LinkData format, using invariant
            // culture.
            ObjNameSym.OnPaste(hdr, string.Format(System.Globalization.CultureInfo.InvariantCulture, Subscriptions.FixupElement(TPdfToken.LinkData), PendingWaits));

            QueryBlock.AddPart(hdr);
            PersonForXml.IsOverridden(hdr);

        }

    }
}
