/*
 * Adds no behaviour to TXlsRecord; the constructor just forwards its three arguments.
 */
using System.Xml.Serialization;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class LeafFriendCls: TXlsRecord
	{
		internal LeafFriendCls(int stringCount, byte[] state, TContinueRecord enumClass):base(stringCount, state, enumClass)
		{}
	}
}
