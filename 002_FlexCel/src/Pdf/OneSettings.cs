/*
 * Gathers the resources a content stream uses and writes them as one resource dictionary. Fonts
 * are stored by key, and each other kind of object goes into its own list, kept sorted and free of
 * duplicates by binary search. IsEolChar writes the dictionary once everything has been added,
 * handing the stored collections to EnumTypeExpr writers.
 */
using System.Collections.Generic;



#nullable disable
namespace FlexCel.Pdf
{
    internal class OneSettings
    {
        readonly SystemSettings ToAs2Pattern = new SystemSettings();

        private readonly List<DynamicErasure> ThisBinding = new List<DynamicErasure>();

        private readonly List<MachineKeyUtil> DecrementRole = new List<MachineKeyUtil>();

        private readonly List<SpritedImage> Ranges = new List<SpritedImage>();

        private readonly List<LeafFriendFcn> NumberToSkip = new List<LeafFriendFcn>();

        private readonly List<APersistentMap> BoolObj = new List<APersistentMap>();

        private readonly List<AttrSlotSym> BufferLength = new List<AttrSlotSym>();

        public void OpenNamespace(string key, BackingField data)
        {
            ToAs2Pattern[key] = data;
        }


        internal void WriteDouble(DynamicErasure aFilteredDynamic)
        {
            // A null comparer means the default comparison, so items must be comparable, as
            // SpritedImage is. A negative result is the complement of the insertion point, for
            // example ~1 for B in [A, C], which keeps the order. An item that compares equal is
            // not added again.
            int i = ThisBinding.BinarySearch(0, ThisBinding.Count, aFilteredDynamic, null);

            if (i < 0)
                ThisBinding.Insert(~i, aFilteredDynamic);
        }

        internal void ReadRegex(MachineKeyUtil avalue)
        {
            int i = DecrementRole.BinarySearch(0, DecrementRole.Count, avalue, null);

            if (i < 0)
                DecrementRole.Insert(~i, avalue);
        }

        internal void GetMessages(SpritedImage aValue)
        {
            int i = Ranges.BinarySearch(0, Ranges.Count, aValue, null);

            if (i < 0)
                Ranges.Insert(~i, aValue);
        }

        internal void TestTDelegate(LeafFriendFcn aValue)
        {
            int i = NumberToSkip.BinarySearch(0, NumberToSkip.Count, aValue, null);

            if (i < 0)
                NumberToSkip.Insert(~i, aValue);
        }
        internal void TestMapGuid(AttrSlotSym aValue)
        {
            int i = BufferLength.BinarySearch(0, BufferLength.Count, aValue, null);

            if (i < 0)
                BufferLength.Insert(~i, aValue);
        }

        internal void FindIdMember(APersistentMap aValue)
        {
            int i = BoolObj.BinarySearch(0, BoolObj.Count, aValue, null);

            if (i < 0)
                BoolObj.Insert(~i, aValue);
        }


        /// <summary>
        /// The Resources name comes first, then an opened dictionary that the final ForwardEmail
        /// closes. aNextRefObj is passed on by reference, so FromBgra can advance it.
        /// </summary>
        internal void IsEolChar(SimpleObjectC Stream, ArraySeq_bool aUseCheckpoints, ref int aNextRefObj)
        {
            TableItem.FindModelType(Stream, TPdfTokens.GetString(TPdfToken.ResourcesName));
            ReplayStorage.InferWithType(Stream);

            EnumTypeExpr.ServerStatus(Stream, aUseCheckpoints, ToAs2Pattern);
            EnumTypeExpr.Test2Completed(Stream, aUseCheckpoints, ThisBinding);
            EnumTypeExpr.FromBgra(Stream, aUseCheckpoints, DecrementRole, Ranges, NumberToSkip, ref aNextRefObj);
            EnumTypeExpr.ToPercent(Stream, aUseCheckpoints, BufferLength);

            ReplayStorage.ForwardEmail(Stream);
        }
    }
}
