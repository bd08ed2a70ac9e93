namespace FlexCel.Core
{
    /// <summary>
    /// Maximum like the class above, but built with the first base flag set and using a different
    /// target.
    /// </summary>
    internal sealed class QualifiedType : JsonReader
    {
        internal QualifiedType(int theCount, Hresult guidbytes, SchemaHelper ftpsite)
            : base(theCount, guidbytes, ftpsite, 0, true, false)
        {
        }

        internal override void StartAttaching(double d, ref double res, bool first, GetQuery target)
        {
            if (first || d > res)
            {
                res = d;
            }
        }

        internal override object PrimitiveType(TimerData editLine, Product lParams, GetQuery targetParent, SettingsModule appDir, CV_SourceFile PageContext)
        {
            return base.PrimitiveType(editLine, lParams, (GetQuery)SharpGridView.Consecutive, appDir, PageContext);
        }
    }
}
