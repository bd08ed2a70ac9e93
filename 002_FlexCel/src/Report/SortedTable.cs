/*
 * Parses a global autofit statement into five settings and copies them onto the request's
 * Forwarder each time the cell is evaluated. The constructor reads, in order, an on or off word, a
 * keep or don't-keep word, a percentage adjustment, a fixed adjustment and a merged-cell mode. It
 * raises a specific error for each value it does not accept. WriteBson handles the first and last
 * merged-cell forms with an optional offset. CtorNullStore runs the base evaluation first and
 * writes nothing when Forwarder is null.
 */
using System.Globalization;
using System;

namespace FlexCel.Report
{
	#region ReportCopy X
	/// <summary>
	/// Used for globalAutofit statements. 
	/// </summary>
	internal class SortedTable : Endpoint
	{
		/// <summary>
		/// Stays at the enum's default value when the statement says off.
		/// </summary>
		private readonly AfterPipeline UsedBytes;
		private readonly bool HandlerType;
		private readonly double BirthDateRaw;
		private readonly int ThePattern;
		/// <summary>
		/// Not readonly because WriteBson, an instance method, assigns it, and readonly fields can
		/// be set only in constructors.
		/// </summary>
		private FlexCel.Core.TAutofitMerged TestEvent;

		internal SortedTable(string ReadWriteProp, TOneCellValue ArgExpr,
			string Exporter, string MaxDocuments, string FileChunks, string HasChanged, string Address2
			) : base(ReadWriteProp, TValueType.AutofitSettings, -1)
		{
			// The on/off word and the keep word are both required: anything other than the two
			// accepted words, including empty text, raises ErrInvalidGlobalAutofit.
			if (string.Equals(Exporter, ReportTag.StrAutofitOn, StringComparison.OrdinalIgnoreCase))
			{
				UsedBytes = AfterPipeline.LoadCalled;
			}
			else if (string.Equals(Exporter, ReportTag.StrAutofitOff, StringComparison.OrdinalIgnoreCase))
			{
				//do nothing
			}
			else
				FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidGlobalAutofit, Exporter, ReportTag.StrAutofitOn, ReportTag.StrAutofitOff);

			if (string.Equals(MaxDocuments, ReportTag.StrKeepAutofit, StringComparison.OrdinalIgnoreCase))
			{
				HandlerType = true;
			}
			else if (string.Equals(MaxDocuments, ReportTag.StrDontKeepAutofit, StringComparison.OrdinalIgnoreCase))
			{
				HandlerType = false;
			}
			else
				FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidGlobalAutofit, MaxDocuments, ReportTag.StrKeepAutofit, ReportTag.StrDontKeepAutofit);

