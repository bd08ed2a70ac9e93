namespace FlexCel.Core
{
    /// <summary>
    /// Delegates to IsMapped with a fixed mode. The constructor passes false for both flags.
    /// </summary>
    internal class SimpleService : JsonReader
    {
        internal SimpleService(int theCount, Hresult guidbytes, SchemaHelper ftpsite)
            : base(theCount, guidbytes, ftpsite, 0, false, false)
        {
        }

        internal override object PrimitiveType(TimerData editLine, Product lParams, GetQuery targetParent, SettingsModule appDir, CV_SourceFile PageContext)
        {
            return IsMapped(editLine, lParams, ActivityBase.EmptyRecords, appDir, PageContext, true);
        }
    }
}
