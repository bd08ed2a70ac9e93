/*
 * TXlsRecord subclass whose constructor simply hands its arguments to the base.
 */
using System.Xml.Serialization;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class Model4: TXlsRecord
	{
		internal Model4(int stringCount, byte[] state, TContinueRecord enumClass):base(stringCount, state, enumClass)
		{}
	}
}
