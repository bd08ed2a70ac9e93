using System.Drawing.Text;
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.Core
{
	/// <summary>
	/// Per-evaluation settings, including the file and layout values.
	/// </summary>
	internal class Selector
	{
		#region Private Fields

		[Borrower]
		internal ExcelFile AliasProvider;
		internal int AllocationUnit;
		internal int Align;
		internal int Left;
		internal int Top;
		internal int Width;
		internal int Height;
		internal int Control;
		internal int ImageId;
		internal bool EnableAllFeatures;
		internal bool ItemsQueued;

		[Borrower]
		internal GuyWithService FormRect;
		internal int Selection;
		internal bool Dates1904;
		#endregion


		#region Constructors
		internal Selector(ExcelFile xls, int allocationUnit, int align, int left, int top, int width, int height, int control, bool enableAllFeatures)
		{
			AliasProvider = xls;
			this.AllocationUnit = allocationUnit;
			this.Align = align;
			this.Left = left;
			this.Top = top;
			this.Width = width;
			this.Height = height;
			this.Control = control;
			this.ImageId = 0;
			this.EnableAllFeatures = enableAllFeatures;
			// A null file means 1900 dates.
			this.Dates1904 = xls != null && xls.OptionsDates1904;
		}

		/// <summary>
		/// Shallow copy; the file and FormRect references are shared with the clone.
		/// </summary>
		internal Selector Clone()
		{
			return (Selector)MemberwiseClone();
		}

		/// <summary>
		/// Errors are only reported when a file is attached; otherwise they are dropped.
		/// </summary>
		internal void throwErrorException(TUnsupportedFormulaErrorType type, string message)
		{
			if (AliasProvider != null) AliasProvider.FromEvent(type, message);
		}

		/// <summary>
		/// xls must not be null here, unlike in the constructor.
		/// </summary>
		internal void Preserve(ExcelFile xls)
		{
			AliasProvider = xls;
			this.Dates1904 = xls.OptionsDates1904;
		}
		#endregion
	}
}
