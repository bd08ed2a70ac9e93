/*
 * Supplies pieces for formula evaluation: range aggregators that fold cell or array values into
 * one result, and token classes for a fixed boolean, a constant array and one- or two-number
 * operations. SensorData, Base64Encoder and MergeEntity share one walk in RunProcess: bounds
 * passed through Donate, the outer index, rows up to the row count, then stored column indexes
 * from last to first within the column bounds. Each also folds an in-memory array in GetHitPoint
 * and merges two partial results in AssertUnmap. A cell error ends the walk unless the state's
 * UseModalUi flag is set. Every stateless class here exposes one static instance.
 */
using FlexCel.Core;
using System;
using System.Runtime.CompilerServices;

#pragma warning disable 0169

namespace FlexCel.Core
{
	#region Primitives
	/// <summary>
	/// Its only override, GetHitPoint, hands the array back unchanged as the result, so nothing is
	/// folded.
	/// </summary>
	internal class ExecuteQuery: Authorize
	{
		#region Static
        internal static readonly ExecuteQuery Iso8601Format = new ExecuteQuery();
		#endregion

		#region Properties
		internal override object GetHitPoint(object[,] _jobStd)
		{
			return _jobStd;
		}

		#endregion

	}

	/// <summary>
	/// Sums the absolute differences between each numeric value and the fixed centre _timeMap and
	/// counts them, returning both in a MediaType. Example: centre 2 and cells 1 and 4 give Value 3
	/// and Count 2.
	/// </summary>
	internal class SensorData: TRangeAggregator
	{
		#region Variables
		private readonly double _timeMap;
		/// <summary>
		/// When true, boolean cells are counted with the number read for them and text cells count
		/// as 0; when false, only cells typed as numbers count.
		/// </summary>
		private readonly bool _allDayCurr;
		#endregion

		#region Constructors

		internal SensorData(double showsDate, bool misc11): base()
		{
			_timeMap = showsDate;
			_allDayCurr = misc11;
		}

		#endregion

		#region Operations

		internal override object RunProcess(TFormulaCellContext portCount, string PortName, int EOD, int withinDays, int staMinute, int range, int staFilter, int ScheduleObject, TEvalState vLabel, TEvaluationId putDataItems)
		{

			// Donate takes every bound by reference, so all the loops below use the bounds it
			// leaves.
			Donate(ref EOD, ref withinDays, ref staMinute, ref range, ref staFilter, ref ScheduleObject);

			double res = 0;
			long butCount = 0;
			for (int c = EOD; c <= withinDays; c++)
			{
				int rCont = portCount.Workbook.GetRowCount(c);
				for (int r = staMinute; r <= range; r++)
				{
					// Rows past this row count are not visited; the break ends the row loop for
					// this outer index.
					if (r > rCont) break;

					if (!vLabel.Unwrappers || !portCount.Workbook.GetRowHidden(c, r))
					{
						// Walks stored column indexes downward from the one ColToIndex gives for
						// the last column; columns beyond the last one or reported as 0 are passed
						// over, and the first column before staFilter ends the row.
						int colEnd = portCount.Workbook.ColToIndex(c, r, ScheduleObject);
						for (int i = colEnd; i > 0; i--)
						{
							int col = portCount.Workbook.ColFromIndex(c, r, i);
							if (col > ScheduleObject || col == 0 ) continue;
							if (col < staFilter) break;

							TCellType typ;
							
							TFlxFormulaErrorValue err;
							double d = portCount.Workbook.ReadXmlIdent(c, r, col, i, vLabel, putDataItems, out typ, out err);
							if (err != TFlxFormulaErrorValue.ErrNoError) 
							{
								// With UseModalUi set, the error cell is skipped and the walk goes
								// on; otherwise the first error becomes the result.
								if (!vLabel.UseModalUi) return err;							
							}
							else
							{
								if (_allDayCurr)
								{
									if (typ == TCellType.Bool) typ = TCellType.Number;
									if (typ == TCellType.String) {d = 0; typ = TCellType.Number;}
								}

								if (typ == TCellType.Number)
								{
									double dif = d - _timeMap;
									res += Math.Abs(dif);
									butCount++;
								}

							}
						}
					}
				}
			}
			return new MediaType(res, butCount);
		}

