/*
 * Gives a drawing text box access to its text, alignment, rotation and locked flag by casting
 * Thisadjust to TTextObjectData and reading or writing that object's fields. Both alignments share
 * bit groups of Event7prepare, and rotation is a small code in OrigPos. Each setter therefore
 * turns a FlexCel.Core enum into those raw values, and the getters read them back through
 * ReleaseLease, AddNonceRow and OrigPos. Text goes in through RunQueries and comes out through
 * TestForeignKey. NormalCurve hands a workbook and a formula source to the same object.
 */
namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Drawing record that exposes a text box's text, alignment and rotation by casting Thisadjust
	/// to TTextObjectData. Every member here assumes that cast succeeds.
	/// </summary>
	internal class TClientTextBox : TClientData
	{
		#region Constructors
		internal TClientTextBox(TDrawingRecordHeader header, TDrawingGroupCache owner, TDrawingContext context, TContainerRecord parent)
			:base(header, owner, context, parent)
		{
		}

		/// <summary>
		/// Builds a new record from a fresh header with Pre 0, the Id shown and size 0, then sets
		/// ExtensionsOnly to 0 after the base constructors have run.
		/// </summary>
		internal TClientTextBox(TDrawingGroupCache owner, TDrawingContext context, TContainerRecord parent): base(new TDrawingRecordHeader(0, 61453, 0L), owner, context, parent)
		{
			this.ExtensionsOnly = 0;
		}
		#endregion


		/// <summary>
		/// Returns the rich string that TestUnmap builds on the cast object, with the workbook
		/// passed through.
		/// </summary>
		internal FlexCel.Core.TRichString TestForeignKey(FlexCel.Core.ExcelFile workbook)
		{
			return ((TTextObjectData)this.Thisadjust).TestUnmap(workbook);
		}

		/// <summary>
		/// Stores the text and its font list on the cast object through IsBaseOf and returns
		/// nothing.
		/// </summary>
		internal void RunQueries(FlexCel.Core.TRichString text, FlexCel.Core.IFlexCelFontList fontList)
		{
			((TTextObjectData)this.Thisadjust).IsBaseOf(text, fontList);
		}

		/// <summary>The text is locked (<see cref="TextLocked"/>), under the name the drawing sets it by.</summary>
		internal bool LockedText
		{
			get { return TextLocked; }
			set { TextLocked = value; }
		}

		/// <summary>Horizontal and vertical alignment, locked text and rotation of the text, under the names the
		/// xlsx writer (VML text boxes and form controls) reads them by.</summary>
		internal FlexCel.Core.THFlxAlignment yf54135ad6b714dab97c48ab5911e06c8 { get { return HAlignment; } }
		internal FlexCel.Core.TVFlxAlignment j964be1f3d19540fd8685972acd5f2d2d { get { return VAlignment; } }
		internal bool y3ae8d1edf8a2436d9b1673b43dca0439 { get { return TextLocked; } }
		internal FlexCel.Core.TTextRotation q45b78227e05842efa75ade534bf5d871 { get { return TextRotation; } }

		/// <summary>
		/// Reads and writes a flag stored directly on the cast object, unlike the alignments, which
		/// share one bit field and need masking.
		/// </summary>
		internal bool TextLocked
		{
			get
			{
				return ((TTextObjectData)this.Thisadjust).k1a1a5356f4fa4f8f830a10fa4d833354;
			}
			set
			{
				((TTextObjectData)this.Thisadjust).k1a1a5356f4fa4f8f830a10fa4d833354 = value;
			}
		}

		internal FlexCel.Core.THFlxAlignment HAlignment
		{
			get
			{
				return (FlexCel.Core.THFlxAlignment)((TTextObjectData)this.Thisadjust).ReleaseLease();
			}
			// Clears bits 1 to 3 (mask 14) first so the old value cannot merge with the new one,
			// then ORs in the code shifted left by one: center 4, right 6, justify 8, distributed
			// 14, any other value 2. For example, a field holding 0x0E set to center becomes 0x00
			// and then 0x04.
			set
			{
				((TTextObjectData)this.Thisadjust).Event7prepare = ((TTextObjectData)this.Thisadjust).Event7prepare & ~14;
				switch (value)
				{
					case FlexCel.Core.THFlxAlignment.center:
						((TTextObjectData)this.Thisadjust).Event7prepare = ((TTextObjectData)this.Thisadjust).Event7prepare | 4;
						break;
					case FlexCel.Core.THFlxAlignment.right:
						((TTextObjectData)this.Thisadjust).Event7prepare = ((TTextObjectData)this.Thisadjust).Event7prepare | 6;
						break;
					case FlexCel.Core.THFlxAlignment.justify:
						((TTextObjectData)this.Thisadjust).Event7prepare = ((TTextObjectData)this.Thisadjust).Event7prepare | 8;
						break;
					case FlexCel.Core.THFlxAlignment.distributed:
						((TTextObjectData)this.Thisadjust).Event7prepare = ((TTextObjectData)this.Thisadjust).Event7prepare | 14;
						break;
					default:
						((TTextObjectData)this.Thisadjust).Event7prepare = ((TTextObjectData)this.Thisadjust).Event7prepare | 2;
						break;
				}
			}
		}

		internal FlexCel.Core.TVFlxAlignment VAlignment
		{
			get
			{
				return (FlexCel.Core.TVFlxAlignment)((TTextObjectData)this.Thisadjust).AddNonceRow();
			}
			// Uses the same scheme in bits 4 to 6 (mask 112): center 32, bottom 48, justify 64,
			// distributed 112, any other value 16. Other bits of Event7prepare, including the
			// horizontal group, are kept.
			set
			{
				((TTextObjectData)this.Thisadjust).Event7prepare = ((TTextObjectData)this.Thisadjust).Event7prepare & ~112;
				switch (value)
				{
					case FlexCel.Core.TVFlxAlignment.center:
						((TTextObjectData)this.Thisadjust).Event7prepare = ((TTextObjectData)this.Thisadjust).Event7prepare | 32;
						break;
					case FlexCel.Core.TVFlxAlignment.bottom:
						((TTextObjectData)this.Thisadjust).Event7prepare = ((TTextObjectData)this.Thisadjust).Event7prepare | 48;
						break;
					case FlexCel.Core.TVFlxAlignment.justify:
						((TTextObjectData)this.Thisadjust).Event7prepare = ((TTextObjectData)this.Thisadjust).Event7prepare | 64;
						break;
					case FlexCel.Core.TVFlxAlignment.distributed:
						((TTextObjectData)this.Thisadjust).Event7prepare = ((TTextObjectData)this.Thisadjust).Event7prepare | 112;
						break;
					default:
						((TTextObjectData)this.Thisadjust).Event7prepare = ((TTextObjectData)this.Thisadjust).Event7prepare | 16;
						break;
				}
			}
		}

		internal FlexCel.Core.TTextRotation TextRotation
		{
			get
			{
				// Codes 1, 2 and 3 map to vertical, +90 and -90; 0 and any unknown code read as
				// Normal.
				switch (((TTextObjectData)this.Thisadjust).OrigPos)
				{
					case 1:
						return FlexCel.Core.TTextRotation.Vertical;

					case 2:
						return FlexCel.Core.TTextRotation.Rotated90Degrees;

					case 3:
						return FlexCel.Core.TTextRotation.RotatedMinus90Degrees;

					default:
						return FlexCel.Core.TTextRotation.Normal;
				}
			}
			set
			{
				// A value outside these four cases leaves OrigPos unchanged.
				switch (value)
				{
					case FlexCel.Core.TTextRotation.Normal:
						((TTextObjectData)this.Thisadjust).OrigPos = 0;
						break;
					case FlexCel.Core.TTextRotation.Rotated90Degrees:
						((TTextObjectData)this.Thisadjust).OrigPos = 2;
						break;
					case FlexCel.Core.TTextRotation.RotatedMinus90Degrees:
						((TTextObjectData)this.Thisadjust).OrigPos = 3;
						break;
					case FlexCel.Core.TTextRotation.Vertical:
						((TTextObjectData)this.Thisadjust).OrigPos = 1;
						break;
				}
			}
		}
		/// <summary>
		/// Keeps the base result but always leaves state as NoDuration, whatever the base chain
		/// set.
		/// </summary>
		internal override bool InsertAll(ref TAwaitedObjectRecord state)
		{
			bool result = base.InsertAll(ref state);
			{
				state = TAwaitedObjectRecord.NoDuration;
			}
			return result;
		}

		/// <summary>
		/// Passes data and order to CreateAnswer with their positions swapped and returns its
		/// string.
		/// </summary>
		internal string NormalCurve(TWorkbookGlobals order, ISharedFormulaSource data)
		{
			return ((TTextObjectData)this.Thisadjust).CreateAnswer(data, order);
		}
	}
}
