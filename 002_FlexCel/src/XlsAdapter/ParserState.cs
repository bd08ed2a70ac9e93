using System.Xml.Serialization;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class ParserState: LinearBase
	{
		internal ParserState(int stringCount, byte[] state, EnumClass enumClass):base(stringCount, state, enumClass)
		{}
	}
}
