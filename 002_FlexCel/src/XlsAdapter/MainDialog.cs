/*
 * TXlsRecord subclass with only a constructor forwarding its arguments to the base.
 */
using System.Xml.Serialization;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class MainDialog: TXlsRecord
	{
		internal MainDialog(int stringCount, byte[] state, TContinueRecord enumClass):base(stringCount, state, enumClass)
		{}
	}
}