		/// <summary>
		/// An error on either side wins, the first argument's first; null stands for no result, so
		/// the other side is returned as is; anything else that is not a MediaType gives ErrValue.
		/// Two MediaTypes are joined by TestMapGuid with the same centre.
		/// </summary>
		internal override object AssertUnmap(object seq, object EWContained, bool noUserOp)
		{
			if (seq is TFlxFormulaErrorValue) return seq;
			if (EWContained is TFlxFormulaErrorValue) return EWContained;

			MediaType sqO1 = seq as MediaType;
			MediaType sqO2 = EWContained as MediaType;
			if (sqO1 == null) 
			{
				if (seq == null) return sqO2;
				return TFlxFormulaErrorValue.ErrValue;
			}

			if (sqO2 == null) 
			{
				if (EWContained == null) return sqO1;
				return TFlxFormulaErrorValue.ErrValue;
			}

			return sqO1.TestMapGuid(sqO2, _timeMap);
		}

		/// <summary>
		/// Only elements boxed as double count; booleans and text in the array are ignored whatever
		/// _allDayCurr says. Example: centre 1 and elements 0, 3 and "x" give Value 3 and Count 2.
		/// </summary>
		internal override object GetHitPoint(object[,] _jobStd)
		{
			MediaType sq = new MediaType(0, 0);
			for (int i = 0; i < _jobStd.GetLength(0); i++)
				for (int j = 0; j < _jobStd.GetLength(1); j++)
				{
					if (_jobStd[i, j] is double)
					{
						double dif = (double)_jobStd[i, j] - _timeMap;
						sq.Value += Math.Abs(dif);
						sq.Count++;
					}
				}

			return sq;
		}

		/// <summary>
		/// Adds one value into an existing accumulator, changing the passed MediaType in place.
		/// </summary>
		internal override void ShowMember(MediaType Visibility, double ProjData)
		{
			Visibility.Value += Math.Abs(ProjData - _timeMap);
			Visibility.Count++;
		}

		#endregion

	}

	/// <summary>
	/// Or-aggregator: returns true at the first value UpdateSeats reads as true, false when boolean
	/// values were found but none was true, and ErrValue when none was found. Example: cells false
	/// and false give false; one more cell read as true gives true.
	/// </summary>
	internal class Base64Encoder: TRangeAggregator
	{
		#region Constructors

		private Base64Encoder(): base()
		{

		}

		#endregion

		#region Static
		internal static readonly Base64Encoder Fileid = new Base64Encoder();
		#endregion

		#region Operations

		internal override object RunProcess(TFormulaCellContext portCount, string PortName, int EOD, int withinDays, int staMinute, int range, int staFilter, int ScheduleObject, TEvalState vLabel, TEvaluationId putDataItems)
		{
			// Set once any value converts to a boolean; at the end it decides between false and
			// ErrValue.
			bool errorIfAllFalse= false;
			Donate(ref EOD, ref withinDays, ref staMinute, ref range, ref staFilter, ref ScheduleObject);
			// A single-cell range returns the converted cell value itself, with no boolean
			// conversion and no Columns check; -1 goes where the walk passes a column index.
			if (EOD == withinDays && staMinute == range && staFilter == ScheduleObject)
				return ConvertChar(portCount.Workbook.Adjust(EOD, staMinute, staFilter, -1, vLabel, putDataItems), portCount.Dates1904);

			for (int c = EOD; c <= withinDays; c++)
			{
				int rCont = portCount.Workbook.GetRowCount(c);
				for (int r = staMinute; r <= range; r++)
				{
					if (r > rCont) break;

					if (!vLabel.Unwrappers || !portCount.Workbook.GetRowHidden(c, r))
					{
						int colEnd = portCount.Workbook.ColToIndex(c, r, ScheduleObject);
						for (int i = colEnd; i > 0; i--)
						{
							int col = portCount.Workbook.ColFromIndex(c, r, i);
							if (col > ScheduleObject || col == 0) continue;
							if (col < staFilter) break;

							object d = ConvertChar(portCount.Workbook.Adjust(c, r, col, i, vLabel, putDataItems), portCount.Dates1904);
							if (d is TFlxFormulaErrorValue)
							{
								if (!vLabel.UseModalUi) return d;							
							}
							else
							{
								// With the state's Columns flag set, the first non-error value
								// makes the whole result ErrNA.
								if (vLabel.Columns) return TFlxFormulaErrorValue.ErrNA;

								bool v;
                                // Values UpdateSeats cannot convert are ignored rather than
                                // failing the call.
                                if (TParsedToken.UpdateSeats(d, out v))
								{
									if (v) return true;
									errorIfAllFalse = true;
								}
							}
						}
					}
				}
			}
			if (errorIfAllFalse) return false;

			return TFlxFormulaErrorValue.ErrValue;
		}

