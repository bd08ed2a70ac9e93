/*
 * Provides helpers and aggregators for worksheet functions. Passivate reads an optional day-count
 * basis argument, ManProcSym measures date differences on a 30/360 calendar, and the
 * IUserDefinedFunctionAggregator classes receive values one at a time through Process and expose a
 * result through a property. The aggregators keep running totals and flags in instance fields, so
 * a single instance accumulates the values of one evaluation. Where they track invalid input, that
 * state is sticky and later turns into an Excel error value instead of a number.
 */
using System;
using FlexCel.Core;
using System.Collections.Generic;

#pragma warning disable 1591 // Missing XML Comment

namespace FlexCel.AddinFunctions
{
	#region TreeTraversal
    internal static class TreeTraversal
    {
        /// <summary>
        /// Reads the argument at index Params, floors it and stores it in IsCount. It returns null
        /// on success, or the error object to pass back to the sheet. A missing argument leaves a
        /// at 0, which is accepted and cast. For example, 2.7 floors to 2 and is accepted, 5 gives
        /// ErrNum, and -0.5 floors to -1 and gives ErrNum.
        /// </summary>
        internal static object Passivate(ExcelFile HasOverloads, object[] XapFile, int Params, out TDayCountBasis IsCount)
        {
            IsCount=TDayCountBasis.UsPsa30_360;
            double a = 0;
            if (XapFile.Length > Params)
            {
                TFlxFormulaErrorValue err;
                if (!TUserDefinedFunction.TryGetDouble(HasOverloads, XapFile[Params], out a, out err)) return err;
                a = Math.Floor(a);
            }

            if (a < 0 || a>4) return TFlxFormulaErrorValue.ErrNum;

			IsCount = (TDayCountBasis)a;
			return null;
        }
    }
	#endregion

    #region ManProcSym
    /// <summary>
    /// A light structure to represent a date.
    /// Differences between dates are measured in days, using 360 days a year and 30 days a month.
    /// </summary>
    internal struct ManProcSym
    {
        /// <summary>
        /// Simple holds the year, Visited the month and TargetHost the day. The three-int
        /// constructor accepts any values, but converting to DateTime throws
        /// ArgumentOutOfRangeException if they don't form a real date.
        /// </summary>
        internal int Simple;
        internal int Visited;
        internal int TargetHost;

        internal ManProcSym(int AnotherValue, int TypeDefinition, int ViewName)
        {
            Simple=AnotherValue;
            Visited=TypeDefinition;
            TargetHost = ViewName;
        }

        internal ManProcSym(DateTime FillShape)
        {
            Simple = FillShape.Year;
            Visited = FillShape.Month;
            TargetHost = FillShape.Day;
        }

        public static implicit operator DateTime(ManProcSym Supported)
        {
            return new DateTime(Supported.Simple, Supported.Visited, Supported.TargetHost);
        }
        public static implicit operator ManProcSym(DateTime FillShape)
        {
            return new ManProcSym(FillShape.Year, FillShape.Month, FillShape.Day);
        }

        public double ChangeLease(ManProcSym IsVector)
        {
            // No end-of-month adjustment is made here, so a day of 31 counts as 31. Example:
            // 2021-03-31 minus 2020-01-15 gives 1*360 + 2*30 + 16 = 436.
            return (Simple - IsVector.Simple) * 360 + (Visited - IsVector.Visited) * 30 + TargetHost - IsVector.TargetHost;
        }
    }
    #endregion

    #region CustomAssert
    internal abstract class CustomAssert: IUserDefinedFunctionAggregator
    {
        /// <summary>
        /// TagSet is the running combined value, KeywordTable records that a first value has been
        /// stored, and ReplyIndex is a sticky flag set by any out-of-range input.
        /// </summary>
        private double TagSet=0;

        private bool KeywordTable=false;
		private bool ReplyIndex = false;

		protected abstract double SetTags(double EventParsing, double ReferenceCount);

		/// <summary>
		/// Process returns true for every input and leaves ErrNA in RedirectUrl. The first valid
		/// value is floored and stored as is, for example 12.9 becomes 12. Each later value is
		/// floored and folded in through SetTags. After one invalid value, every later call does
		/// nothing.
		/// </summary>
		public bool Process(double FileID, out TFlxFormulaErrorValue RedirectUrl)
        {
            RedirectUrl=TFlxFormulaErrorValue.ErrNA;
            if (FileID<0) ReplyIndex =true;
            // 2^53 is the limit beyond which a double can no longer hold every integer exactly, so
            // flooring larger values would not give exact integers.
            if (FileID <0 || FileID >Math.Pow(2, 53)) ReplyIndex = true;
			if (ReplyIndex) return true;

            if (KeywordTable)
            {
                TagSet=SetTags(TagSet, Math.Floor(FileID));
            }
            else
            {
                TagSet = Math.Floor(FileID);
                KeywordTable=true;
            }

            return true;
        }

