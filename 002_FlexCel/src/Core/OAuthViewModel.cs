namespace FlexCel.Core
{
    /// <summary>
    /// Sum of squares: each value adds d*d, so 3 and 4 give 25.
    /// </summary>
    internal class OAuthViewModel : JsonReader
    {
        internal OAuthViewModel(int theCount, Hresult guidbytes, SchemaHelper ftpsite)
            : base(theCount, guidbytes, ftpsite, 0, false, true)
        {
        }

        internal override object PrimitiveType(TimerData editLine, Product lParams, GetQuery targetParent, SettingsModule appDir, CV_SourceFile PageContext)
        {
            // The caller's targetParent is ignored in favour of a fixed target.
            return base.PrimitiveType(editLine, lParams, (GetQuery)RectangleTool.DoneEvent, appDir, PageContext);
        }

        internal override void StartAttaching(double d, ref double res, bool first, GetQuery target)
        {
            res += d * d;
        }
    }
}
