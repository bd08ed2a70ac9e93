/*
 * Adds no members to TXlsRecord beyond the argument-forwarding constructor.
 */
using System.Xml.Serialization;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class ModelDto3: TXlsRecord
	{
		internal ModelDto3(int stringCount, byte[] state, TContinueRecord enumClass):base(stringCount, state, enumClass)
		{}
	}
}