        public object FileID
        {
            get
            {
                // Gives ErrNum both when any input was invalid and when no value was ever
                // processed.
                if (ReplyIndex || !KeywordTable) return TFlxFormulaErrorValue.ErrNum;

                return TagSet;
            }
        }
    }
    #endregion

    #region OneSettings
    internal class OneSettings: CustomAssert, IUserDefinedFunctionAggregator
    {
		protected override double SetTags(double EmitCount, double Iterations)
		{
			return InsertAll(EmitCount, Iterations);
		}

        /// <summary>
        /// Euclid's algorithm by repeated remainder, applied to the larger operand. For 12 and 18:
        /// 18%12=6, then 12%6=0, so it returns 6. With both inputs 0 it returns 0.
        /// </summary>
        internal static double InsertAll(double StickyVisible, double Backend)
        {
            while (StickyVisible!=0 && Backend!=0)
            {
                if (StickyVisible>Backend) StickyVisible%=Backend;
                else Backend %=StickyVisible;
            }

            if (StickyVisible==0) return Backend;
            return StickyVisible;
        }
    }
    #endregion

    #region BindingConfig
    internal class BindingConfig: CustomAssert, IUserDefinedFunctionAggregator
    {
        protected override double SetTags(double Orientation, double BlobName)
        {
            double a=OneSettings.InsertAll(Orientation, BlobName);
            if (a==0) return 0;
            // Least common multiple as product over GCD. For 4 and 6 the GCD is 2, so the result
            // is 24/2=12. A zero GCD only happens when both inputs are 0, and then the result is
            // 0.
            return Orientation*BlobName/a;
        }
    }
    #endregion

    #region LeafBClass
    /// <summary>
    /// Sums the floored inputs and multiplies together the OpenQasmDriver.PostXml values of each
    /// input. The result is PostXml of the sum divided by that product. Any input outside 0..170
    /// sets a sticky flag that makes the result ErrNum.
    /// </summary>
    internal class LeafBClass: IUserDefinedFunctionAggregator
    {
        private double NoContent = 0;
        private bool RecursionLimit =false;
        private double EolMarker = 1;

        public bool Process(double SomeOtherValue, out TFlxFormulaErrorValue Validator)
        {
            Validator=TFlxFormulaErrorValue.ErrNA;
            if (SomeOtherValue<0 || SomeOtherValue>170) RecursionLimit =true;
            if (RecursionLimit) return true;

            double a=FlexCel.Core.OpenQasmDriver.PostXml((int)SomeOtherValue);
            NoContent+=Math.Floor(SomeOtherValue);
            EolMarker*=a;
            return true;
        }

        public object PublicAccess
        {
            get
            {
                if (RecursionLimit) return TFlxFormulaErrorValue.ErrNum;

                if (EolMarker==0) return TFlxFormulaErrorValue.ErrDiv0;
                // The individual inputs may each be within range while their sum exceeds 170, so
                // the sum is checked again before PostXml is applied to it.
                if (NoContent>170) return TFlxFormulaErrorValue.ErrNum;

                return FlexCel.Core.OpenQasmDriver.PostXml((int)NoContent)/EolMarker;
            }
        }
    }
    #endregion

    #region TimeOfDay
    /// <summary>
    /// Collects distinct dates inside a closed range, skipping dates whose weekday is flagged in
    /// SrcPtrs. Dates outside the range are tracked separately for CreateLabel. SrcPtrs is indexed
    /// by DayOfWeek (Sunday = 0 to Saturday = 6), so it needs seven entries.
    /// </summary>
    internal class TimeOfDay: IUserDefinedFunctionAggregator
    {
        private ExcelFile Initial;
        private DateTime ExampleType;
        private DateTime HTTOPRIGHT;
		internal bool[] SrcPtrs;
        private Dictionary<DateTime, DateTime> OAuthTokens=new Dictionary<DateTime, DateTime>();
        private Dictionary<DateTime, DateTime> Noinherit=new Dictionary<DateTime, DateTime>();

