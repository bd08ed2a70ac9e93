/*
 * Holds a WordParser next to the BooleanPattern state. GenVar takes the base copy and gives it the
 * result of FixType in place of that reference, and a null parser stays null.
 */
namespace FlexCel.Core
{
    internal class BsonMaxKey : BooleanPattern
    {
        internal WordParser StateDisplay;

        internal BsonMaxKey(WordParser IsLocked): base()
        {
            StateDisplay = IsLocked;
        }

        internal override BooleanPattern GenVar()
        {
            BsonMaxKey b = (BsonMaxKey)base.GenVar();
            if (StateDisplay != null) b.StateDisplay = StateDisplay.FixType();
            return b;
        }
    }
}
