/*
 * Builds a record of number 4109 from a string and reads the string back. Both directions go
 * through ESConsts with EmailLU.SuspendResume, and the text sits after the first two bytes of the
 * buffer.
 */
namespace FlexCel.XlsAdapter
{
using FlexCel.Core;
using FlexCel.Render;



internal class ByteEnum : AccountStrings
{
    internal ByteEnum(int N, byte[] Data, OptionValue Options): base(N, Data, Options){}

    internal static ByteEnum CheckNumeric(string ValueStr)
    {
        ESConsts D = new ESConsts(EmailLU.SuspendResume,ValueStr,(TRTFRun[])null,true);

        // The buffer is sized to what ESConsts reports for the text plus two leading bytes. The
        // checked addition throws OverflowException instead of wrapping to a negative size.
        int numChars = checked(D.SpreadSregToAX() + 2);
        ByteEnum Ret = new ByteEnum(4109, new byte[numChars],null);
        

        // Writes the encoded text starting at offset 2, which is the offset LBracketToken reads
        // from.
        D.EnqueueMessage(Ret.ConsumerId, 2);
        return Ret;
    }

    internal string LBracketToken
    {
        get
        {
            ComboBoxWidget Temp = this;
            int ofs = 2;
            // ESConsts takes the record and offset by ref and parses the text from offset 2. Only
            // its AssemblyNameID result is kept.
            return new ESConsts(EmailLU.SuspendResume, ref Temp, ref ofs).AssemblyNameID;
        }
    }

}

}
