/*
 * Empty TXlsRecord subclass, used as the base of LogWriterUtils and MiscExtensions.
 */
using System.Xml.Serialization;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class BsonUtils: TXlsRecord
	{
		internal BsonUtils(int stringCount, byte[] state, TContinueRecord enumClass):base(stringCount, state, enumClass)
		{}
	}
}
