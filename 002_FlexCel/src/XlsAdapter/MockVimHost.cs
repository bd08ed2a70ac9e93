/*
 * Implements IRowColSize by forwarding almost every member to the MathReference given at
 * construction. Default sizes, row and column sizes, the formula-text flag, the default font and
 * the cached font are read and written there. Only the two correction factors live in this object.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// An object containing cached calculations, to be used by Xls and Xlsx.
	/// </summary>
	internal class MockVimHost : IRowColSize
	{
		private MathReference RealmHost;
		private double Survivors;
		private double StringField4;

		/// <summary>
		/// The first argument becomes HeightCorrection and the second becomes WidthCorrection.
		/// </summary>
		public MockVimHost(double EscapedValue, double ExitKind, MathReference Extent)
		{
			Survivors = EscapedValue;
			StringField4 = ExitKind;
			RealmHost = Extent;
		}

		#region IExcelFile Members

		public int DefaultColWidth
		{
			get
			{
				return RealmHost.DotNet4List.ModFlags;
			}
			set
			{
				RealmHost.DotNet4List.ModFlags = value;
			}
		}

		public int DefaultRowHeight
		{
			get
			{
				return RealmHost.BackingField;
			}
			set
			{
				RealmHost.BackingField = value;
			}
		}

		public bool IsEmptyRow(int HasOutput)
		{
			// Rows come in one-based and are shifted down before the lookup, so row 1 checks index
			// 0. A row is empty when TestQuery reports nothing at that index.
			return !RealmHost.Permission.TestQuery(HasOutput - 1);
		}

		public int GetRowHeight(int OffsetTable, bool IsWindows)
		{
			return RealmHost.TestAddGet(OffsetTable - 1, IsWindows);
		}

		public int GetColWidth(int EnableRunAs, bool ParamType)
		{
			return RealmHost.ClearForUpdate(EnableRunAs - 1, ParamType);
		}

		public bool ShowFormulaText
		{
			get
			{
				return RealmHost.SrcPtrs.FirstEventId.CallbackHash;
			}
			set
			{
				RealmHost.SrcPtrs.FirstEventId.CallbackHash = value;
			}
		}
		public TFlxFont GetDefaultFont
		{
			get
			{
				// The default font is whichever font GotoToken holds at the index stored in the
				// first BytesReceived entry.
				int fontindex = RealmHost.CachedReads.BytesReceived[0].CompletionTime;
				return RealmHost.CachedReads.GotoToken.GetFont(fontindex);
			}
		}

		#endregion

		#region IRowColSize Members

		public double WidthCorrection
		{
			get
			{
				return StringField4;
			}
			set
			{
				StringField4 =  value;
			}
		}

		public double HeightCorrection
		{
			get
			{
				return Survivors;
			}
			set
			{
				Survivors =  value;
			}
		}

		public TCachedFontWidth GetCachedFont0()
		{
			return RealmHost.CachedReads.FindPrevious;
		}

		public void SetCachedFont0(TCachedFontWidth IsShiftMasked)
		{
			RealmHost.CachedReads.FindPrevious = IsShiftMasked;
		}

		#endregion
	}
}
