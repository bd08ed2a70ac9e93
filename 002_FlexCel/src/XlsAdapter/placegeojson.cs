/*
 * DoSave returns a new instance whose array has the same length, each element made by AnchorPoint1
 * from the original.
 */
namespace FlexCel.XlsAdapter
{
    internal class PlaceGeoJson
    {
        internal TYPTYPE[] CollectionType;

        internal PlaceGeoJson DoSave()
        {
            var Result = new PlaceGeoJson();

            // A null array gives a new instance whose array is also null.
            if (CollectionType == null) return Result;
            Result.CollectionType = new TYPTYPE[CollectionType.Length];
            for (int i = 0; i < CollectionType.Length; i++) Result.CollectionType[i] = CollectionType[i].AnchorPoint1();

            return Result;
        }

    }
}
