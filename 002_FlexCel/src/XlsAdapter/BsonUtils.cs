using System.Xml.Serialization;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class BsonUtils: LinearBase
	{
		internal BsonUtils(int stringCount, byte[] state, EnumClass enumClass):base(stringCount, state, enumClass)
		{}
	}
}
