/*
 * TXlsRecord subclass with no state of its own, only a forwarding constructor.
 */
using System.Xml.Serialization;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class NoRootModule: TXlsRecord
	{
		internal NoRootModule(int stringCount, byte[] state, TContinueRecord enumClass):base(stringCount, state, enumClass)
		{}
	}
}
