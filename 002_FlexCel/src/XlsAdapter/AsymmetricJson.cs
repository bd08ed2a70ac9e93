/*
 * Walks a list of 2-byte entries starting at offset 4, using AssignSym as the cursor.
 */
namespace FlexCel.XlsAdapter
{
        internal class AsymmetricJson : MessagePart
        {
            internal AsymmetricJson(int ILRange, byte[] IsSetter, CookieParser ShowToDoList, BindingInit UncheckedToken)
                : base(ILRange, IsSetter, ShowToDoList, UncheckedToken)
            {
            }

                    /// See Also <see cref="T:MessagePart"/>
                    internal override bool MakeLookupKey()
                    {
                        // True once the entry at the cursor ends at or past the end of the data;
                        // with AssignSym 0 and 6 bytes, 4 + 2 = 6 ends it.
                        return checked(4 + (AssignSym + 1) * 2) >= GrfStateBits.Length;
                    }

                    /// See Also <see cref="T:MessagePart"/>
                    internal override ComLogManager TestExec()
                    {
                        ComLogManager ret = checked(new ComLogManager(CreateMatch(2) + AssignSym, Secure.GetCORVersion(CreateMatch(4 + AssignSym * 2)), THorizontalPageBreakList.BlockSize));
                        // Each call moves the cursor on, so repeated calls return successive
                        // entries.
                        AssignSym = checked(AssignSym + 1);
                        return ret;
                    }
        }
}
