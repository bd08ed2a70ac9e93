/*
 * Holds a cell range for a report tag, either given by the constructor or resolved from a cell
 * value. ResumeTriggers evaluates that value and looks it up as a named range, first with the
 * active sheet and then with 0 as the last argument. If no named range is found, it parses the
 * text as one address or two addresses joined by the range separator. DrawShape returns the four
 * corners, shifting every corner whose absolute flag is clear. Disposing releases any stored
 * value.
 */
using System;

namespace FlexCel.Report
{
	internal abstract class ExplainRequest: TenantType, IDisposable
	{
		[FlexCel.Core.Borrower]
		protected TOneCellValue DwLowDateTime;

		protected int InDoubleQuote;
		protected int YubicoPanel;
		protected int Variant11;
		protected int Multiline;

		protected bool VerMajor;
		protected bool EchoInput;
		protected bool OffExHdlr;
		protected bool SumFlushDelay;

		/// <summary>
		/// A single reference whose first entry has LockSlim 0 is resolved once here and not kept.
		/// Any other non-null value is stored and resolved again on each DrawShape call.
		/// </summary>
		internal ExplainRequest(TOneCellValue ReadEncoding, CorDebugClass ClassOrder, int DeletedSize, int OutputFiles) :
			base(ClassOrder, 0, 0, DeletedSize, OutputFiles)
		{
			if (ReadEncoding != null)
			{
				if (ReadEncoding.IsReference == 1 && ReadEncoding[0].LockSlim == 0)
				{
					ResumeTriggers(ReadEncoding);
					return;
				}
				else
					DwLowDateTime = ReadEncoding;
			}
		}

		protected void ResumeTriggers(TOneCellValue IsPublic)
		{
			UpdateHelper ScDataObject = new UpdateHelper();
			ScDataObject.FileBlobType = IsPublic.OnlyChild;
			// AndTest evaluates the value at position Inequality-1, StepOver-1 into ScDataObject.
			// FdReservedMask then carries the resulting name or address text.
			IsPublic.AndTest(Inequality - 1, StepOver - 1, 0, 0, ScDataObject);

			var ShadowMaskStyle = ScDataObject.FileBlobType.GetNamedRange(FlexCel.Core.Logger.MakeResult(ScDataObject.FdReservedMask), -1, ScDataObject.FileBlobType.ActiveSheet);
			if (ShadowMaskStyle == null)
			{
				ShadowMaskStyle = ScDataObject.FileBlobType.GetNamedRange(FlexCel.Core.Logger.MakeResult(ScDataObject.FdReservedMask), -1, 0);
			}
			if (ShadowMaskStyle != null)
			{

				CenterOffset = ShadowMaskStyle.Top;
				MimeType = ShadowMaskStyle.Left;
				InDoubleQuote = ShadowMaskStyle.Bottom;
				YubicoPanel = ShadowMaskStyle.Right;
				// A sheet index is kept only when it differs from the active sheet. Otherwise both
				// indexes are set to -1.
				if (ShadowMaskStyle.SheetIndex != ScDataObject.FileBlobType.ActiveSheet)
				{
					Variant11 = ShadowMaskStyle.SheetIndex;
					Multiline = ShadowMaskStyle.SheetIndex;
				}
				else
				{
					Variant11 = -1;
					Multiline = -1;

				}

				// Corners from a named range count as relative, so DrawShape offsets all four of
				// them.
				VerMajor = false;
				EchoInput = false;
				OffExHdlr = false;
				SumFlushDelay = false;
				return;
			}

			string[] PortRermLength = FlexCel.Core.Logger.MakeResult(ScDataObject.FdReservedMask).Split(FlexCel.Core.TFormulaMessages.TokenChar(FlexCel.Core.TFormulaToken.fmRangeSep));
			// The text must split into one or two parts, as with "B3" or "A1:C5". Anything else
			// throws ErrInvalidRef with the text.
			if (PortRermLength == null || (PortRermLength.Length != 2 && PortRermLength.Length != 1)) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidRef, FlexCel.Core.Logger.MakeResult(ScDataObject.FdReservedMask));
			FlexCel.Core.TCellAddress Address;
			Address = new FlexCel.Core.TCellAddress(PortRermLength[0]);
			if (Address.Sheet == null || Address.Sheet.Length == 0)
				Variant11 = -1;
			else
				Variant11 = IsPublic.OnlyChild.GetSheetIndex(Address.Sheet);
			
			CenterOffset = Address.Row;
			MimeType = Address.Col;
			VerMajor = Address.RowAbsolute;
			EchoInput = Address.ColAbsolute;

			// With a single address the second corner reuses the first, so "B3" gives a one-cell
			// range with the same flags. A missing sheet makes Multiline copy Variant11.
			if (PortRermLength.Length > 1)
				Address = new FlexCel.Core.TCellAddress(PortRermLength[1]);

			if (Address.Sheet == null || Address.Sheet.Length == 0)
				Multiline = Variant11;
			else
				Multiline = IsPublic.OnlyChild.GetSheetIndex(Address.Sheet);

			InDoubleQuote = Address.Row;
			YubicoPanel = Address.Col;
			OffExHdlr = Address.RowAbsolute;
			SumFlushDelay = Address.ColAbsolute;	
		}
	

		protected void DrawShape(VariableSlot AsBsonValue, out int NumberToLimit, out int ColorReference, out int String1, out int FavoriteFlavor)
		{
			// A stored value is re-evaluated on each call, so the corners follow its current
			// result.
			if (DwLowDateTime != null) ResumeTriggers(DwLowDateTime);

			NumberToLimit = TextBox;
			if (!VerMajor)
			{
				// For example, a top of 3 and a ScrollViewer of 2 give 5. If 5 exceeds
				// TokenizeOnly, NotStarted is added as well.
				NumberToLimit += AsBsonValue.ScrollViewer;
				if (NumberToLimit > AsBsonValue.TokenizeOnly)
					NumberToLimit += AsBsonValue.NotStarted;
			}

			String1 = InDoubleQuote;
			if (!OffExHdlr)
			{
				String1 += AsBsonValue.ScrollViewer;
				if (String1 > AsBsonValue.TokenizeOnly)
					String1 += AsBsonValue.NotStarted;
			}

			ColorReference = SetType;
			if (!EchoInput)
			{
				ColorReference += AsBsonValue.ScrollExtent;
				if (ColorReference > AsBsonValue.PopupSupported)
					ColorReference += AsBsonValue.CharPos;
			}

			FavoriteFlavor = YubicoPanel;
			if (!SumFlushDelay)
			{
				FavoriteFlavor += AsBsonValue.ScrollExtent;
				if (FavoriteFlavor > AsBsonValue.PopupSupported)
					FavoriteFlavor += AsBsonValue.CharPos;
			}
		}

		protected virtual void Dispose(bool MainWindowBusy)
		{
			if (MainWindowBusy)
			{
				// The stored value is disposed only on the explicit path, then cleared so a second
				// call does nothing.
				if (DwLowDateTime != null) DwLowDateTime.Dispose(); DwLowDateTime = null;
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