		/// <summary>
		/// Errors win first; a null side returns the other side unconverted; a side that does not
		/// convert gives ErrValue; otherwise the two values are or-ed.
		/// </summary>
		internal override object AssertUnmap(object CTLastInfo, object EWContained, bool globalActual)
		{
			if (CTLastInfo is TFlxFormulaErrorValue) return CTLastInfo;
			if (EWContained is TFlxFormulaErrorValue) return EWContained;

			bool v;
			if (CTLastInfo == null) return EWContained;

            if (!TParsedToken.UpdateSeats(CTLastInfo, out v)) return TFlxFormulaErrorValue.ErrValue;

			bool v2;
			if (EWContained == null) return CTLastInfo;
            if (!TParsedToken.UpdateSeats(EWContained, out v2)) return TFlxFormulaErrorValue.ErrValue;

			return v || v2;
		}

		/// <summary>
		/// Only elements boxed as bool take part; numbers and text are not converted, so an array
		/// of only numbers gives ErrValue.
		/// </summary>
		internal override object GetHitPoint(object[,] _jobStd)
		{
			bool errorIfAllFalse = false;
			for (int i = 0; i < _jobStd.GetLength(0); i++)
				for (int j = 0; j < _jobStd.GetLength(1); j++)
				{
					if (_jobStd[i, j] is bool)
					{
						if ((bool)_jobStd[i, j]) return true;
						errorIfAllFalse = true;
					}
				}
			if (errorIfAllFalse) return false;

			return TFlxFormulaErrorValue.ErrValue;
		}

		#endregion

	}
	#endregion

	#region ExtracterAccessors
	/// <summary>
	/// Exclusive-or aggregator: every boolean value is folded with XOR, so the result is true when
	/// an odd number of them are true. Example: true, true, false gives false; true, false gives
	/// true. No boolean values gives ErrValue.
	/// </summary>
	internal class MergeEntity: TRangeAggregator
	{
		#region Constructors

		private MergeEntity(): base()
		{

		}

		#endregion

		#region Static
		internal static readonly MergeEntity Pipelines = new MergeEntity();
		#endregion

		#region Operations

		internal override object RunProcess(TFormulaCellContext portCount, string PortName, int EOD, int withinDays, int staMinute, int range, int staFilter, int ScheduleObject, TEvalState vLabel, TEvaluationId putDataItems)
		{
			bool errorIfAllFalse = false;
			bool res = false;
			Donate(ref EOD, ref withinDays, ref staMinute, ref range, ref staFilter, ref ScheduleObject);
			// As in Base64Encoder, a single-cell range returns the converted cell value without
			// boolean conversion.
			if (EOD == withinDays && staMinute == range && staFilter == ScheduleObject)
				return ConvertChar(portCount.Workbook.Adjust(EOD, staMinute, staFilter, -1, vLabel, putDataItems), portCount.Dates1904);

			for (int c = EOD; c <= withinDays; c++)
			{
				int rCont = portCount.Workbook.GetRowCount(c);
				for (int r = staMinute; r <= range; r++)
				{
					if (r > rCont) break;

					if (!vLabel.Unwrappers || !portCount.Workbook.GetRowHidden(c, r))
					{
						int colEnd = portCount.Workbook.ColToIndex(c, r, ScheduleObject);
						for (int i = colEnd; i > 0; i--)
						{
							int col = portCount.Workbook.ColFromIndex(c, r, i);
							if (col > ScheduleObject || col == 0) continue;
							if (col < staFilter) break;

							object d = ConvertChar(portCount.Workbook.Adjust(c, r, col, i, vLabel, putDataItems), portCount.Dates1904);
							if (d is TFlxFormulaErrorValue)
							{
								if (!vLabel.UseModalUi) return d;							
							}
							else
							{
								if (vLabel.Columns) return TFlxFormulaErrorValue.ErrNA;

								bool v;
                                if (TParsedToken.UpdateSeats(d, out v))
								{
									// There is no early exit, since every later value can flip the
									// result.
									res ^= v;
									errorIfAllFalse = true;
								}
							}
						}
					}
				}
			}
			if (errorIfAllFalse) return res;
			return TFlxFormulaErrorValue.ErrValue;
		}

