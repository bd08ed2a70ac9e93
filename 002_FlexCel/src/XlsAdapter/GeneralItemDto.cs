/*
 * A ComboBoxWidget of kind 0x207 whose body holds a string encoded through ESConsts, and
 * HtmlEncode decodes that text again. It drops out of the generic path: GetIdAsync writes nothing,
 * both sizes are 0 and MovePrevious returns null. Its bytes therefore reach output only through
 * code such as GroupByInfo, which copies each piece of its chain into its own records.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class GeneralItemDto: ComboBoxWidget
    {
        internal GeneralItemDto(int IsCSSHack, byte[] AspectRatio, OptionValue RChevronToken)
            : base(IsCSSHack, AspectRatio, RChevronToken)
        {
        }

        internal GeneralItemDto(string UseXmlEncoding)
            : base(0x207, null, null)
        {
            ESConsts et = new ESConsts(EmailLU.TexCoords, UseXmlEncoding, (TRTFRun[])null, false);
            // The body is sized by SpreadSregToAX first and then filled starting at offset 0.
            ConsumerId = new byte[et.SpreadSregToAX()];
            et.ArrayToIList(ConsumerId, 0, true);
        }
        
        #region IStreamable Members
        internal override void GetIdAsync(PlainStylizer SmtpServer, ProdTypeB WebRootUrl, int TooltipText)
        {
        }
        #endregion

        #region IClonable Members
        protected override Shortie MovePrevious(MvxImageCache ObjectType)
        {
            return null;
        }
        #endregion

        #region IStreamable Members
        internal override int WhenLoop()
        {
            return 0;
        }

        internal override int InvokeCompiler()
        {
            return 0;
        }
        #endregion

        internal string HtmlEncode()
        {
            ComboBoxWidget el = this;
            int i = 0;
            // Passes this item and a start position of 0 by reference to ESConsts, and returns the
            // resulting AssemblyNameID.
            return new ESConsts(EmailLU.TexCoords, ref el, ref i).AssemblyNameID;
        }
    }
}
