/*
 * Value object that extends MapObservable with six readonly settings next to the two base ints.
 * TryMoveNext compares the six settings, and CreateNullable copies everything into a new instance.
 */
using FlexCel.XlsAdapter;

namespace FlexCel.XlsAdapter
{
    internal class EffectsManager : MapObservable
    {
        internal readonly bool IdNumber;
        internal readonly bool CaretBrush;
        internal readonly double CustomerID;
        internal readonly int XmlOpenTag;
        internal readonly int Family;
        internal readonly int GroupHasItems;


        /// <summary>
        /// All six settings keep their defaults of false and 0.
        /// </summary>
        public EffectsManager()
            :
            base(0, 0)
        {
        }

        internal EffectsManager(int NeedLocation, int SiteBase, bool ZoomCollection, bool MockTaskItems, double SpaRoom13, int IsInvalid, int FakeEvents, int PInvokeInfo)
            :
            base(NeedLocation, SiteBase)
        {
            IdNumber = ZoomCollection;
            CaretBrush = MockTaskItems;
            CustomerID = SpaRoom13;
            XmlOpenTag = IsInvalid;
            Family = FakeEvents;
            GroupHasItems = PInvokeInfo;
        }

        public override bool TryMoveNext(MapObservable EnumBraceStyle)
        {
            // Returns false for null or another type. Otherwise it is true when all six settings
            // match; CustomerID is compared with double ==, so NaN never matches.
            EffectsManager IndentCodeBlockBy = EnumBraceStyle as EffectsManager; if (IndentCodeBlockBy == null) return false;
            return IdNumber == IndentCodeBlockBy.IdNumber && CaretBrush == IndentCodeBlockBy.CaretBrush && CustomerID == IndentCodeBlockBy.CustomerID && XmlOpenTag == IndentCodeBlockBy.XmlOpenTag && Family == IndentCodeBlockBy.Family && GroupHasItems == IndentCodeBlockBy.GroupHasItems;
        }

        /// <summary>
        /// Passes JsonType and ObjectCache back as the two base ints, together with the six
        /// settings.
        /// </summary>
        public override MapObservable CreateNullable() { return new EffectsManager(JsonType, ObjectCache, IdNumber, CaretBrush, CustomerID, XmlOpenTag, Family, GroupHasItems); }
    }
}
