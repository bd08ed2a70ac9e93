/*
 * A named argument value; FieldSpec matches arguments on CcString and reads SrcGroup.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
	internal struct PluginFixture
	{
        public string CcString;
        public object SrcGroup;

		public PluginFixture(string n, object v)
		{
            CcString = n;
            SrcGroup = v;
		}
	}
}
