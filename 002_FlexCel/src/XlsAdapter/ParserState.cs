/*
 * Adds nothing to TXlsRecord; the constructor forwards every argument unchanged.
 */
using System.Xml.Serialization;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class ParserState: TXlsRecord
	{
		internal ParserState(int stringCount, byte[] state, TContinueRecord enumClass):base(stringCount, state, enumClass)
		{}
	}
}
