/*
 * Adds nothing to TXlsRecord beyond a constructor forwarding every argument to it.
 */
using System.Xml.Serialization;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class CoffGroupSym: TXlsRecord
	{
		internal CoffGroupSym(int stringCount, byte[] state, TContinueRecord enumClass):base(stringCount, state, enumClass)
		{}
	}
}
