/*
 * Stores four simple fields and a ThreadScope. Clone copies the simple fields memberwise and gives
 * the copy the ThreadScope returned by ThreadScope.EditHsl.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class OverrideIgnore
	{
        internal bool ItemIndex;
		internal ThreadScope TableLocks;
		internal int SecondNameEnum;
		internal string AllExpressions;

        internal string XriScheme;

        public OverrideIgnore Clone()
        {
            OverrideIgnore o = (OverrideIgnore)MemberwiseClone();
            o.TableLocks = ThreadScope.EditHsl(TableLocks);
            return o;
        }
    }
}
