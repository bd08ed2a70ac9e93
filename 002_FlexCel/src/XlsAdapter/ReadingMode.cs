/*
 * Declares a HexFixture subtype that adds no members of its own, so it differs from its base only
 * by its type.
 */
using FlexCel.Core;
using EDFXDocumentInformation = FlexCel.XlsAdapter.Biff8.DocumentInformation;
using FlexCel.XlsAdapter.Biff8;
using Name = FlexCel.XlsAdapter.Biff8.Name;
using FlexCel.XlsAdapter.Biff2;
using Name2 = FlexCel.XlsAdapter.Biff2.Name;
using FlexCel.XlsAdapter.Biff5;
using Shape2 = FlexCel.XlsAdapter.Biff2.Shape;
using FlexCel.XlsAdapter.Biff3;


namespace FlexCel.XlsAdapter
{
    internal class ReadingMode : HexFixture
    {
        /// <summary>
        /// All three arguments go unchanged to the base constructor.
        /// </summary>
        internal ReadingMode(int SyntaxErrors, byte[] SubjectFormat, BindingInit Studio) : base(SyntaxErrors, SubjectFormat, Studio)
        {
        }
    }
}
