/*
 * Holds the formats a report uses by name. ReactiveObject keeps a format either as an index into a
 * workbook's format list or as a format object, and fills in the other form lazily against a given
 * ExcelFile. NotMatcher and MetroImage are case-insensitive name lookups for ready formats and for
 * user formats. BooleanPattern searches NotMatcher first and then MetroImage, and evaluates a user
 * format against a range and its arguments to build a new ReactiveObject. The remaining dictionary
 * types are further case-insensitive name lookups.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.Report
{

	/// <summary>
	/// BaseUrl of -1 means no workbook index has been assigned yet, and a null CachedLength means
	/// no format object is held yet; EmitFieldSize needs at least one of them.
	/// </summary>
	internal class ReactiveObject
    {
        internal int BaseUrl;
        internal TFlxFormat CachedLength;
        internal TFlxApplyFormat MockContext;
        internal bool ConfirmYes;
		internal bool NoAttributes;

		internal ReactiveObject(int formatId, TFlxApplyFormat applyOptions, bool confirmYes)
        {
			BaseUrl = formatId;
			CachedLength = null;
            MockContext = applyOptions;
            ConfirmYes = confirmYes;
			NoAttributes = false;
		}

		internal ReactiveObject(TFlxFormat format, TFlxApplyFormat applyOptions, bool confirmYes, bool useFormulaAttributes)
		{
			BaseUrl = -1;
			CachedLength = format;
			MockContext = applyOptions;
            ConfirmYes = confirmYes;
			NoAttributes = useFormulaAttributes;
		}

		/// <summary>
		/// Adds CachedLength to the workbook only on the first call and caches the returned index,
		/// so repeated calls do not add duplicate formats. A later call with another workbook still
		/// returns the first index.
		/// </summary>
		internal int RemoveJobs(FlexCel.Core.ExcelFile xls)
		{
            if (BaseUrl < 0)
			{
				BaseUrl = xls.AddFormat(CachedLength);
			}

			return BaseUrl;
		}

		/// <summary>
		/// Reads the format from the workbook by BaseUrl only when no format object is cached; the
		/// result is kept for later calls.
		/// </summary>
		internal TFlxFormat NextOne(FlexCel.Core.ExcelFile xls)
		{
			if (CachedLength == null)
			{
				CachedLength = xls.GetFormat(BaseUrl);
			}

			return CachedLength;
		}

		/// <summary>
		/// True when either form is available; ConfigGraph checks this before applying, so an
		/// object holding neither form is skipped.
		/// </summary>
		internal bool EmitFieldSize()
        {
            return (CachedLength != null || BaseUrl >= 0);
        }

    }


    /// <summary>
    /// Formats registered by name.
    /// </summary>
    internal sealed class NotMatcher: Dictionary<string, ReactiveObject>
    {
        /// <summary>
        /// Keys match ordinally ignoring case, so "Header" and "HEADER" are the same entry.
        /// </summary>
        public NotMatcher(): base(StringComparer.OrdinalIgnoreCase)
        {

        }

        /// <summary>
        /// An unregistered name is reported through FlxMessages.ThrowException with
        /// ErrInvalidFormat instead of returning null.
        /// </summary>
        public ReactiveObject CreateOutRec(string FoundAsset)
        {
            ReactiveObject FFormatting;
            if (!TryGetValue(FoundAsset, out FFormatting)) 
            {
                FlxMessages.ThrowException(FlxErr.ErrInvalidFormat, FoundAsset);
            }
            return FFormatting;
        }
    }

    /// <summary>
    /// User formats registered by name.
    /// </summary>
    internal sealed class MetroImage: Dictionary<string, TFlexCelUserFormat>
    {
        public MetroImage(): base(StringComparer.OrdinalIgnoreCase)
        {

        }
    }

    /// <summary>
    /// A ApplyFormula and a ApplyFormat in a struct. This is just for easy access.
    /// </summary>
    internal struct BooleanPattern
	{
		public NotMatcher UncheckedFunc;
		public MetroImage TfPos;

		public BooleanPattern(NotMatcher applyFormula, MetroImage applyFormat)
		{
			this.UncheckedFunc = applyFormula;
			this.TfPos = applyFormat;
		}

		/// <summary>
		/// Either dictionary may be null; a null one counts as holding no names.
		/// </summary>
		internal bool Handles(string name)
		{
			if (UncheckedFunc != null && UncheckedFunc.ContainsKey(name)) return true;
			if (TfPos != null && TfPos.ContainsKey(name)) return true;
			return false;
		}

        /// <summary>
        /// NotMatcher entries are returned as stored. A MetroImage entry is evaluated for the range
        /// and arguments and wrapped in a new ReactiveObject with no workbook index and formula
        /// attributes off. A MetroImage name whose value is null raises ErrUndefinedUserFormat.
        /// </summary>
        internal ReactiveObject TestAuthSource(string name, FlexCel.Core.ExcelFile xls, TXlsCellRange range, object[] arguments)
        {
            ReactiveObject ret;
            if (UncheckedFunc != null && UncheckedFunc.TryGetValue(name, out ret)) return ret;

            TFlexCelUserFormat fmt;
            if (TfPos != null && TfPos.TryGetValue(name, out fmt))
            {
                if (fmt == null) FlxMessages.ThrowException(FlxErr.ErrUndefinedUserFormat, name);
                TFlxPartialFormat format = fmt.Evaluate(xls, range, arguments);
                return new ReactiveObject(format.Format, format.Apply, format.ExternalBorders, false);
            }

            // An unknown name raises ErrInvalidFormat only when a NotMatcher is present; without
            // one the method returns null.
            if (UncheckedFunc != null) FlxMessages.ThrowException(FlxErr.ErrInvalidFormat, name);
            return null;
        }

		/// <summary>
		/// Evaluates every argument with the same deltas and offsets and collects the raw results
		/// in order. A null array is answered by Combinator.SetItemsSource and nothing is
		/// evaluated.
		/// </summary>
		internal static object[] Reverse(FlexCel.Core.ExcelFile xls, int rowRelDelta, int colRelDelta, int rowRelative, int colRelative, TOneCellValue[] ArgumentsInROFormat)
		{
			if (ArgumentsInROFormat == null) return Combinator.SetItemsSource<object>();

			object[] ret = new object[ArgumentsInROFormat.Length];
			for (int i = 0; i < ArgumentsInROFormat.Length; i=checked(i+1))
			{
				// Each argument gets a fresh UpdateHelper, so one result cannot carry into the
				// next.
				UpdateHelper valueInfo = new UpdateHelper();
				valueInfo.FileBlobType = xls;
				ArgumentsInROFormat[i].AndTest(rowRelDelta, colRelDelta, rowRelative, colRelative, valueInfo);
				ret[i] = valueInfo.FdReservedMask;
			}

			return ret;
		}
    }
	
	/// <summary>
	/// This dictionary and the three that follow map names to values with the same case-insensitive
	/// ordinal matching.
	/// </summary>
	internal sealed class InflectorRule: Dictionary<string, object>
	{
		public InflectorRule(): base(StringComparer.OrdinalIgnoreCase)
		{
		}
	}

	internal sealed class OPWrapper3: Dictionary<string, TOneCellValue>
	{
		public OPWrapper3(): base(StringComparer.OrdinalIgnoreCase)
		{

		}
	}

	internal sealed class IgnoredRoute: Dictionary<string, TFlexCelUserFunction>
	{
		public IgnoredRoute(): base(StringComparer.OrdinalIgnoreCase)
		{

		}
	}

    internal sealed class DockItem: Dictionary<string, TextMarker>
    {
        public DockItem(): base(StringComparer.OrdinalIgnoreCase)
        {

        }
    }
}
