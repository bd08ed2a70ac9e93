/*
 * TXlsRecord subclass with just a constructor forwarding its arguments.
 */
using System.Xml.Serialization;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class ThreadScope: TXlsRecord
	{
		internal ThreadScope(int stringCount, byte[] state, TContinueRecord enumClass):base(stringCount, state, enumClass)
		{}
	}
}
