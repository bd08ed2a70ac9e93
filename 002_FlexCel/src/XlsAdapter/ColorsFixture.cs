/*
 * TXlsRecord subclass whose only member is a constructor passing all arguments through.
 */
using System.Xml.Serialization;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class ColorsFixture: TXlsRecord
	{
		internal ColorsFixture(int stringCount, byte[] state, TContinueRecord enumClass):base(stringCount, state, enumClass)
		{}
	}
}