        public TimeOfDay(ExcelFile CompletionText, DateTime IsParams, DateTime WebSiteName, bool[] TimeoutDefault)
        {
            Initial=CompletionText;
            // Swaps the bounds when they are given in reverse, so ExampleType is never later than
            // HTTOPRIGHT.
            if (IsParams<=WebSiteName)
            {
                ExampleType=IsParams;
                HTTOPRIGHT=WebSiteName;
            }
            else
            {
                ExampleType=WebSiteName;
                HTTOPRIGHT=IsParams;
            }
			SrcPtrs=TimeoutDefault;
        }

        public bool Process(double OnSerializing, out TFlxFormulaErrorValue ControllerName)
        {
            ControllerName=TFlxFormulaErrorValue.ErrNA;

            DateTime d;
            // Negative serials, or serials that can't be converted under the workbook's 1900/1904
            // date system, stop the aggregation with ErrNum and a false return.
            if (OnSerializing<0 || !FlxDateTime.TryFromOADate(Math.Floor(OnSerializing), Initial.OptionsDates1904, out d))
            {
                ControllerName=TFlxFormulaErrorValue.ErrNum;
                return false;
            }

            if (d<ExampleType ||d >HTTOPRIGHT)
            {
                // The indexer is used rather than Add, so a repeated out-of-range date overwrites
                // its entry instead of throwing.
                Noinherit[d] = d;
                return true;
            }

            if (DrawLine(d)) return true;
            // DrawLine has already rejected duplicates, so Add cannot meet an existing key here.
            OAuthTokens.Add(d, d);
            return true;
        }

        public bool DrawLine(DateTime ServerTimeout)
        {
            if (GetTextRun(ServerTimeout)) return true;
            if (OAuthTokens.ContainsKey(ServerTimeout)) return true;
            return false;
        }

        public bool GetTextRun(DateTime ConnectionId)
        {
			return SrcPtrs[(int)ConnectionId.DayOfWeek];
        }

        public bool CreateLabel(DateTime NextRowKey)
        {
            return Noinherit.ContainsKey(NextRowKey);
        }

        public int IntRange
        {
            get
            {
                return OAuthTokens.Count;
            }
        }

    }
    #endregion

    #region SimpleServer
    /// <summary>
    /// Accumulates a weighted series: the n-th value processed (counting from 0) is multiplied by
    /// NodeStack raised to GlobalMarkC + n*StateMouseOver. Example with base 2, first exponent 1
    /// and step 2: the values 3 and 5 give 3*2^1 + 5*2^3 = 46.
    /// </summary>
    internal class SimpleServer: IUserDefinedFunctionAggregator
    {
        private double NodeStack=0;
        private double GlobalMarkC=0;
        private double StateMouseOver=0;
		private double WriteLong=0;
        private double CActions=0;

        public SimpleServer(double HasBody, double Balance, double HttpsRequired)
        {
            NodeStack=HasBody;
            GlobalMarkC=Balance;
            StateMouseOver=HttpsRequired;
        }

        public bool Process(double IsAccessor, out TFlxFormulaErrorValue ReorderEvents)
        {
            ReorderEvents=TFlxFormulaErrorValue.ErrNA;

            double x= IsAccessor * Math.Pow(NodeStack, GlobalMarkC+CActions*StateMouseOver);
            // A NaN term, such as a negative base raised to a fractional power, is counted as 0 so
            // it doesn't poison the sum.
            if (Double.IsNaN(x)) x=0;

            WriteLong +=x;
            CActions++;

            return true;
        }

        public object UtcIssued
        {
            get
            {
                // With no values processed, the result is ErrNA rather than 0.
                if (CActions==0) return TFlxFormulaErrorValue.ErrNA;

                return WriteLong;
            }
        }

    }
    #endregion

    #region AfterMapAction
    /// <summary>
    /// Keeps every value in arrival order, with no validation. GetSize returns a new array built
    /// from the list.
    /// </summary>
    internal class AfterMapAction: IUserDefinedFunctionAggregator
    {
        private List<double> LocalMarkD;
        public AfterMapAction()
        {
            LocalMarkD=new List<double>();
        }

        public bool Process(double WrappedMap,out TFlxFormulaErrorValue EscapedValue)
        {
            EscapedValue=TFlxFormulaErrorValue.ErrNoError; //just to ignore it.
            LocalMarkD.Add(WrappedMap);
            return true;
        }

        internal double[] GetSize()
        {
            return LocalMarkD.ToArray();
        }
    }
    #endregion

}
