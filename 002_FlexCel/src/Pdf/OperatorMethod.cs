/*
 * Holds one rule, made of three ushort sequences and a SharpenData list, and checks it around a
 * position: GetActiveRoute is matched forward from there, IsDebuggable backward before it, and
 * OriginalValue right after the forward match. ReadPage fills the fields and applies Shift when
 * CallMoveNext succeeds.
 */
namespace FlexCel.Pdf
{
    internal class OperatorMethod
    {
        #region Variables
        public ushort[] IsDebuggable;
        public ushort[] GetActiveRoute;
        public ushort[] OriginalValue;
        public SharpenData[] Shift;
        #endregion
    
        #region Internal methods
        internal bool CallMoveNext(OpenIdLogin MessageFactory, int FormattingType, 
            DateTimeParser ShowError, DateTimeParser AddDupTask, DateTimeParser DumbName, 
            bool KeysAsStrings, PixelOp ConnectionType, ushort XapFile, out int SpaPackage1 )
        {
            SpaPackage1 = 0;

            // Rejects early when a forward match with no skipped items would already run past the
            // end.
            if (MessageFactory.IsEnum(FormattingType + GetActiveRoute.Length - 1)) return false;


            int j = 0;
            int i = FormattingType - 1;
            while (j < GetActiveRoute.Length)
            {
                i++;
                if (MessageFactory.IsEnum(i)) return false;
                ushort ch = MessageFactory.LookupAlias(i);
                if (ConnectionType.DrawSpline(ch, XapFile)) continue;
                // When KeysAsStrings is set, each value is first mapped by the DateTimeParser for
                // its part: AddDupTask for the forward part, ShowError for the backward part,
                // DumbName for the part after. A missing mapper fails the match.
                if (KeysAsStrings)
                {
                    if (AddDupTask == null) return false;
                    ch = AddDupTask.OnConnection(ch);
                }
                if (GetActiveRoute[j] != ch) return false;
                j++;
            }

            if (IsDebuggable != null)
            {
                j = 0;
                // k is decremented before each read, so with FormattingType 1 the backward check
                // reads positions -1, -2 and so on; an IsEnum result of true at any of them fails
                // the match.
                int k = FormattingType - 1;
                while (j < IsDebuggable.Length)
                {
                    k--;
                    if (MessageFactory.IsEnum(k)) return false;
                    ushort ch = MessageFactory.LookupAlias(k);
                    if (ConnectionType.DrawSpline(ch, XapFile)) continue;
                    if (KeysAsStrings)
                    {
                        if (ShowError == null) return false;
                        ch = ShowError.OnConnection(ch);
                    }
                    if (IsDebuggable[j] != ch) return false;
                    j++;
                }
            }
        
            if (OriginalValue != null)
            {
                if (MessageFactory.IsEnum(FormattingType + GetActiveRoute.Length + OriginalValue.Length - 1)) return false;

                // The part after starts just past i, the last forward position, so items skipped
                // inside the forward match are not read again.
                int k = i;
                j = 0;
                while (j < OriginalValue.Length)
                {
                    k++;
                    if (MessageFactory.IsEnum(k)) return false;
                    ushort ch = MessageFactory.LookupAlias(k);
                    if (ConnectionType.DrawSpline(ch, XapFile)) continue;
                    if (KeysAsStrings)
                    {
                        if (DumbName == null) return false;
                        ch = DumbName.OnConnection(ch);
                    }
                    if (OriginalValue[j] != ch) return false;
                    j++;
                }
            }

            // The count leaves out the part after. For example, FormattingType 1 with two forward
            // values and one skipped item between them gives i = 3 and 3 - 1 + 2 = 4, which covers
            // positions 0 through 3.
            SpaPackage1 = i - FormattingType + 2;
            return true;
        }
        #endregion
    
    }
}
