/*
 * BundlePipeline is a rule entry with two hooks that return false, meaning no match, unless
 * overridden. Type1Point3 adds a CommandFactory. FooValidator overrides UpdateIndices to shift the
 * value at position 0 by ReadQuery when Queues accepts that value.
 */
namespace FlexCel.Pdf
{
    abstract internal class Type1Point3 : BundlePipeline
    {
        internal CommandFactory Queues;
    }
    abstract internal class BundlePipeline
    {
        public const int RunOnce = 100;

        virtual public bool UpdateIndices(DataElement PlaParent, OrderItem OfficeLocation, int SomeCoolValue, HeapBuffer HttpBadGateway, ushort Matching)
        {
            return false;
        }

        virtual public bool BindModel(DataElement Pencil, OrderItem NodeType, int LoggerFactory, int[] LogOnType, int IsBinary, HeapBuffer ParsedValue, ushort RequestCountry)
        {
            return false;
        }
    }

    internal class FooValidator : Type1Point3
    {
        public int ReadQuery;
        public override bool UpdateIndices(DataElement ProfileValues, OrderItem AccountKey, int MyProperty, HeapBuffer Hotels, ushort NoMatches)
        {
            // A negative result from SetLineLength rejects the value: nothing is changed, and the
            // caller goes on to the next entry.
            if (Queues.SetLineLength(ProfileValues.GetBoundaries(0)) < 0) { return false; }
            // Stores the value at position 0 plus ReadQuery back as a ushort; 100 with ReadQuery 5
            // becomes 105.
            ProfileValues.SetTimeRange(0, (ushort)(ProfileValues.GetBoundaries(0) + ReadQuery));
            return true;
        }
    }
}
