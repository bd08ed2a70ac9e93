using System.Xml.Serialization;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class MainDialog: TXlsRecord
	{
		internal MainDialog(int stringCount, byte[] state, EnumClass enumClass):base(stringCount, state, enumClass)
		{}
	}
}
