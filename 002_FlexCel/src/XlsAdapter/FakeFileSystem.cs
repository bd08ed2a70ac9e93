/*
 * Gives read access to three 32-bit values in Subscribed at offsets 0, 4 and 8; only the value at
 * offset 0 is writable. The copy method and every WhereClass hook call ThrowException with
 * ErrNotImplemented and the text "Align Rule". An instance can therefore be read and written
 * through PublicApi, but copying it or running any hook raises that error.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class FakeFileSystem : WhereClass
	{
		public FakeFileSystem(TDrawingRecordHeader targetWorkbook, TDrawingGroupCache str, TDrawingContext index, TContainerRecord fmt): base (targetWorkbook, str, index, fmt)
		{
		}

		internal long PublicApi
		{
			get { return FlexCel.Core.ByteArrayConverter.GetUInt32(Subscribed, 0); }
			set { FlexCel.Core.ByteArrayConverter.SetUInt32(Subscribed, 0, value); }
		}

		internal long VALUES
		{
			get { return FlexCel.Core.ByteArrayConverter.GetUInt32(Subscribed, 4); }
		}

		internal long Align
		{
			get { return FlexCel.Core.ByteArrayConverter.GetUInt32(Subscribed, 8); }
		}

		protected override TDrawingRecord GetTestBitmap(int leftMargin, int yCoor, TDrawingContext box, TDrawingGroupCache cell, TCopyContext context)
		{
			XlsMessages.ThrowException(XlsErr.ErrNotImplemented, "Align Rule");
			return null;
		}

		internal override bool TestMapReduce(EventLogTarget item)
		{
			XlsMessages.ThrowException(XlsErr.ErrNotImplemented, "Align Rule");
			return false;
		}

		internal override void PreOrder()
		{
			XlsMessages.ThrowException(XlsErr.ErrNotImplemented, "Align Rule");
		}

		internal override void GetLineIndent(int vOffset, int hOffset, TCopyContext context)
		{
			XlsMessages.ThrowException(XlsErr.ErrNotImplemented, "Align Rule");
		}


	}
}
