/*
 * Holds four integers and prints them scaled to thousandths of a total. For example, 500 with
 * total 2000 becomes 250. A total of zero makes the quotient infinite or NaN, and the checked cast
 * then throws OverflowException.
 */
using System.Globalization;




namespace FlexCel.Pdf

{
	internal struct CecilMdbAddin

    {

		internal int AutoApproval;

        internal int ExecuteImpl;

        internal int ImplFlags;

        internal int Multiline;



        internal CecilMdbAddin(int node, int controlClassName, int unregisterFailed, int failureMessage)

        {

            AutoApproval = node;

            ImplFlags = unregisterFailed;

            ExecuteImpl = controlClassName;

            Multiline = failureMessage;

        }



        internal string HiWord(int total)

		{

            return checked((int)(AutoApproval * 1000.0 / total)).ToString(CultureInfo.InvariantCulture) + " " +

                   checked((int)(ExecuteImpl * 1000.0 / total)).ToString(CultureInfo.InvariantCulture) + " " +

                   checked((int)(ImplFlags * 1000.0 / total)).ToString(CultureInfo.InvariantCulture) + " " +

                   checked((int)(Multiline * 1000.0 / total)).ToString(CultureInfo.InvariantCulture);

        }

    }

}
