/*
 * Plain TXlsRecord subclass; its constructor hands every argument to the base.
 */
using System.Xml.Serialization;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class HostArg: TXlsRecord
	{
		internal HostArg(int stringCount, byte[] state, TContinueRecord enumClass):base(stringCount, state, enumClass)
		{}
	}
}
