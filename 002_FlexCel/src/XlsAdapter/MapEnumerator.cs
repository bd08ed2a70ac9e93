/*
 * Keeps a list of WriteFn items together with a filtered copy of the attributes read for their
 * parent element, and writes both back out as one element. TestSum captures the attributes from a
 * Content, and SetAliases later writes them, then each item, and finishes with ParseValue. The
 * four range and rename methods pass their arguments unchanged to every non-null item in list
 * order. Rotate builds a converted copy through the subclass factory WithTypeName.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal abstract class MapEnumerator<T>
        where T : WriteFn
    {
        /// <summary>
        /// Stays null until TestSum runs, and while it is null SetAliases writes nothing at all.
        /// </summary>
        private TXlsxAttribute[] Buttons;      
        protected List<T> HandlerSource;

        /// <summary>
        /// Written as the cacheId value in place of any cacheId read into Buttons.
        /// </summary>
        abstract internal long OptionIndex{get; }
        /// <summary>
        /// Must return an empty instance of the concrete subclass, which Rotate then fills.
        /// </summary>
        abstract internal MapEnumerator<T> WithTypeName();

        protected MapEnumerator()
        {
            HandlerSource = new List<T>();
        }

        /// <summary>
        /// When FontFamily is true, invalid="true" goes first, ahead of the copied attributes.
        /// </summary>
        protected void TestSum(Content FullLength, bool FontFamily)
        {
            List<TXlsxAttribute> bts = new List<TXlsxAttribute>();
            if (FontFamily)
            {
                bts.Add(new TXlsxAttribute("", "invalid", "true", ""));
            }

            foreach (TXlsxAttribute bt in FullLength.OnesComplement())
            {
                // Dropped here: invalid comes only from the FontFamily flag, and SetAliases writes
                // refreshOnLoad and upgradeOnRefresh only when BlobString is true.
                if (bt.ShowHelpJson != "id" && bt.ShowHelpJson != "invalid" && bt.ShowHelpJson != "refreshOnLoad" && bt.ShowHelpJson != "upgradeOnRefresh")
                {
                    bts.Add(bt);
                }
            }

            Buttons = bts.ToArray();
        }

        internal void SetAliases(AXmlObject CustomerÆøå, string Interceptor, bool BlobString)
        {
            // If TestSum was never called, not even the start tag is written.
            if (Buttons == null) return;

            CustomerÆøå.TryStart(Interceptor, true);

            foreach (TXlsxAttribute bt in Buttons)
            {
                // Attributes in the xmlns namespace are not written from this list.
                if (bt.EmitEnabled == "http://www.w3.org/2000/xmlns/") continue;
                // cacheId keeps its position among the attributes but takes its value from
                // OptionIndex.
                if (bt.ShowHelpJson == "cacheId")
                {
                    CustomerÆøå.GetSpans6("cacheId", this.OptionIndex);
                    continue;
                }

                CustomerÆøå.UpdateWiki(bt.Bottle, bt.EmitEnabled, bt.ShowHelpJson, bt.AdditionalInfo);
            }

            if (BlobString)
            {
                CustomerÆøå.SaveAsXml("refreshOnLoad", true);
                CustomerÆøå.SaveAsXml("upgradeOnRefresh", true);
            }

            // Items are written after every attribute, in list order, and ParseValue is the final
            // call.
            foreach (T mp in HandlerSource)
            {
                mp.PlusRegister2(CustomerÆøå);
            }

            CustomerÆøå.ParseValue();
        }

        /// <summary>
        /// The same pattern holds in the next three methods: null entries are skipped and the
        /// others receive the arguments unchanged.
        /// </summary>
        internal void WrapResult(FlexCel.Core.TXlsCellRange ParentNode, int DotToken, int MINUTES, OperatorCast FooValue)
        {
            for (int i = 0; i < this.HandlerSource.Count; i++)
            {
                T mp1 = this.HandlerSource[i];
                if (mp1 == null) continue;
                mp1.TestEditAlpha(ParentNode, DotToken, MINUTES, FooValue);
            }
        }

        internal void IncludeEvent(FlexCel.Core.TXlsCellRange Departures, int Hamiltonian, int Supported, OperatorCast AutoFlush)
        {
            for (int i = 0; i < this.HandlerSource.Count; i++)
            {
                T mp1 = this.HandlerSource[i];
                if (mp1 == null) continue;
                mp1.JoinInto(Departures, Hamiltonian, Supported, AutoFlush);
            }
        }

        internal void GetServer(string IndentBlocks, string ReadMode)
        {
            for (int i = 0; i < this.HandlerSource.Count; i++)
            {
                T mp = this.HandlerSource[i];

                if (mp == null) continue;

                mp.GetNextLarger(IndentBlocks, ReadMode);
            }
        }

        internal void AcceptTypedRef(int ReflectedType, int AcceptWildcard, FLOAT10 WrappedProxy)
        {
            for (int i = 0; i < this.HandlerSource.Count; i++)
            {
                T mp = this.HandlerSource[i];

                if (mp == null) continue;

                mp.RunInference(ReflectedType, AcceptWildcard, WrappedProxy);
            }
        }

        /// <summary>
        /// Null items are left out of the copy, so its list can be shorter than this one. A null
        /// Buttons array stays null in the copy.
        /// </summary>
        internal virtual MapEnumerator<T> Rotate(OperatorCast AfterMap)
        {
            MapEnumerator<T> HasMembers = this.WithTypeName();
            for (int i = 0; i < HandlerSource.Count; i++)
            {
                T mp = this.HandlerSource[i];
                if (mp != null)
                {
                    // The casts go through object because T and AnyEnumerable are not related at
                    // compile time. A cast throws InvalidCastException if an item is not an
                    // AnyEnumerable or the converted result is not a T.
                    HasMembers.HandlerSource.Add((T)(object)AnyEnumerable.PointIsVertex((AnyEnumerable)(object)mp, AfterMap));
                }
            }

            if (Buttons != null) 
            {
                // The copy gets a new array, so later changes to one array do not affect the
                // other.
                HasMembers.Buttons = new TXlsxAttribute[this.Buttons.Length];

                for (int i = 0; i < HasMembers.Buttons.Length; i++)
                {
                    HasMembers.Buttons[i] = this.Buttons[i];
                }
            }

            return HasMembers;
        }
    }
}
