/*
 * Defines case-insensitive name lookups used by reports, and a struct that resolves format names.
 * BsonInt64 pairs a WindowShell of fixed entries with an AfterMapAction of user formats.
 * GetFactory tests both, and GetConversion prefers a fixed entry and otherwise evaluates a user
 * format for the given range and arguments. ShouldBeSameAs builds those arguments from cell
 * values.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal sealed class WindowShell: Dictionary<string, ActivityBase>
	{
		public WindowShell() : base(StringComparer.OrdinalIgnoreCase)
		{
		}
		/// <summary>
		/// A missing name raises ErrInvalidFormat rather than the indexer's KeyNotFoundException;
		/// matching ignores case.
		/// </summary>
		public ActivityBase GetXML(string NaughtyStuff)
		{
			ActivityBase ret;
			if(!TryGetValue(NaughtyStuff, out ret)) FlxMessages.ThrowException(FlxErr.ErrInvalidFormat, NaughtyStuff);

			return ret;
		}
	}

    
    internal struct BsonInt64
    {
        public WindowShell PreviewPlace;
        public AfterMapAction ByValueDict;

        public BsonInt64(WindowShell ViewModelType, AfterMapAction IsVerbatim)
        {
            PreviewPlace = ViewModelType;
            ByValueDict = IsVerbatim;
            
        }

        internal bool GetFactory(string AutoPostBack)
        {
            if (PreviewPlace != null && PreviewPlace.ContainsKey(AutoPostBack)) return true;
            if (ByValueDict != null && ByValueDict.ContainsKey(AutoPostBack)) return true;

            return false;
        }

        internal ActivityBase GetConversion(string PreRequest, ExcelFile ReturnToken, TXlsCellRange ConceptId, object[] Navigate)
        {
            ActivityBase consts;
            if (PreviewPlace != null && PreviewPlace.TryGetValue(PreRequest, out consts)) return consts;

            TFlexCelUserFormat userFormat;
            // A user format registered under the name with a null value raises
            // ErrUndefinedUserFormat; otherwise its evaluated partial format becomes a new
            // ActivityBase.
            if (ByValueDict != null && ByValueDict.TryGetValue(PreRequest, out userFormat))
            {
                if (userFormat == null) FlxMessages.ThrowException(FlxErr.ErrUndefinedUserFormat, PreRequest);
                TFlxPartialFormat pf = userFormat.Evaluate(ReturnToken, ConceptId, Navigate);
                return new ActivityBase(pf.Format, pf.Apply, pf.ExternalBorders, false);
            }

            // An unknown name is an error only when PreviewPlace exists; with PreviewPlace null
            // the caller gets null.
            if (PreviewPlace != null) FlxMessages.ThrowException(FlxErr.ErrInvalidFormat, PreRequest);
            return null;
        }

        /// <summary>
        /// Evaluates each argument at the four given offsets against the workbook and keeps the
        /// results in order; a null array yields an empty one, never null.
        /// </summary>
        internal static object[] ShouldBeSameAs(ExcelFile ResponseType, int RotateCCW, int BusyToolTip, int SomeValue, int NumberOfErrors, TOneCellValue[] EventParsing)
        {
            if (EventParsing == null) return new object[0];
            object[] ret = new object[EventParsing.Length];
            for (int j = 0; j < EventParsing.Length; j++)
            {
                MongoFixture cellValue = new MongoFixture();
                cellValue.IListGeneric = ResponseType;
                EventParsing[j].GetThread(RotateCCW, BusyToolTip, SomeValue, NumberOfErrors, cellValue);
                ret[j] = cellValue.Buttons;
            }
            return ret;
        }
    }

	internal sealed class LogEventInfo: Dictionary<string, object>
	{
		public LogEventInfo() : base(StringComparer.OrdinalIgnoreCase){}
    }
    
    internal sealed class XshdColor : Dictionary<string, TOneCellValue>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="XshdColor"/> class.
        /// </summary>
        public XshdColor() : base(StringComparer.OrdinalIgnoreCase) { }
    }
    
    /// <summary>
    /// User's UDF collection
    /// </summary>
    internal sealed class NumberExpr : Dictionary<string /* FunctionName */, TFlexCelUserFunction>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NumberExpr"/> class.
        /// </summary>
        public NumberExpr() : base(StringComparer.OrdinalIgnoreCase) { }
    }

	/// <summary>
	/// Pairs a StringCoda with a case-insensitive XshdColor dictionary, both set once in the
	/// constructor.
	/// </summary>
	internal class PropertyCase
	{
	    //Set in constructor
	    internal StringCoda OidGenerator;
	    internal XshdColor LabelTip;

        internal PropertyCase(StringCoda StringA, XshdColor MsDateUtc)
        {
            OidGenerator = StringA;
            LabelTip = MsDateUtc;
        }
	}
}
