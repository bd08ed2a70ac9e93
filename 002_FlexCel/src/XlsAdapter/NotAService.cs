/*
 * TXlsRecord subclass built through a constructor that forwards all of its arguments to the base.
 */
using System.Xml.Serialization;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class NotAService: TXlsRecord
	{
		internal NotAService(int stringCount, byte[] state, TContinueRecord enumClass):base(stringCount, state, enumClass)
		{}

		internal void Forward4(TXlsCellRange input1, int cnt, int end, TCopyContext dto)
		{}

		internal void PopLocalMinima(TXlsCellRange z, int start1, int start2, TCopyContext closeClip)
		{}

	}
}
