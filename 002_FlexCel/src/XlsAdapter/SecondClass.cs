/*
 * Keeps an indexed list of BoolParser entries that grows on demand, and forwards bulk operations
 * to each entry in index order. GetUnixTime pads AllGraphs with fresh SetOnInsert entries up to
 * the requested index and then hands it a ComposedCast; FieldTypeOf builds that object.
 * IAmSomeMethod collects one MoveInfo across all entries, and SettingsStream is a separate
 * UniquePolicy updated only through TestAll.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
#pragma warning disable 1591

    internal class SecondClass : ScriptState
    {
        internal UniquePolicy SettingsStream;

        internal BoolParser GetDocument(int PasswordFormat)
        {
            // The cast relies on entries being BoolParser, which is what SetOnInsert creates.
            return (BoolParser)this[PasswordFormat];
        }

        internal void GetUnixTime(FlexCel.Core.ComposedCast CursorPosition, int MemberProvider)
        {
            // This adds MemberProvider − Devices + 1 entries; for example, Devices 3 and
            // MemberProvider 5 adds three. When MemberProvider is below Devices, nothing is added.
            for (int i = Devices; i <= MemberProvider; i++) AllGraphs.Add(SetOnInsert(0));
            this[MemberProvider].ToRatio(CursorPosition);
        }


        public MoveInfo IAmSomeMethod()
        {
            MoveInfo extreemeValues = new MoveInfo();
            {
                // Every entry updates the same MoveInfo, so the result combines all of them.
                for (int i = 0; i < Devices; i++)
                {
                    GetDocument(i).IsOnSurface(extreemeValues);
                }
            }
            return extreemeValues;
        }

        protected override BigIntOps SetOnInsert(int NextActionTime)
        {
            return new BoolParser();
        }

        internal void OpenMaster(OrderForm CreditText, QueryScript RequestedBy, bool AssetsDir, RangeSlider TypeRequested)
        {
            for (int i = 0; i < Devices; i++)
                GetDocument(i).GetSignature(CreditText, i, RequestedBy, AssetsDir, TypeRequested);
        }

        internal void GetRegisters(QueryScript OldReference)
        {
            for (int i = 0; i < Devices; i++)
                GetDocument(i).OpenSCManager(i, OldReference);
        }

        internal bool GlobalSelector(int WeeklyToken)
        {
            // Returns true only for an in-range index whose slot is non-null and holds at least
            // one item. The range checks come first so AllGraphs is never indexed out of bounds.
            return WeeklyToken >= 0 && WeeklyToken < Devices && AllGraphs[WeeklyToken] != null && this[WeeklyToken].Count > 0;
        }

        internal void FieldTypeOf(int ShouldShow, int DelegateType, TRichString ModifierTokens, string ImageName, OrderForm Libexec,
            TImageProperties MyselfConst, ExcelFile IsFreeOfCharge, QueryScript MenuOrder, bool IsWrapper)
        {            
            // The built expression is wrapped with DelegateType and -1, then stored at index
            // ShouldShow.
            FlexCel.Core.TypeExpression functionDefaultValueExpress = new FlexCel.Core.TypeExpression(ShouldShow, DelegateType, ModifierTokens, ImageName, Libexec,
                MyselfConst, IsFreeOfCharge, MenuOrder, IsWrapper);

            GetUnixTime(new FlexCel.Core.ComposedCast(DelegateType, -1, functionDefaultValueExpress), ShouldShow);
        }

        internal void TestAll(InputNode RegisterValue)
        {
            UniquePolicy.AutoReloadTest(ref SettingsStream, RegisterValue);
        }
    }
#pragma warning restore 1591
 
}