			// Empty text means a factor of 1. Otherwise the number is read with the invariant
			// culture as a percentage, so "80" gives 0.8 and "110" gives 1.1.
			if (FileChunks == null || FileChunks.Length == 0)
				BirthDateRaw = 1;
			else
			{

				double Result = 0;
				if (FlexCel.Core.StatsStorage.AppendTo(FileChunks, CultureInfo.InvariantCulture, out Result))
				{
					BirthDateRaw = Result / 100;
				}
				else
					FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidGlobalAdjustment, FileChunks);

			}
			// Empty text means 0. Otherwise Convert.ToInt32 rounds to the nearest integer and
			// sends halves to the even one, so "2.5" gives 2 and "3.5" gives 4.
			if (HasChanged == null || HasChanged.Length == 0)
				ThePattern = 0;
			else
			{
				double Result = 0;
				if (FlexCel.Core.StatsStorage.AppendTo(HasChanged, CultureInfo.InvariantCulture, out Result))
				{
					ThePattern = Convert.ToInt32(Result);
				}
				else
					FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidGlobalAdjustmentFixed, HasChanged);
			}

			// Empty text means OnLastCell. The none and balanced words are compared whole; first
			// and last may carry an offset and go through WriteBson.
			if (Address2 == null || Address2.Length == 0)
				TestEvent = FlexCel.Core.TAutofitMerged.OnLastCell;
			else if (string.Equals(Address2, ReportTag.StrAutofitModeNone, StringComparison.OrdinalIgnoreCase))
				TestEvent = FlexCel.Core.TAutofitMerged.None;
			else if (string.Equals(Address2, ReportTag.StrAutofitModeBalanced, StringComparison.OrdinalIgnoreCase))
				TestEvent = FlexCel.Core.TAutofitMerged.Balanced;
			else if (WriteBson(Address2, ReportTag.StrAutofitModeFirst, "+", FlexCel.Core.TAutofitMerged.OnFirstCell, FlexCel.Core.TAutofitMerged.OnSecondCell, FlexCel.Core.TAutofitMerged.OnThirdCell, FlexCel.Core.TAutofitMerged.OnFourthCell, FlexCel.Core.TAutofitMerged.OnFifthCell)) {}
			else if (WriteBson(Address2, ReportTag.StrAutofitModeLast, "-", FlexCel.Core.TAutofitMerged.OnLastCell, FlexCel.Core.TAutofitMerged.OnLastCellMinusOne, FlexCel.Core.TAutofitMerged.OnLastCellMinusTwo, FlexCel.Core.TAutofitMerged.OnLastCellMinusThree, FlexCel.Core.TAutofitMerged.OnLastCellMinusFour)) {}
			else
				FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidAutoFitMerged, Address2, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
		}

		/// <summary>
		/// Returns false when the text does not start with the keyword, so the caller can try the
		/// next form. Otherwise it sets TestEvent or raises ErrInvalidAutoFitMerged.
		/// </summary>
		private bool WriteBson(string TextBuffer, string ToolBar, string FileExtension, params FlexCel.Core.TAutofitMerged[] Unmute)
		{
			if (!TextBuffer.StartsWith(ToolBar, StringComparison.OrdinalIgnoreCase)) return false;
			
			// The keyword is matched ignoring case and the rest is trimmed, so "first" alone
			// selects Unmute[0], which is OnFirstCell.
			string Parameters = TextBuffer.Substring(ToolBar.Length).Trim();

			if (Parameters.Length == 0)
			{
				TestEvent = Unmute[0];
				return true;
			}

			// An offset must begin with the form's sign: "first+2" selects Unmute[2], which is
			// OnThirdCell, and "last-1" selects OnLastCellMinusOne.
			if (!Parameters.StartsWith(FileExtension, StringComparison.Ordinal)) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidAutoFitMerged, TextBuffer, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
			Parameters = Parameters.Substring(1);
			double Result = 0;
			if (FlexCel.Core.StatsStorage.AppendTo(Parameters, CultureInfo.InvariantCulture, out Result))
			{
				int Optimizing = Convert.ToInt32(Result);
				// Each form passes five modes, so only rounded offsets 0 to 4 are accepted and
				// "last-5" raises the error.
				if (Optimizing < 0 || Optimizing >= Unmute.Length) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidAutoFitMerged, TextBuffer, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
				TestEvent = Unmute[Optimizing];
				return true;
			}
			FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidAutoFitMerged, TextBuffer, ReportTag.StrAutofitModeFirst, ReportTag.StrAutofitModeLast, ReportTag.StrAutofitModeNone, ReportTag.StrAutofitModeBalanced);
			return false;
		}

		protected override void CtorNullStore(int IsManaged, int TabIndex, int CreditCard, int LocationEvent, FieldGetter SourceTypeID)
		{
			// The base evaluation runs before the settings are written, so these values are the
			// last ones placed on Forwarder.
			base.CtorNullStore(IsManaged, TabIndex, CreditCard, LocationEvent, SourceTypeID);
			if (SourceTypeID.Forwarder != null)
			{
				SourceTypeID.Forwarder.GitHub = UsedBytes;
				SourceTypeID.Forwarder.Sublocation = BirthDateRaw;
				SourceTypeID.Forwarder.NoOverwrite = ThePattern;
				SourceTypeID.Forwarder.MonitorExit = HandlerType;
				SourceTypeID.Forwarder.SelectMatch = TestEvent;
			}
		}
	}
	#endregion
}