		/// <summary>
		/// Same merging rules as Base64Encoder.AssertUnmap, with XOR in place of OR.
		/// </summary>
		internal override object AssertUnmap(object ewa, object ewb, bool noUserOp)
		{
			if (ewa is TFlxFormulaErrorValue) return ewa;
			if (ewb is TFlxFormulaErrorValue) return ewb;

			bool v;
			if (ewa == null) return ewb;
			if (!TParsedToken.UpdateSeats(ewa, out v)) return TFlxFormulaErrorValue.ErrValue;

			bool v2;
			if (ewb == null) return ewa;
			if (!TParsedToken.UpdateSeats(ewb, out v2)) return TFlxFormulaErrorValue.ErrValue;

			return v ^ v2;
		}

		internal override object GetHitPoint(object[,] _jobStd)
		{
			bool errorIfAllFalse = false;
			bool res = false;
			for (int i = 0; i < _jobStd.GetLength(0); i++)
				for (int j = 0; j < _jobStd.GetLength(1); j++)
				{
					if (_jobStd[i, j] is bool)
					{
						res ^= (bool)_jobStd[i, j];
						errorIfAllFalse = true;
					}
				}
			if (errorIfAllFalse) return res;

			return TFlxFormulaErrorValue.ErrValue;
		}
		#endregion
	}

	/// <summary>
	/// Token carrying one fixed boolean: Evaluate ignores every argument and returns it, equality
	/// needs the same class and value, and GetUsername builds a new token with that value.
	/// </summary>
	internal sealed class ASomethingDoer: TypePattern
	{
		#region Variables
		private readonly bool mNext;
		#endregion

		#region Constructors

		internal ASomethingDoer(bool positionScope): base()
		{
			mNext = positionScope;
		}

		#endregion

		#region Properties
		internal override TParsedTokenKind TokenKind
		{
			get
			{
				return TParsedTokenKind.SecretUri;
			}
		}
		#endregion

		#region Operations

		internal override object Evaluate(TParsedTokenList Disposed, TFormulaCellContext LastExpr, TRangeAggregator Twitter, TEvalState RelSeqPos, TEvaluationId IsInstance)
		{
			return mNext;
		}
		
		internal override bool GetCursorPos(TParsedToken LocalEndPoint)
		{
			if (!base.GetCursorPos(LocalEndPoint))
				return false;

			ASomethingDoer typ = LocalEndPoint as ASomethingDoer;
			if (typ == null)
				return false;

			return typ.mNext == mNext;
		}
	
		internal bool MetaWraps()
		{
			return this.mNext;
		}

		internal override TParsedToken GetUsername()
		{
			return new ASomethingDoer(mNext);
		}

		#endregion
	}
	#endregion





	#region InstrLoader
	#region Constant
	/// <summary>
	/// Token holding a constant two-dimensional array and its token kind; evaluation hands a copy
	/// of the array to the current aggregator.
	/// </summary>
	internal class UpdateReason: TParsedToken
	{
		#region Variables
		private readonly TParsedTokenKind FH;
		private readonly object[,] _dataToLog;
		#endregion

		#region Constructors
		internal UpdateReason(TParsedTokenKind el, object[,] ht): base(0)
		{
			FH = el;
			_dataToLog = ht;
		}
		#endregion

		#region Properties
		internal override TParsedTokenKind TokenKind
		{
			get
			{
				return FH;
			}
		}
		#endregion

