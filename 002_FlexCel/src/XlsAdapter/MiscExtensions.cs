/*
 * BsonUtils subclass that adds nothing; its constructor forwards all three arguments.
 */
using System.Xml.Serialization;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class MiscExtensions: BsonUtils
	{
		internal MiscExtensions(int stringCount, byte[] state, TContinueRecord enumClass):base(stringCount, state, enumClass)
		{}
	}
}
