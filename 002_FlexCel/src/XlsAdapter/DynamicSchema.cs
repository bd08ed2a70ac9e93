/*
 * Holds one borrowed EventLogTarget reference and stores its VALUES id as a 32-bit value at offset
 * 4 of Subscribed, beside a context value at offset 0. PreOrder turns the stored id back into a
 * reference, and GetTestBitmap remaps it for a copy. TestMapReduce drops it when its target is
 * removed, and GetLineIndent emits a record only while the reference maps in the copy context.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class DynamicSchema : WhereClass
	{
		[Borrower] EventLogTarget FakeDnsIpsEnv;

		public DynamicSchema(TDrawingRecordHeader targetWorkbook, TDrawingGroupCache str, TDrawingContext index, TContainerRecord fmt): base (targetWorkbook, str, index, fmt)
		{
		}

		internal long Log
		{
			get { return FlexCel.Core.ByteArrayConverter.GetUInt32(Subscribed, 0); }
			set { FlexCel.Core.ByteArrayConverter.SetUInt32(Subscribed, 0, value); }
		}
		internal long Control
		{
			get { return FlexCel.Core.ByteArrayConverter.GetUInt32(Subscribed, 4); }
			set { FlexCel.Core.ByteArrayConverter.SetUInt32(Subscribed, 4, value); }
		}

		protected override TDrawingRecord GetTestBitmap(int leftMargin, int yCoor, TDrawingContext box, TDrawingGroupCache cell, TCopyContext context)
		{
			DynamicSchema b = (DynamicSchema)base.GetTestBitmap(leftMargin, yCoor,  box, cell, context);

			// With no reference set, the copy's id is not rewritten; a reference that doesn't map
			// gives the copy id 0.
			if (FakeDnsIpsEnv != null) 
			{
				b.FakeDnsIpsEnv = (EventLogTarget)FakeDnsIpsEnv.RehabService(context.ctx_raster);
				if (b.FakeDnsIpsEnv != null) b.Control = b.FakeDnsIpsEnv.VALUES;
				else b.Control = 0;
			}
			if (box.FirstQpcValue != null)
			{
				b.Log = box.FirstQpcValue.IsCommandFor();
			}

			return b;
		}

		/// <summary>
		/// Returns true whenever the reference is empty afterwards, including when it was already
		/// null before the call.
		/// </summary>
		internal override bool TestMapReduce(EventLogTarget item)
		{
			if (FakeDnsIpsEnv == item) 
			{
				FakeDnsIpsEnv = null;
				Control = 0;
			}

			return FakeDnsIpsEnv == null;
		}
		
		/// <summary>
		/// A failed guard clears the reference, so no earlier target stays linked.
		/// </summary>
		internal override void PreOrder()
		{
			//This may happen when deking a file that is badly corrupted
			if (InlineField == null || InlineField.FirstQpcValue == null || InlineField.IsHole == null)
			{
				FakeDnsIpsEnv = null;
				return;
			}
			InlineField.FirstQpcValue.GetUsing(Log);
			int pos;
			if (InlineField.IsHole.CalcMD5(Control, out pos))
			{
				FakeDnsIpsEnv = InlineField.IsHole[pos];
			}
			else
			{
				FakeDnsIpsEnv = null;
			}
		}

		internal override void GetLineIndent(int vOffset, int hOffset, TCopyContext context)
		{
			if (FakeDnsIpsEnv != null && FakeDnsIpsEnv.RehabService(context.ctx_raster) != null && InlineField.FirstQpcValue != null)
			{
				InlineField.FirstQpcValue.CruxFamilies.UnDeleteFolder(TDrawingRecord.CallInGuard(this, vOffset, hOffset, InlineField, NullRoleId, context));
			}
		}
	}
}
