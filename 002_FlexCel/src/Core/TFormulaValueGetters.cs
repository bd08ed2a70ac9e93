/*
 * TypeConverter declares the evaluation entry points for formula values: one taking a range given
 * by six ints, one taking two objects with a flag, and one taking a 2D array. It also has static
 * helpers that forward to TParsedToken and TExcelTypes. DataFormat turns a range into a single
 * cell when the range, or the formula cell's own position, allows that, and returns ErrValue for
 * the two-object form.
 */
using System;

namespace FlexCel.Core
{
	#pragma warning disable 1591

	[Alias("Object", "TFormulaValue")]
	internal abstract class TypeConverter
	{
        internal abstract object OnFailed(TFormulaCellContext IsCancelled, string StatusId, int Section, int BindingParser, int WTimeout, int Jobname, int RouteParam, int NestedStruct, TEvalState IncludeFiles, TEvaluationId TrueBool);

        internal abstract object AwaitWithStack(object PropertyFunc, object IsEmpty, bool CollectionType);

        internal abstract object Test1747Case2(object[,] NumberOfYields);

        /// <summary>
        /// Does nothing by default; subclasses may override it.
        /// </summary>
        internal virtual void ClearMessages(TValueAndCount OriginName, double UseProperties)
        {
        }

        protected static void GetQueryAsync(ref int OsVersion, ref int ScopeOption, ref int Param1, ref int IncludeDeleted, ref int AlsoInPath, ref int StatusUrl)
        {
		    TParsedToken.SendRunnerPage(ref OsVersion, ref ScopeOption, ref Param1, ref IncludeDeleted, ref AlsoInPath, ref StatusUrl);
        }

        protected static object Quoted2(object HasParameters, bool InPath)
        {
            return TExcelTypes.ConvertToAllowedObject(HasParameters, InPath);
        }

        internal virtual bool ArgumentTypes => false;
    }

	#region Data
	internal abstract class DataFormat: TRangeAggregator
	{
		/// <summary>
		/// Both corners are checked with GivenCommands, and the first coordinates must match. A
		/// range of one cell is read directly. Otherwise the formula cell's position is tried along
		/// the axis where the range spans more than one value. For example, flags 2, HintPath 5 and
		/// TestRead + 1 + PendingSend = 4 read the cell at 4. Any other shape gives ErrValue.
		/// </summary>
		internal override object OnFailed(TFormulaCellContext params2, string solverName, int ePID, int Index, int minToMs, int flags, int termID, int HintPath, TEvalState PathReference, TEvaluationId Log5)
		{
		    if (!TParsedToken.GivenCommands(ePID, minToMs, flags))
		        return TFlxFormulaErrorValue.ErrValue;

		    if (!TParsedToken.GivenCommands(Index, termID, HintPath))
		        return TFlxFormulaErrorValue.ErrValue;

		    if (ePID == Index)
		    {
		        if (minToMs == termID)
		        {
		            if (flags == HintPath)
		                return params2.Workbook.Adjust(ePID, minToMs, flags, -1, PathReference, Log5);

		            int on2 = params2.TestRead + 1 + params2.PendingSend;
		            if (on2 >= flags && on2 <= HintPath)
		                return params2.Workbook.Adjust(ePID, minToMs, on2, -1, PathReference, Log5);
		        }

		        if (flags == HintPath)
		        {
		            int fr2 = params2.Emails + 1 + params2.FlagStatic;
		            if (fr2 >= minToMs && fr2 <= termID)
		                return params2.Workbook.Adjust(ePID, fr2, flags, -1, PathReference, Log5);
		        }
		    }

		    return TFlxFormulaErrorValue.ErrValue;
		}

        internal override object AwaitWithStack(object PointerAsync, object SomeModel, bool CaseInsensitive)
        {
            return TFlxFormulaErrorValue.ErrValue;
        }
    }

	#endregion Data

	#pragma warning restore 1591
}
