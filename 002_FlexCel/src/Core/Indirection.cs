namespace FlexCel.Core
{
    /// <summary>
    /// Product: the first value seeds the result and each later value multiplies it.
    /// </summary>
    internal class Indirection : JsonReader
    {
        internal Indirection(int theCount, Hresult guidbytes, SchemaHelper ftpsite)
            : base(theCount, guidbytes, ftpsite, 0, false, true)
        {
        }

        internal override object PrimitiveType(TimerData editLine, Product lParams, GetQuery targetParent, SettingsModule appDir, CV_SourceFile PageContext)
        {
            return base.PrimitiveType(editLine, lParams, (GetQuery)ViewModel3.GenericParam, appDir, PageContext);
        }

        internal override void StartAttaching(double d, ref double res, bool first, GetQuery target)
        {
            // Seeding from the first value keeps an initial res of 0 from forcing the product to
            // 0.
            if (first) res = d;
            else res *= d;
        }
    }
}
