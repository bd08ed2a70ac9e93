/*
 * TXlsRecord subclass whose constructor only passes its three arguments along.
 */
using System.Xml.Serialization;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class OptionInfo: TXlsRecord
	{
		internal OptionInfo(int stringCount, byte[] state, TContinueRecord enumClass):base(stringCount, state, enumClass)
		{}
	}
}
