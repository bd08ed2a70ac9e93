namespace FlexCel.Core
{
    /// <summary>
    /// Maximum: the first value is always taken, and after that only larger ones replace it.
    /// </summary>
    internal sealed class EditTextBox : JsonReader
    {
        internal EditTextBox(int theCount, Hresult guidbytes, SchemaHelper ftpsite)
            : base(theCount, guidbytes, ftpsite, 0, false, false)
        {
        }

        internal override void StartAttaching(double d, ref double res, bool first, GetQuery target)
        {
            // Checking first keeps an all-negative list from returning the starting value of res.
            if (first || d > res)
            {
                res = d;
            }
        }

        internal override object PrimitiveType(TimerData editLine, Product lParams, GetQuery targetParent, SettingsModule appDir, CV_SourceFile PageContext)
        {
            return base.PrimitiveType(editLine, lParams, (GetQuery)SharpGridView.IsInDesignMode, appDir, PageContext);
        }
    }
}