		/// <summary>
		/// Returns this token when the kind already matches; otherwise a new token of the requested
		/// kind that shares the same array object.
		/// </summary>
		internal override TParsedToken ConditionalOr(TParsedTokenKind rd, HttpEncoder secrecy)
		{
			if (FH == rd) return this;
			return new UpdateReason(rd, _dataToLog);
		}

		#region Operations
		internal override object Evaluate(TParsedTokenList SomeInt, TFormulaCellContext IsVerbatim, TRangeAggregator MailService, TEvalState SensorId, TEvaluationId ContextType)
		{
			// A null or empty array gives ErrValue; otherwise the aggregator receives a Clone, a
			// shallow copy, so changes it makes to the array do not reach this token.
			if (_dataToLog == null || _dataToLog.Length == 0) return TFlxFormulaErrorValue.ErrValue;
			return MailService.GetHitPoint((object[,])_dataToLog.Clone());
		}

		/// <summary>
		/// Returns the stored array itself, so changes made through it affect this token.
		/// </summary>
		internal object[,] UsingToken
		{
			get
			{
				return this._dataToLog;
			}
		}

		internal override bool GetCursorPos(TParsedToken passWhich)
		{
			if (!base.GetCursorPos(passWhich))
				return false;

			UpdateReason ct = passWhich as UpdateReason;
			if (ct == null)
				return false;

			// Arrays of different shape are never equal; same-shaped arrays are compared element
			// by element from the last cell back.
			if (ct._dataToLog.GetLength(0) != _dataToLog.GetLength(0) || ct._dataToLog.GetLength(1) != _dataToLog.GetLength(1))
				return false;

			for (int i = _dataToLog.GetLength(0) - 1; i >= 0; i--)
				for (int j = _dataToLog.GetLength(1) - 1; j >= 0; j--)
				{
					if (_dataToLog[i, j] != ct._dataToLog[i, j]) return false;
				}

			return true;
		}
		
		internal override TParsedToken GetUsername()
		{
			return this;
		}


		#endregion
	}
	#endregion

	#region Autonomous
	/// <summary>
	/// ParseRuleSet returns its first number negated, for example 5 gives -5; the second number is
	/// not used.
	/// </summary>
	internal sealed class Command: InsertCommand
	{
		#region Static
        internal static readonly Command NewBsonDouble = new Command();
		#endregion

		#region Constructors
		private Command(): base(1)
		{
		}
		#endregion

		#region Properties
		internal override TParsedTokenKind TokenKind
		{
			get
			{
				return TParsedTokenKind.Counters;
			}
		}
		#endregion

		#region Operations

		protected override object ParseRuleSet(double extendFromText, double TimeFormatHour)
		{
			return -extendFromText;
		}

		#endregion
	}	

	/// <summary>
	/// Does no work of its own: Evaluate forwards to the token list's EvaluateNextWith and
	/// ReadResolution to its TestMonthShift, passing context, state and id through.
	/// </summary>
	internal sealed class MiniNode: ValueSource
	{
		#region Static
        internal static readonly MiniNode Writers = new MiniNode();
		#endregion

		#region Constructors
		private MiniNode(): base(1)
		{
		}
		#endregion

		#region Properties

		internal override TParsedTokenKind TokenKind
		{
			get
			{
				return TParsedTokenKind.UndoGroup;
			}
		}
		#endregion

		#region Operations

	    internal override object Evaluate(TParsedTokenList DeltaSinceLast, TFormulaCellContext HasVariables, TRangeAggregator ErrorTracker, TEvalState IsUnreachable, TEvaluationId ConversationId)
		{
			return DeltaSinceLast.EvaluateNextWith(HasVariables, ErrorTracker, IsUnreachable, ConversationId);
		}

		internal override object ReadResolution(TParsedTokenList DeltaSinceLast, TFormulaCellContext HasVariables, TEvalState IsUnreachable, TEvaluationId ConversationId)
		{
			return DeltaSinceLast.TestMonthShift(HasVariables, IsUnreachable, ConversationId);
		}
		#endregion
	}
	#endregion

	/// <summary>
	/// ParseRuleSet multiplies its two numbers, for example 3 and 4 give 12.
	/// </summary>
	internal sealed class IsValidValues: InsertCommand
	{
		#region Static
        internal static readonly IsValidValues WelcomeMessage = new IsValidValues();
		#endregion

