/*
 * Base for PDF resources that are referenced by a token prefix plus a number (Exited). The object
 * number (CaretRectangle) is allocated lazily on the first reference, and subclasses read it when
 * writing the object itself.
 */
using System.Text;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Pdf
{
	abstract class LogRecordType
	{
		protected int Exited;
		protected int CaretRectangle;
		readonly TPdfToken IsTableEntity;

		protected LogRecordType(int SegmentCount, TPdfToken Renderer)
		{
			Exited = SegmentCount;
			IsTableEntity = Renderer;
		}

		public void TestArray(PortFinder UrlPathSegment, SimpleMessage KeysAsStrings)
		{
			_FILETIME.CharNoCast(UrlPathSegment, TPdfTokens.GetString(IsTableEntity) + Exited.ToString(CultureInfo.InvariantCulture) + " ");

			// The number is allocated only once, so repeated references all point to the same
			// object.
			if (CaretRectangle <= 0)
				CaretRectangle = KeysAsStrings.GitLocalConfig();
			ZoomTool.BitXor(UrlPathSegment, CaretRectangle);
		}
	}
	abstract class UIRequestTools:LogRecordType
	{
		protected UIRequestTools(int LastExtentSize, TPdfToken Relevant): base(LastExtentSize, Relevant)
		{
			
		}
	}
}
