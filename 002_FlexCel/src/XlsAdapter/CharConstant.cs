/*
 * Holds a list of attribute-bearing items, each of which holds its own list of child entries, and
 * fans calls out through both levels. CharConstant forwards three operations to each non-null
 * item, and each LeafUShort passes them on to its own non-null children. LeafUShort also filters
 * an attribute set in IsWhitespace and later writes it, followed by its children, through a
 * ComponentDTO in FindOperator. Test1760 and GetSafeField copy this two-level structure.
 */
using FlexCel.Core;
using FlexCel.XlsAdapter;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
    #region Private

    internal class CharConstant<K, T> where K : OrderDtoString where T : LeafUShort<K>
    {
        /// <summary>
        /// Backing list for UpdateMillis; it may hold null entries, which the forwarding loops
        /// skip.
        /// </summary>
        private List<T> LocalEnvVar;

        #region Constructors

        internal CharConstant()
            : base()
        {
            LocalEnvVar = new List<T>();
        }


        /// <summary>
        /// Returns the live list, not a copy, so callers that add or remove items change this
        /// container.
        /// </summary>
        internal List<T> UpdateMillis
        {
            get { return LocalEnvVar; }
        }

        #endregion

        internal void StoreDurably(TXlsCellRange Supported, int Restarted, int IsUnsafe, FlagsHandle PeopleList)
        {
            for (int i = 0; i < UpdateMillis.Count; i++)
            {
                T p = UpdateMillis[i];
                if (p != null) p.PrintBlankLine(Supported, Restarted, IsUnsafe, PeopleList);
            }
        }

        internal void GetPrimaryKeys(TXlsCellRange Jobgroup, int LParToken, int InKeyword, FlagsHandle ExitKindToken)
        {
            for (int i = 0; i < UpdateMillis.Count; i++)
            {
                T p = UpdateMillis[i];
                if (p != null) p.CastTest(Jobgroup, LParToken, InKeyword, ExitKindToken);
            }
        }

        /// <summary>
        /// Appends a copy of each item, made by its virtual GetSafeField, to CurrentTool's list;
        /// entries already in the target stay ahead of the new ones.
        /// </summary>
        internal virtual void Test1760(CharConstant<K, T> CurrentTool, FlagsHandle IsThreadSafe)
        {
            for (int i = 0; i < LocalEnvVar.Count; i++)
            {
                T itm = (T)LocalEnvVar[i].GetSafeField(IsThreadSafe);
                CurrentTool.LocalEnvVar.Add(itm);
            }
        }

        internal void Different(int RealObject, int IsBsonMaxKey, MisfireJob RangeValidator)
        {
            for (int i = 0; i < UpdateMillis.Count; i++)
            {
                T p = UpdateMillis[i];
                if (p != null) p.Close3(RealObject, IsBsonMaxKey, RangeValidator);
            }
        }

    }

    internal abstract class LeafUShort<T> where T : OrderDtoString
    {
        /// <summary>
        /// Null until IsWhitespace runs; while it is null, FindOperator writes nothing at all.
        /// </summary>
        private AddFilesTo7Zip[] OpacitySpinner;

        protected List<T> Poly1Idx;

        /// <summary>
        /// Written as the value of any cacheId attribute, in place of the stored one.
        /// </summary>
        internal abstract long CaseToken { get; }

        internal abstract LeafUShort<T> CreateEmpty();

        protected LeafUShort()
            : base()
        {
            Poly1Idx = new List<T>();
        }

        /// <summary>
        /// Builds the kept attribute set: with Placement true it starts with invalid="true", then
        /// adds every source attribute except id, invalid, refreshOnLoad and upgradeOnRefresh.
        /// Example: source id, name, invalid with Placement true gives invalid="true", name.
        /// </summary>
        protected void IsWhitespace(NamingRule SupportsMeta, bool Placement)
        {
            List<AddFilesTo7Zip> result = new List<AddFilesTo7Zip>();
            if (Placement)
            {
                result.Add(new AddFilesTo7Zip("", "invalid", "true", ""));
            }
            AddFilesTo7Zip[] a = SupportsMeta.PrintMethod();
            foreach (AddFilesTo7Zip abl in a)
            {
                if (abl.ObjectList != "id" && abl.ObjectList != "invalid" && abl.ObjectList != "refreshOnLoad" && abl.ObjectList != "upgradeOnRefresh")
                {
                    result.Add(abl);
                }
            }
            OpacitySpinner = result.ToArray();
        }

        /// <summary>
        /// Order of calls: AllAssetsEqual with IsTryCast, the stored attributes, the two HttpCache
        /// flags, each child's LoadLibrary, then ImportTypes. The two flags appear only through
        /// HttpCache, because IsWhitespace dropped them from the source set.
        /// </summary>
        internal void FindOperator(ComponentDTO SetupState, string IsTryCast, bool HttpCache)
        {
            if (OpacitySpinner == null) return;

            SetupState.AllAssetsEqual(IsTryCast, true);
            foreach (AddFilesTo7Zip attr in OpacitySpinner)
            {
                // Skips attributes in the XML namespace-declaration namespace.
                if (attr.OffExHdlr != "http://www.w3.org/2000/xmlns/")
                {
                    if (attr.ObjectList == "cacheId")
                    {
                        SetupState.AddEntries("cacheId", CaseToken);
                    }
                    else
                    {
                        SetupState.FromBgr(attr.VALUETYPE, attr.OffExHdlr, attr.ObjectList, attr.StructLayout);
                    }
                }
            }

            if (HttpCache)
            {
                SetupState.FatalTest("refreshOnLoad", true);
                SetupState.FatalTest("upgradeOnRefresh", true);
            }

            foreach (T m in Poly1Idx)
            {
                OrderDtoString k = (OrderDtoString)m;
                k.LoadLibrary(SetupState);
            }

            SetupState.ImportTypes();
        }

        /// <summary>
        /// This method and the next two pass their arguments unchanged to each non-null child, in
        /// list order.
        /// </summary>
        internal void PrintBlankLine(TXlsCellRange TotalIndexSize, int RemoveAccessor, int MenuBar, FlagsHandle Maximize)
        {
            for (int i = 0; i < Poly1Idx.Count; i++)
            {
                T p = Poly1Idx[i];
                if (p != null) p.CommonMethods(TotalIndexSize, RemoveAccessor, MenuBar, Maximize);
            }
        }

        internal void CastTest(TXlsCellRange SelectedThread, int StartTimeOfDay, int RegistrantName, FlagsHandle Flags64)
        {
            for (int i = 0; i < Poly1Idx.Count; i++)
            {
                T p = Poly1Idx[i];
                if (p != null) p.X86Module(SelectedThread, StartTimeOfDay, RegistrantName, Flags64);
            }
        }

        internal void Close3(int IsDead, int ComboBox, MisfireJob MaximumItems)
        {
            for (int i = 0; i < Poly1Idx.Count; i++)
            {
                T p = Poly1Idx[i];
                if (p != null) p.TraceTest(IsDead, ComboBox, MaximumItems);
            }
        }

        /// <summary>
        /// Builds the copy on CreateEmpty. Each non-null child must be an AssocFn at run time, or
        /// the cast throws InvalidCastException; null children are dropped, so [a, null, b] copies
        /// to two entries.
        /// </summary>
        internal virtual LeafUShort<T> GetSafeField(FlagsHandle RequestDate)
        {
            LeafUShort<T> res = CreateEmpty();
            for (int i = 0; i < Poly1Idx.Count; i++)
            {
                T ptg = Poly1Idx[i];
                if (ptg != null)
                {
                    res.Poly1Idx.Add((T)(object)AssocFn.RepairDatabase((AssocFn)(object)ptg, RequestDate));
                }
            }

            // The copy gets its own array, filled slot by slot, so replacing a slot in one leaves
            // the other unchanged.
            if (OpacitySpinner != null)
            {
                res.OpacitySpinner = new AddFilesTo7Zip[OpacitySpinner.Length];
                for (int i = 0; i < OpacitySpinner.Length; i++)
                {
                    res.OpacitySpinner[i] = OpacitySpinner[i];
                }
            }

            return res;
        }

        #endregion
    }
}
