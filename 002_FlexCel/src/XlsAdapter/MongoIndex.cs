/*
 * Plain TXlsRecord subclass; every constructor argument goes straight to the base.
 */
using System.Xml.Serialization;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class MongoIndex: TXlsRecord
	{
		internal MongoIndex(int stringCount, byte[] state, TContinueRecord enumClass):base(stringCount, state, enumClass)
		{}
	}
}
