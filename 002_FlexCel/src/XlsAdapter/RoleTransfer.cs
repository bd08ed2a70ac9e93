using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal struct RoleTransfer
	{
		internal DefExpr SearchFor;
		internal bool? XmlData2;
        internal TObjectProperties TcpPortDescr;


        internal RoleTransfer EnumValueName()
		{
            // TcpPortDescr is not set on the copy, so it keeps its default value.
            return new RoleTransfer { SearchFor = SearchFor.UpdateJobData(), XmlData2 = XmlData2 };
        }
	}
}
