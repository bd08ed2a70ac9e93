/*
 * Holds nothing of its own; the constructor passes everything to TXlsRecord.
 */
using System.Xml.Serialization;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class MapEntry: TXlsRecord
	{
		internal MapEntry(int stringCount, byte[] state, TContinueRecord enumClass):base(stringCount, state, enumClass)
		{}
	}
}
