/*
 * Holds a named custom table style as one StatementList slot per TTableStyleType value, indexed by
 * the value's int, plus a count of filled slots. Slots are filled one at a time by ParseMain or
 * all at once from a TCustomTableStyle by CreateImpl; Base64Member turns them back into a
 * TCustomTableStyle, and TimeTest copies them under a new name.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class TCustomTableStyleData
    {
        internal readonly string Name;
        internal readonly bool CanBeUsedAsPivotTable;
        internal readonly bool CanBeUsedAsTable;

        /// <summary>
        /// Number of non-null slots in FChildren; every method that fills slots keeps it in step.
        /// </summary>
        private int i_n = 0;

        private readonly StatementList[] FChildren = new StatementList[BaseType.EnumGetValues<TTableStyleType>().Length];

        public TCustomTableStyleData(string style, bool canBeUsedAsPivotTable, bool canBeUsedAsTable)
        {
            Name = style;
            CanBeUsedAsPivotTable = canBeUsedAsPivotTable;
            CanBeUsedAsTable = canBeUsedAsTable;
            i_n = 0;
        }

        public int Count
        {
            get
            {
                return i_n;
            }
        }

        internal void ParseMain(TTableStyleType flag, int size, int n)
        {
            if (n < 0) return;
            // Bad input is dropped without error: a negative index, a type outside the array, or a
            // type whose slot is taken, so the first entry for a type wins and Count stays
            // unchanged.
            if ((int)flag < 0 || (int)flag >= FChildren.Length) return;
            if (FChildren[(int)flag] != null) return;
            FChildren[(int)flag] = new StatementList(flag, size, n);
            i_n = checked(i_n + 1);
        }

        /// <summary>
        /// Returns the number of slots, not Count; one filled slot still gives the full enum size.
        /// </summary>
        internal int OnEndClose()
        {
            return FChildren.Length;
        }

        internal StatementList TranslateFlag(TTableStyleType flag)
        {
            // Gives null for an empty slot; there is no range check.
            return FChildren[(int)flag];
        }

        internal TCustomTableStyle Base64Member(TWorkbookGlobals tO)
        {
            TCustomTableStyle result = new TCustomTableStyle();

            result.Name = Name;
            result.CanBeUsedAsPivotTable = CanBeUsedAsPivotTable;
            result.CanBeUsedAsTable = CanBeUsedAsTable;

            for (int n = 0; n < BaseType.EnumGetValues<TTableStyleType>().Length; n = checked(n + 1))
            {
                if (FChildren[n] != null)
                {
                    // Only filled slots get a section, which GetVars then fills from the
                    // workbook's stored records.
                    result.CreateSection((TTableStyleType)n);
                    FChildren[n].GetVars(result[(TTableStyleType)n], tO);
                }
            }

            return result;
        }

        internal static TCustomTableStyleData CreateImpl(TCustomTableStyle style, TWorkbookGlobals odTO)
        {
            TCustomTableStyleData a = new TCustomTableStyleData(style.Name, style.CanBeUsedAsPivotTable, style.CanBeUsedAsTable);

            for (int n = 0; n < BaseType.EnumGetValues<TTableStyleType>().Length; n = checked(n + 1))
            {
                TTableStyleType flag = (TTableStyleType)n;
                a.FChildren[n] = StatementList.GenericUri(flag, style[flag], odTO);
                if (a.FChildren[n] != null) a.i_n = checked(a.i_n + 1);
            }

            return a;
        }

        internal TCustomTableStyleData TimeTest(string newName)
        {
            TCustomTableStyleData res = new TCustomTableStyleData(newName, CanBeUsedAsPivotTable, CanBeUsedAsTable);
            for (int i = 0; i < FChildren.Length; i = checked(i + 1))
            {
                if (FChildren[i] != null) res.FChildren[i] = FChildren[i].AddJobListener();
                // Count is copied rather than recounted; it matches because exactly the filled
                // slots are copied.
                res.i_n = i_n;
            }
            return res;
        }
    }
}