		#region Constructors
		private IsValidValues(): base(2)
		{
		}
		#endregion

		#region Properties
		internal override TParsedTokenKind TokenKind
		{
			get
			{
				return TParsedTokenKind.EncodingLookup;
			}
		}
		#endregion

		#region Operations


		protected override object ParseRuleSet(double signExists, double guidProperty)
		{
			return signExists * guidProperty;
		}


		#endregion
	}	

	/// <summary>
	/// Evaluate gathers two values through DeployElevated, using Wrapper1.HttpPortJson for both,
	/// and SetPinvokeMap joins their text forms, first then second.
	/// </summary>
	internal sealed class NamedSecret: ValueSource
	{
		#region Static
        internal static readonly NamedSecret LoggerType = new NamedSecret();
		#endregion

		#region Constructors
		private NamedSecret(): base(2)
		{
		}
		#endregion

		#region Properties
		internal override TParsedTokenKind TokenKind
		{
			get
			{
				return TParsedTokenKind.Ordinal;
			}
		}
		#endregion

		#region Operations


		internal override object Evaluate(TParsedTokenList FaultedMessage, TFormulaCellContext SentimentScore, TRangeAggregator ImageFormats, TEvalState SpaRoom11, TEvaluationId IsStruct)
		{
            // Both slots start as empty strings and are passed by reference, so DeployElevated can
            // replace them.
            object[] ot = new object[]{String.Empty, String.Empty};
			return DeployElevated(FaultedMessage, SentimentScore, SpaRoom11, IsStruct, 2, ref ot, new Wrapper1[]{Wrapper1.HttpPortJson, Wrapper1.HttpPortJson}, false);
		}

		protected override object SetPinvokeMap(TFormulaCellContext CurrentResult, object[] ConceptId)
		{
            return ReactiveList.ValueToText(ConceptId[0]) +  ReactiveList.ValueToText(ConceptId[1]);
		}
	
		#endregion
	}

	#region Linear
	/// <summary>
	/// BuildResultEx turns an integer into a boolean by its sign: true at zero or below, so -1 and
	/// 0 give true and 1 gives false.
	/// </summary>
	internal sealed class Indent: LeafEndPreComp 
	{
		#region Static
        internal static readonly Indent Bubbles = new Indent();
		#endregion

		#region Constructors
		private Indent(): base(2)
		{
		}
		#endregion

		#region Properties
		internal override TParsedTokenKind TokenKind
		{
			get
			{
				return TParsedTokenKind.CascadeMode;
			}
		}
		#endregion

		#region Operations

		protected override bool BuildResultEx(int BoolNull)
		{
			return BoolNull <= 0;
		}

		#endregion
	}	
	#endregion

	/// <summary>
	/// True at zero or above: -1 gives false, 0 and 1 give true.
	/// </summary>
	internal sealed class EqualValidator: LeafEndPreComp
	{
		#region Static
        internal static readonly EqualValidator CallCache = new EqualValidator();
		#endregion

		#region Constructors
		private EqualValidator():base(2)
		{
		}
		#endregion

		#region Properties
		internal override TParsedTokenKind TokenKind
		{
			get
			{
				return TParsedTokenKind.TypeTable;
			}
		}
		#endregion

		#region Operations

		protected override bool BuildResultEx(int AssistantLogo)
		{
			return AssistantLogo >= 0;
		}

		#endregion
	}	

	/// <summary>
	/// True only above zero: 0 gives false, 1 gives true.
	/// </summary>
	internal sealed class ParentModel: LeafEndPreComp
	{
		#region Static
        internal static readonly ParentModel PropertyAccess = new ParentModel();
		#endregion

		#region Constructors
		private ParentModel():base(2)
		{
		}
		#endregion

		#region Properties
		internal override TParsedTokenKind TokenKind
		{
			get
			{
				return TParsedTokenKind.Synchronous;
			}
		}
		#endregion

		#region Operations

		protected override bool BuildResultEx(int OtherSub)
		{
			return OtherSub > 0;
		}
		#endregion
	}	

	#endregion

}
