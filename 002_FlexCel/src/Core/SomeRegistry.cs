/*
 * Holds a double and a long count that combine into new instances. Most methods add both parts,
 * while SetObject multiplies the doubles. Every result starts with NumFails false and SchedName at
 * its default.
 */
namespace FlexCel.Core
{
    internal class SomeRegistry
    {
        public double CreatedAt;
        public long HasCurrent;
        public bool NumFails;
        public TFlxFormulaErrorValue SchedName;
        public SomeRegistry(double FormatMessage, long DefaultRadius2)
        {
            this.CreatedAt = FormatMessage;
            this.HasCurrent = DefaultRadius2;
            this.NumFails = false;
        }

        internal SomeRegistry GetBackend(SomeRegistry AddToDo)
        {
            return new SomeRegistry(CreatedAt + AddToDo.CreatedAt, HasCurrent + AddToDo.HasCurrent);
        }

        internal SomeRegistry SetObject(SomeRegistry LinePosition)
        {
            // A zero count acts as an identity, and the other instance itself is returned rather
            // than a copy. Example: (2, 1) with (3, 2) gives (6, 3).
            if (HasCurrent == 0) return LinePosition;
            if (LinePosition.HasCurrent == 0) return this;
            return new SomeRegistry(this.CreatedAt * LinePosition.CreatedAt, HasCurrent + LinePosition.HasCurrent);
        }

        internal SomeRegistry KeyFrameBlock(SomeRegistry Postpend, double SubCategory)
        {
            // SubCategory does not affect the result, and EndExists and GetFactory likewise ignore
            // their extra numbers.
            return new SomeRegistry(CreatedAt + Postpend.CreatedAt, HasCurrent + Postpend.HasCurrent);
        }

        internal SomeRegistry EndExists(SomeRegistry TextSnapshot, double ResizeWithGrip, int DummyDataTable)
        {
            return new SomeRegistry(CreatedAt + TextSnapshot.CreatedAt, HasCurrent + TextSnapshot.HasCurrent);
        }

        internal SomeRegistry GetFactory(SomeRegistry PublicBlobName, double HasThis)
        {
            return new SomeRegistry(CreatedAt + PublicBlobName.CreatedAt, HasCurrent + PublicBlobName.HasCurrent);
        }
    }
}
