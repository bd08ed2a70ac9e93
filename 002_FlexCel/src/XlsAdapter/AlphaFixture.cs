/*
 * Keeps three EventLogTarget references and mirrors each one's VALUES id into the record's
 * Subscribed bytes, so the links are held as plain numbers in the buffer and can be rebuilt from
 * them. The buffer holds 32-bit values: offset 0 is QpcValue, offsets 4, 8 and 12 are the ids of
 * slots 0 to 2, and offsets 16 and 20 are Zulu and WindowsShield. PreOrder and SetText turn stored
 * ids back into references, GetTestBitmap remaps them for a copy, and TestMapReduce drops a
 * removed target.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class AlphaFixture : WhereClass
	{
		/// <summary>
		/// Slot array, set to three entries by TestStrictRead and indexed 0 to 2 like the ids at 4
		/// + slot * 4; a null slot holds no resolved reference.
		/// </summary>
		private EventLogTarget[] STATIC;
		
		/// <summary>
		/// Ids for slots 0 and 1 held back until SetText looks them up in its shape map; zero means
		/// nothing is pending.
		/// </summary>
		private int Suceeded;
		private int DateRange;

		internal AlphaFixture(TDrawingRecordHeader targetWorkbook, TDrawingGroupCache str, TDrawingContext index, TContainerRecord fmt): base (targetWorkbook, str, index, fmt)
		{
			TestStrictRead();
		}

		/// <summary>
		/// Arguments of zero or less leave their value unwritten. With queueOverSelection the first
		/// two ids go to the pending fields for SetText; otherwise they are written straight into
		/// slots 0 and 1. The third id is always written directly.
		/// </summary>
		internal AlphaFixture(TDrawingRecordHeader targetWorkbook, int queueField, int dateRangeField, int conditionField, int factField, int selectionScopeField, bool queueOverSelection, TDrawingGroupCache str, TDrawingContext index, TContainerRecord fmt): base (targetWorkbook, str, index, fmt)
		{
			TestStrictRead();

			// Takes a value from the context's FirstQpcValue and keeps it at offset 0.
			QpcValue = index.FirstQpcValue.IsCommandFor();

			if (queueField > 0)
				if (queueOverSelection)
					Suceeded = queueField;
				else
					SetScrollData(0, queueField);

			if (dateRangeField > 0)
				if (queueOverSelection)
					DateRange = dateRangeField;
				else
					SetScrollData(1, dateRangeField);

			if (conditionField > 0)
				SetScrollData(2, conditionField);

			if (factField > 0)
				Zulu = factField;

			if (selectionScopeField > 0)
				WindowsShield = selectionScopeField;

			ExtensionsOnly = OsFlavor;
		}

		/// <summary>
		/// Replaces the slot array with three empty slots; both constructors and GetTestBitmap call
		/// it, so each instance starts with no resolved references.
		/// </summary>
		private void TestStrictRead()
		{
			STATIC = new EventLogTarget[3];
		}

		/// <summary>
		/// After the base copy, the new instance gets a new empty slot array. Each filled source
		/// slot is remapped through RehabService with the copy's ctx_raster, and the copy's id
		/// becomes the mapped target's VALUES, or 0 when nothing maps. Empty source slots stay
		/// empty, and their ids are not rewritten.
		/// </summary>
		protected override TDrawingRecord GetTestBitmap(int leftMargin, int yCoor, TDrawingContext box, TDrawingGroupCache cell, TCopyContext context)
		{
			AlphaFixture b = (AlphaFixture)base.GetTestBitmap(leftMargin, yCoor,  box, cell, context);

			b.TestStrictRead();
			for (int i = 0; i < 3; i++)
			{
				EventLogTarget f = STATIC[i];
				if (f != null)
				{
					b.STATIC[i] = (EventLogTarget)f.RehabService(context.ctx_raster);
				
					EventLogTarget ff = b.STATIC[i];
					if (ff != null)
						b.SetScrollData(i, ff.VALUES);
					else
                        b.SetScrollData(i, 0);
				}
			}

			// QpcValue comes from the destination box, not from this record.
			b.QpcValue = box.FirstQpcValue.IsCommandFor();
			return b;
		}

		/// <summary>
		/// Unsigned 32-bit value at offset 0 of Subscribed; the long type holds its full range.
		/// </summary>
		internal long QpcValue
		{
			get { return FlexCel.Core.ByteArrayConverter.GetUInt32(Subscribed, 0); }
			set { FlexCel.Core.ByteArrayConverter.SetUInt32(Subscribed, 0, value); }
		}

		/// <summary>
		/// The shapes a connector joins and the connection sites on them, under the names the
		/// sheet's drawing reads them by: slot 0 and Zulu are the start, slot 1 and WindowsShield
		/// the end (the order the constructor takes them in).
		/// </summary>
		internal EventLogTarget k7c2dd414ee0e44a088895cb8a5108e68 => STATIC[0];
		internal long lc564a654911f4fdebe7bcb0098bdea87 => Zulu;
		internal EventLogTarget m5b3a3476ce004299a092297f7cfa6f33 => STATIC[1];
		internal long x83696807d2ef420e9a8e6466e0f5a495 => WindowsShield;

		/// <summary>
		/// The connector this rule belongs to (slot 2), by which TypeTreeNode.ParseColor finds the rule of a shape id.
		/// </summary>
		internal EventLogTarget Shape => STATIC[2];

		/// <summary>
		/// Reads a slot's stored id: slot 0 is at offset 4, slot 1 at 8 and slot 2 at 12. Only 0 to
		/// 2 fall inside the id area; 3 would read offset 16, which is Zulu.
		/// </summary>
		internal long CreateMono(int colPos)
		{
			return FlexCel.Core.ByteArrayConverter.GetUInt32(Subscribed, 4 + colPos * 4);
		}

		/// <summary>
		/// Writes a slot's id at the same offsets CreateMono reads; writing 0 clears the id.
		/// </summary>
		internal void SetScrollData(int pos, long value)
		{
			FlexCel.Core.ByteArrayConverter.SetUInt32(Subscribed, 4 + pos * 4, value);
		}

		internal long Zulu
		{
			get { return FlexCel.Core.ByteArrayConverter.GetUInt32(Subscribed, 16); }
			set { FlexCel.Core.ByteArrayConverter.SetUInt32(Subscribed, 16, value); }
		}

		internal long WindowsShield
		{
			get { return FlexCel.Core.ByteArrayConverter.GetUInt32(Subscribed, 20); }
			set { FlexCel.Core.ByteArrayConverter.SetUInt32(Subscribed, 20, value); }
		}

		/// <summary>
		/// Clears every slot holding this exact reference and zeroes its id. It returns true only
		/// when slot 2 is empty, whatever happened to slots 0 and 1.
		/// </summary>
		internal override bool TestMapReduce(EventLogTarget item)
		{
			for (int i = 0; i < 3; i++)
				if (STATIC[i] == item)
				{
					STATIC[i] = null;
					SetScrollData(i, 0);
				}

			return STATIC[2] == null;
		}

		/// <summary>
		/// Rebuilds all three slots from their stored ids. After GetUsing(QpcValue) on the context,
		/// each id is searched in IsHole with CalcMD5, and a miss leaves that slot null. When the
		/// guard fails, the slots keep their previous values.
		/// </summary>
		internal override void PreOrder()
		{
			//This may happen when deking a file that is badly corrupted
			if (InlineField == null || InlineField.FirstQpcValue == null || InlineField.IsHole == null)
				return;

			InlineField.FirstQpcValue.GetUsing(QpcValue);
			for (int i = 0; i < 3; i++)
			{
				int pos;
				if (InlineField.IsHole.CalcMD5(CreateMono(i), out pos))
				{
					STATIC[i] = InlineField.IsHole[pos];
				}
				else
				{
					STATIC[i] = null;
				}
			}
		}

		/// <summary>
		/// Slots 0 and 1 come from the pending ids looked up in defdA, whose entry supplies its
		/// EventLogTarget through GetListRoot. If a pending id is found but yields no
		/// EventLogTarget, that slot and its id stay as they were. The pending ids are zeroed
		/// afterwards, so a second call clears slots 0 and 1 without touching their stored ids.
		/// </summary>
		internal override void SetText(TXlsxShapesById defdA)
		{
			//This may happen when deking a file that is badly corrupted
			if (InlineField == null || InlineField.FirstQpcValue == null || InlineField.IsHole == null)
				return;

			InlineField.FirstQpcValue.GetUsing(QpcValue);

			TContainerRecord fmt;

			if (Suceeded > 0 && defdA.TryGetValue(Suceeded, out fmt))
			{
				EventLogTarget o = fmt.GetListRoot<EventLogTarget >();
				if (o != null)
				{
					STATIC[0] = o;
					SetScrollData(0, o.VALUES);
				}
			}
			else STATIC[0] = null;

			Suceeded = 0;

			if (DateRange > 0 && defdA.TryGetValue(DateRange, out fmt))
			{
				EventLogTarget o = fmt.GetListRoot<EventLogTarget>();
				if (o != null)
				{
					STATIC[1] = o;
					SetScrollData(1, o.VALUES);
				}
			}
			else STATIC[1] = null;

			DateRange = 0;

			// Only slot 2 is resolved from its stored id here.
			for (int i = 2; i < 3; i++)
			{
				int pos;
				if (InlineField.IsHole.CalcMD5(CreateMono(i), out pos))
				{
					STATIC[i] = InlineField.IsHole[pos];
				}
				else
				{
					STATIC[i] = null;
				}
			}
		}

		/// <summary>
		/// Acts only when slot 2 is set and still maps to a target in context.ctx_raster; then the
		/// record built by CallInGuard for these offsets is passed to the context's CruxFamilies.
		/// </summary>
		internal override void GetLineIndent(int vOffset, int hOffset, TCopyContext context)
		{
			EventLogTarget cf = STATIC[2];
			if (cf != null && cf.RehabService(context.ctx_raster) != null && InlineField.FirstQpcValue != null)
			{
				InlineField.FirstQpcValue.CruxFamilies.UnDeleteFolder(TDrawingRecord.CallInGuard(this, vOffset, hOffset, InlineField, NullRoleId, context));
			}
		}

		/// <summary>
		/// Spec, Spec2 and Spec3 read slots 0, 1 and 2, the same references as the accessors above.
		/// </summary>
		internal EventLogTarget Spec
		{
			get { return STATIC[0]; }
		}
		internal EventLogTarget Spec2
		{
			get { return STATIC[1]; }
		}
		internal EventLogTarget Spec3
		{
			get { return STATIC[2]; }
		}
	}
}
