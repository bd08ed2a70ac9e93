#region Using directives

using System.Text;

using FlexCel.Core;
#endregion


namespace FlexCel.Pdf
{
    internal static class Commands
    {
        internal static void MergeImpl(SimpleObjectC ByteValue, TPdfVersion ContextKey)
        {
			// OutputMode forces the 1.7 header whatever version was requested. Any version other
			// than 1.6 or 1.7 falls back to the 1.4 header.
			if (ByteValue.OutputMode || ContextKey == TPdfVersion.v17)
                TLigatureSubst.TestMethod1(ByteValue, TPdfTokens.GetString(TPdfToken.Header17));
            else if (ContextKey == TPdfVersion.v16)
                TLigatureSubst.TestMethod1(ByteValue, TPdfTokens.GetString(TPdfToken.Header16));
            else
                TLigatureSubst.TestMethod1(ByteValue, TPdfTokens.GetString(TPdfToken.Header14));

			//The bytes stored in this comment are to tell the network that this file is binary. They are specified as a recommendation in the spec. Acrobat is able to cope with
			//any PDF text file without these bytes, but other systems (like a http server) might not be able to do so.
			byte[] c = { 0x25, 0xE0, 0xE1, 0xE8, 0xE9, 0x0a, 0x25 };
            
            // The marker bytes follow the header directly. They start a comment line with bytes
            // above 127, then the newline, and then begin the next comment.
            ByteValue.GetRuleSet(c);

            TableItem.FindModelType(ByteValue, TPdfTokens.GetString(TPdfToken.HeaderComment));
        }

    }
    
}
