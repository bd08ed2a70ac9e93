/*
 * Adds nothing to TXlsRecord; its constructor passes all three arguments through.
 */
using System.Xml.Serialization;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class ThreeExtension: TXlsRecord
	{
		internal ThreeExtension(int stringCount, byte[] state, TContinueRecord enumClass):base(stringCount, state, enumClass)
		{}
	}
}
