using Thread2 = FlexCel.XlsAdapter.TXlsxChartSpace;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Holds only a string, an int and flags, so a memberwise clone is enough to copy it.
    /// </summary>
    internal class ResolveContext
    {
        internal string AccessKey;
		internal int CreateResource;
        internal TKeptXmlElementList SetterFn;

        internal ResolveContext Activate()
        {
            return (ResolveContext) MemberwiseClone();
        }

        #region Members used under their hash names
        // Each stands for the member named in its body (the chart writer's names: name, fmtId, extLst of pivotSource).
        internal ref string y63fd7b4669f04767b2a13aadc54a6ddc => ref AccessKey;
        internal ref int i7a31ea025e7f46e5b8e708abb8f39fa0 => ref CreateResource;
        internal ref TKeptXmlElementList w2741b40c838e4d348cabec64b929e195 => ref SetterFn;
        #endregion
    }
}
