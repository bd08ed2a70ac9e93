/*
 * Implements IRowColSize for a FakeController by forwarding column width, row height, empty-row
 * checks, formula display and the cached font to it. The two correction factors and screen scaling
 * stay in local fields. Row and column numbers are decremented by one before they reach the
 * controller.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class ColorBgra: IRowColSize
	{
		[Borrower]
		private readonly FakeController UpdateMD5;
		/// <summary>
		/// The first argument backs HeightCorrection and the second backs WidthCorrection, so
		/// ColorBgra(1.1, 0.9, ...) reports WidthCorrection 0.9.
		/// </summary>
		public ColorBgra(double IsWarning, double RequestDate, int OwnerType, FakeController ArrayProperty)
		{
			DivAssign = IsWarning;
			V20TypeUris = RequestDate;
			SearchMode = OwnerType;
			UpdateMD5 = ArrayProperty;
		}

		#region IRowColSize Members

		public int DefaultColWidth
		{
			get
			{
				return UpdateMD5.DocsList.AddDupTask;
			}
			set
			{
				UpdateMD5.DocsList.AddDupTask = value;
			}
		}

		public int UrlReferrer
		{
			get
			{
				return UpdateMD5.DataUri;
			}
			set
			{
				UpdateMD5.DataUri = value;
			}
		}

		public int DefaultRowHeightVisual(bool AliasToken)
		{
			return UpdateMD5.OnActionRedone(AliasToken);
		}

		/// <summary>
		/// Row 1 asks the controller's OriginalBounds about index 0, and a row counts as empty when
		/// TestPullAll returns false.
		/// </summary>
		public bool IsEmptyRow(int IsLcid)
		{
			return !UpdateMD5.OriginalBounds.TestPullAll(IsLcid - 1);
		}

		public int GetRowHeight(int CommandNames, bool AutoIndexId)
		{
			return UpdateMD5.BuildCookie(CommandNames - 1, AutoIndexId);
		}

		public int GetColWidth(int LuisServiceIds, bool Member6)
		{
			return UpdateMD5.IsAllUpperCase(LuisServiceIds - 1, Member6);
		}

		/// <summary>
		/// The getter returns false when ParentHost or the first entry's StickyVisible is null.
		/// </summary>
		public bool ShowFormulaText
		{
			get
			{
				if (UpdateMD5.ParentHost == null || UpdateMD5.ParentHost[0].StickyVisible == null)
					return false;
				return UpdateMD5.ParentHost[0].StickyVisible.CustomErrors;
			}
			set
			{
				UpdateMD5.ParentHost[0].StickyVisible.CustomErrors = value;

			}
		}

		public TFlxFont GetDefaultFont
		{
			get
			{
				// The default font is the one whose index is stored in Fulltrack of the first
				// AllVariables entry.
				int FontIndex = UpdateMD5.GitNotFound.AllVariables[0].Fulltrack;
				return UpdateMD5.GitNotFound.TextContent.GetFont(FontIndex);
			}
		}

		private double DivAssign;
		public double WidthCorrection
		{
			get
			{
				return V20TypeUris;
			}
			set
			{
				V20TypeUris = value;
			}
		}

		private double V20TypeUris;
		public double HeightCorrection
		{
			get
			{
				return DivAssign;
			}
			set
			{
				DivAssign = value;
			}
		}

		private int SearchMode;
		public int ScreenScaling
		{
			get
			{
				return SearchMode;
			}
			set
			{
				SearchMode = value;
			}
		}

		/// <summary>
		/// The cached font lives on the controller's GitNotFound, so anything else reading CbSyms
		/// there sees the same value.
		/// </summary>
		public TCachedFontWidth GetCachedFont0()
		{
			return UpdateMD5.GitNotFound.CbSyms;
		}

		public void SetCachedFont0(TCachedFontWidth OptionIndex)
		{
			UpdateMD5.GitNotFound.CbSyms = OptionIndex;
		}
		#endregion
	}


}
