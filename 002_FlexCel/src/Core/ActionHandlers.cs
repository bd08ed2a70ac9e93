namespace FlexCel.Core
{
    /// <summary>
    /// Sum: each value is added to the running result.
    /// </summary>
    internal class ActionHandlers : JsonReader
    {
        internal ActionHandlers(int theCount, Hresult guidbytes, SchemaHelper ftpsite)
            : base(theCount, guidbytes, ftpsite, 0, false, true)
        {
        }

        internal override object PrimitiveType(TimerData editLine, Product lParams, GetQuery targetParent, SettingsModule appDir, CV_SourceFile PageContext)
        {
            // The target passed to the base is replaced by a fixed one, so the caller's
            // targetParent is ignored.
            return base.PrimitiveType(editLine, lParams, (GetQuery)DetailDto.TCount, appDir, PageContext);
        }

        internal override void StartAttaching(double d, ref double res, bool first, GetQuery target)
        {
            res += d;
        }
    }
}
