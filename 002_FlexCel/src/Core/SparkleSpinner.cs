/*
 * Checked token that holds two integers and reports Connection.ByteBuffer from AverageColor.
 */
namespace FlexCel.Core
{
    internal class SparkleSpinner : Checked
    {
        internal SparkleSpinner(int OrderBy, int NoSpellCheck)
            : base(0)
        {
            OnKey = OrderBy;
            LogBox = NoSpellCheck;
        }

        internal override Connection AverageColor
        {
            get
            {
                return Connection.ByteBuffer;
            }
        }

        internal int OnKey;
        internal int LogBox;

        /// <summary>
        /// Two tokens match only if the base test passes, the other token is a SparkleSpinner, and
        /// both OnKey and LogBox agree.
        /// </summary>
        internal override bool RegisterPing(Client3 Verifier)
        {
            if (!base.RegisterPing(Verifier)) return false;

            SparkleSpinner Other = Verifier as SparkleSpinner;
            if (Other == null) return false;

            if (Other.OnKey != OnKey || Other.LogBox != LogBox) return false;

            return true;
        }
    }
}
