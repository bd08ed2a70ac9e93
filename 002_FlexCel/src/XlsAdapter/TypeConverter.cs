/*
 * Links the record to one borrowed EventLogTarget, written into Subscribed as its VALUES id at
 * offset 4 (Cript) next to the context value at offset 0 (BrInstr). PreOrder turns the stored id
 * back into a reference, GetTestBitmap rewrites it for copies, and TestMapReduce zeroes it when
 * the target is removed.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class TypeConverter : WhereClass
	{
		[Borrower] EventLogTarget Opportunities;

		public TypeConverter(TDrawingRecordHeader targetWorkbook, TDrawingGroupCache str, TDrawingContext index, TContainerRecord fmt): base (targetWorkbook, str, index, fmt)
		{
		}

		internal long BrInstr
		{
			get { return FlexCel.Core.ByteArrayConverter.GetUInt32(Subscribed, 0); }
			set { FlexCel.Core.ByteArrayConverter.SetUInt32(Subscribed, 0, value); }
		}

		internal long Cript
		{
			get { return FlexCel.Core.ByteArrayConverter.GetUInt32(Subscribed, 4); }
			set { FlexCel.Core.ByteArrayConverter.SetUInt32(Subscribed, 4, value); }
		}

		protected override TDrawingRecord GetTestBitmap(int leftMargin, int yCoor, TDrawingContext box, TDrawingGroupCache cell, TCopyContext context)
		{
			TypeConverter b = (TypeConverter)base.GetTestBitmap(leftMargin, yCoor,  box, cell, context);

			if (Opportunities != null) 
			{
				b.Opportunities = (EventLogTarget)Opportunities.RehabService(context.ctx_raster);
				if (b.Opportunities != null) b.Cript = b.Opportunities.VALUES;
				else b.Cript = 0;
			}
			// BrInstr follows the destination box only when the box has a FirstQpcValue; otherwise
			// it is not rewritten.
			if (box.FirstQpcValue != null)
			{
				b.BrInstr = box.FirstQpcValue.IsCommandFor();
			}

			return b;
		}

		internal override bool TestMapReduce(EventLogTarget item)
		{
			if (Opportunities == item) 
			{
				Opportunities = null;
				Cript = 0;
			}

			return Opportunities == null;
		}
		
		/// <summary>
		/// Looks up the id Cript in IsHole after passing BrInstr to FirstQpcValue through GetUsing.
		/// A miss, or a context lacking any needed part, leaves no reference.
		/// </summary>
		internal override void PreOrder()
		{
			//This may happen when deking a file that is badly corrupted
			if (InlineField == null || InlineField.FirstQpcValue == null || InlineField.IsHole == null)
			{
				Opportunities = null;
				return;
			}
			InlineField.FirstQpcValue.GetUsing(BrInstr);
			int pos;
			if (InlineField.IsHole.CalcMD5(Cript, out pos))
			{
				Opportunities = InlineField.IsHole[pos];
			}
			else
			{
				Opportunities = null;
			}
		}

		/// <summary>
		/// Emits nothing unless the reference still maps into context.ctx_raster and the context
		/// has a FirstQpcValue.
		/// </summary>
		internal override void GetLineIndent(int vOffset, int hOffset, TCopyContext context)
		{
			if (Opportunities != null && Opportunities.RehabService(context.ctx_raster) != null && InlineField.FirstQpcValue != null)
			{
				InlineField.FirstQpcValue.CruxFamilies.UnDeleteFolder(TDrawingRecord.CallInGuard(this, vOffset, hOffset, InlineField, NullRoleId, context));
			}
		}


	}
}
