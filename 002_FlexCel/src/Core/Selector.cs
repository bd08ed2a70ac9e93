/*
 * Carries the context handed around during evaluation: the ExcelFile, nine integer settings and
 * some flags. Localloc copies the file's 1904 date setting and is refreshed whenever DeleteById
 * attaches another file. SetSchema passes messages on to the file. TestJobBuilder clones the
 * object so it can be changed without touching the original.
 */
using System.Drawing.Text;
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.Core
{
	internal class Selector
	{
		#region Private Fields

		[Borrower]
		internal ExcelFile DefinesJson;
		internal int Stopping;
		internal int QnaMsgEvent;
		internal int SubFactories;
		internal int Indentation;
		internal int CorAppDomain;
		internal int Cnested;
		internal int Amount;
		internal int Inside;
		internal bool EventAction;
		internal bool Readers;

		[Borrower]
		internal GuyWithService TxtServer;
		internal int Printer;
		internal bool Localloc;
		#endregion


		#region Constructors
		/// <summary>
		/// Inside always starts at 0, and Localloc is false when xls is null. TxtServer, Printer
		/// and Readers keep their default values.
		/// </summary>
		internal Selector(ExcelFile xls, int allocationUnit, int align, int left, int top, int width, int height, int control, bool enableAllFeatures)
		{
			DefinesJson = xls;
			this.Stopping = allocationUnit;
			this.QnaMsgEvent = align;
			this.SubFactories = left;
			this.Indentation = top;
			this.CorAppDomain = width;
			this.Cnested = height;
			this.Amount = control;
			this.Inside = 0;
			this.EventAction = enableAllFeatures;
			this.Localloc = xls != null && xls.OptionsDates1904;
		}

		/// <summary>
		/// Shallow copy; the file and TxtServer references are shared with the clone.
		/// </summary>
		internal Selector TestJobBuilder()
		{
			return (Selector)MemberwiseClone();
		}

		/// <summary>
		/// With no file attached, the message is dropped.
		/// </summary>
		internal void SetSchema(TUnsupportedFormulaErrorType type, string message)
		{
			if (DefinesJson != null) DefinesJson.FromEvent(type, message);
		}

		/// <summary>
		/// Unlike the constructor, this reads OptionsDates1904 without a null check, so xls must be
		/// non-null.
		/// </summary>
		internal void DeleteById(ExcelFile xls)
		{
			DefinesJson = xls;
			this.Localloc = xls.OptionsDates1904;
		}
		#endregion
	}
}
