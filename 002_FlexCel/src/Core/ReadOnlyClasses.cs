/*
 * Defines parsed formula tokens and how several of them evaluate. A name token (Authorize)
 * resolves its stored position through the workbook's OpenAsync call, then follows one of three
 * paths: a user-defined function, a name in an external workbook, or a local name. Two tokens
 * report the WhatIfTableCell kind. MockDbFactory builds a child evaluation state that holds the
 * table's row and column input cells and evaluates through the workbook's Adjust, while BusyLock
 * always yields #N/A. EnumMember subclasses pass evaluation on to the token list, and most
 * subclasses only carry fields plus a GetCursorPos that first asks the base and then compares
 * those fields.
 */
using System;
namespace FlexCel.Core
{
	internal class Authorize: NullableValues
	{
		/// <summary>
		/// Position handed to OpenAsync on every resolution; LineEnding reads and writes this same
		/// field.
		/// </summary>
		internal int BarDocPosition;
		internal Authorize(TParsedTokenKind tokenType, int namePosition, int argument): base(tokenType, argument)
		{
			BarDocPosition = namePosition;
		}
		
		/// <summary>
		/// Resolves the name the same way DetectNetFx does, but keeps only the isFunction flag and
		/// discards the other out values.
		/// </summary>
		internal override bool LoadPublicKey(TFormulaCellContext context)
		{
		string bookName;
		string nameText;
		int sheetIndex;
		bool isFunction;
		bool isInvalid;
			context.Workbook.OpenAsync(BarDocPosition, Ldflda, out bookName, out nameText, out sheetIndex, out isFunction, out isInvalid);
			return isFunction;
		}

		/// <summary>
		/// Returns true only on the final path, for a local name with a usable token, where result
		/// is set to true; every other path returns false with result already holding an error or a
		/// computed value.
		/// </summary>
		protected override bool DetectNetFx(TParsedTokenList token, TFormulaCellContext context, TRangeAggregator stack, out object result, out TParsedTokenList nameToken, TEvalState ranges, TEvaluationId watcher)
		{
		string bookName;
		string nameText;
		int sheetIndex;
		bool isFunction;
		bool isInvalid;
			nameToken = context.Workbook.OpenAsync(BarDocPosition, Ldflda, out bookName, out nameText, out sheetIndex, out isFunction, out isInvalid);
			// An unresolvable reference gives #N/A before any name or function lookup is tried.
			if (isInvalid)
			{
				result = TFlxFormulaErrorValue.ErrNA;
				return false;
			}
			if(nameText != null)
			{
				if (isFunction)
				{
					// A function name that also exists as a named range, in workbook scope (sheet
					// 0) or the current sheet, is still reported as a missing function, but the
					// result is #REF! rather than GetScore's value.
					if (context.Workbook.FindNamedRange(nameText, 0) >= 0 || context.Workbook.FindNamedRange(nameText, context.Sheet) >= 0)
					{
						GetScore(context, TUnsupportedFormulaErrorType.MissingFunction, nameText);
						result = TFlxFormulaErrorValue.ErrRef;
						return false;
					}

					if (!context.Workbook.IsDefinedFunction(nameText))
					{
						// For an undefined function, the value GetScore returns becomes the
						// result.
						result = GetScore(context, TUnsupportedFormulaErrorType.MissingFunction, nameText);
						return false;
					}
					else
						result = WordFromBlank(nameText, context, ranges, watcher);
					// The evaluated function value leaves in result with false, the same return
					// the error branches use.
					return false;
				}
				else
				{
					// The external branch needs the referenced book; when IsGlobal finds none, the
					// unsupported ExternalReference error is recorded and its value returned.
					ExcelFile book = context.Workbook.IsGlobal(bookName);
					if (book == null)
					{
						result = GetScore(context, TUnsupportedFormulaErrorType.ExternalReference, bookName);
						return false;
					}
					int nameIndex = book.FindNamedRange(nameText, sheetIndex);
					// An unknown name clears bookName, so the check just below turns it into
					// #REF!.
					if (nameIndex < 0)
					{
						bookName = null;
						sheetIndex = -1;
					}

					if (bookName == null)
					{
						result = TFlxFormulaErrorValue.ErrRef;
						return false;
					}

					// The name is evaluated in a separate context from XorOperator with the
					// external book attached by GetItemById, so SetPinvokeMap sees that book's
					// names and sheets, not the calling cell's workbook.
					TFormulaCellContext externalContext = context.XorOperator();
					ExcelFile externalBook = context.Workbook.IsGlobal(bookName);
					if(externalBook == null)
					{
						result = TFlxFormulaErrorValue.ErrRef;
						return false;
					}
					externalContext.GetItemById(externalBook);
					result = externalContext.Workbook.SetPinvokeMap(nameIndex, sheetIndex, stack, ranges, watcher);
					return false;
				}
			}

			// A local name with no token, or one whose IsEmpty flag is set, evaluates to
			// #NAME?.
			if (nameToken == null || nameToken.IsEmpty)
			{
				result = TFlxFormulaErrorValue.ErrName;
				return false;
			}

			result = true;
			return true;
		}

		/// <summary>
		/// Two tokens match only if the base comparison passes, the other is also an Authorize, and
		/// both store the same position.
		/// </summary>
		internal override bool GetCursorPos(TParsedToken other)
		{
			if(!base.GetCursorPos(other)) return false;
			Authorize token = other as Authorize;
			if (token == null) return false;
			if (token.BarDocPosition != BarDocPosition) return false;
			return true;
		}

		internal override int LineEnding
		{
			get { return BarDocPosition; }
			set { BarDocPosition = value; }
		}
	}

	internal class MockDbFactory: TParsedToken
	{
		/// <summary>
		/// Row and column given at construction; Evaluate adds one to each before asking
		/// GetWhatIfTable, so OutVar 4 and PopAll 2 look up (5, 3).
		/// </summary>
		internal int OutVar;
		internal int PopAll;
		internal MockDbFactory(int row, int col): base(0)
		{
			OutVar = row;
			PopAll = col;
		}

		internal override TParsedTokenKind TokenKind
		{
			get {return TParsedTokenKind.WhatIfTableCell;}
		}

		internal override bool GetCursorPos(TParsedToken other)
		{
			if(!base.GetCursorPos(other)) return false;
			MockDbFactory token = other as MockDbFactory;
			if (token == null) return false;
			if (token.OutVar != OutVar || token.PopAll != PopAll) return false;
			return true;
		}


		/// <summary>
		/// Evaluation runs in a child state made by Redraw, so the input-cell settings below do not
		/// leak into ranges, which the two helper Adjust calls still use.
		/// </summary>
		internal override object Evaluate(TParsedTokenList token, TFormulaCellContext context, TRangeAggregator stack, TEvalState ranges, TEvaluationId watcher)
		{
			TEvalState tableRanges = ranges.Redraw();
			// Events and KnownInfo hold the current cell's row and column plus one, matching how
			// Emails + 1 and TestRead + 1 are used as coordinates further down.
			tableRanges.Events = checked(context.Emails + 1);
			tableRanges.KnownInfo = checked(context.TestRead + 1);
			tableRanges.WrappedCommand = context.Sheet;
			if (context.Workbook == null) return TFlxFormulaErrorValue.ErrNA;
			TCellAddress rowInput;
			TCellAddress colInput;
			TXlsCellRange tableRange = checked(context.Workbook.GetWhatIfTable(context.Sheet, OutVar + 1, PopAll + 1, out rowInput, out colInput));
			// With no what-if table at that position the cell evaluates to #N/A.
			if (tableRange == null) return TFlxFormulaErrorValue.ErrNA;

			// When the table has a row input cell, SharedCache records the current sheet and that
			// cell; otherwise sheet, row and column are all zeroed.
			if (rowInput != null)
			{
				tableRanges.SharedCache.ForkedReader = context.Sheet;
				tableRanges.SharedCache.PostIncrement = rowInput.Row;
				tableRanges.SharedCache.MdFamANDAssem = rowInput.Col;
			}
			else
			{
				tableRanges.SharedCache.ForkedReader = 0;
				tableRanges.SharedCache.PostIncrement = 0;
				tableRanges.SharedCache.MdFamANDAssem = 0;
			}
			
			// Coral mirrors SharedCache for the column input cell, with the same zeroing when
			// there is none.
			if (colInput != null)
			{
				tableRanges.Coral.ForkedReader = context.Sheet;
				tableRanges.Coral.PostIncrement = colInput.Row;
				tableRanges.Coral.MdFamANDAssem = colInput.Col;
			}
			else
			{
				tableRanges.Coral.ForkedReader = 0;
				tableRanges.Coral.PostIncrement = 0;
				tableRanges.Coral.MdFamANDAssem = 0;
			}

			// A table starting at row 0 or above gives #REF!, so topRow is at least 0; Top 3 and
			// Left 2 give topRow 2 and leftCol 1.
			if (tableRange.Top <= 0) return TFlxFormulaErrorValue.ErrRef;
			int topRow = checked(tableRange.Top - 1);
			int leftCol = checked(tableRange.Left - 1);
			int resultRow;
			int resultCol;
			// When UpdateTag on SharedCache is true, the result column is the current cell's
			// column plus one and AttemptResolve is cleared; otherwise the column is leftCol and
			// AttemptResolve gets Adjust's value for topRow at that same column.
			if (tableRanges.SharedCache.UpdateTag())
			{
				resultCol = checked(context.TestRead + 1);
				tableRanges.AttemptResolve = null;
			}
			else
			{
				resultCol = leftCol;
				tableRanges.AttemptResolve = context.Workbook.Adjust(context.Sheet, topRow, checked(context.TestRead + 1), -1, ranges, watcher);
			}

			// The same choice for rows through Coral: either the current row plus one with
			// Textview cleared, or topRow with Textview set from Adjust at leftCol.
			if (tableRanges.Coral.UpdateTag())
			{
				resultRow = checked(context.Emails + 1);
				tableRanges.Textview = null;
			}
			else
			{
				resultRow = topRow;
				tableRanges.Textview = context.Workbook.Adjust(context.Sheet, checked(context.Emails + 1), leftCol, -1, ranges, watcher);
			}

			// The final lookup uses tableRanges rather than ranges, so the input-cell data and the
			// two cached values set above take part; if both tags are false it reads (topRow,
			// leftCol), for example (2, 1).
			return context.Workbook.Adjust(context.Sheet, resultRow, resultCol, -1, tableRanges, watcher);
		}
	}

	internal class BusyLock: TParsedToken
	{
		internal int DecoratedDao;
		internal int ConfirmAccept;
		internal BusyLock(int row, int col): base(0)
		{
			DecoratedDao = row;
			ConfirmAccept = col;
		}

		internal override TParsedTokenKind TokenKind
		{
			get {return TParsedTokenKind.WhatIfTableCell;}
		}

		internal override bool GetCursorPos(TParsedToken other)
		{
			if(!base.GetCursorPos(other)) return false;
			BusyLock token = other as BusyLock;
			if (token == null) return false;
			if (token.DecoratedDao != DecoratedDao || token.ConfirmAccept != ConfirmAccept) return false;
			return true;
		}

		/// <summary>
		/// Always #N/A, whatever row and column the token holds.
		/// </summary>
		internal override object Evaluate(TParsedTokenList token, TFormulaCellContext context, TRangeAggregator stack, TEvalState ranges, TEvaluationId watcher)
		{
			return TFlxFormulaErrorValue.ErrNA;
		}
	}

	/// <summary>
	/// Tokens of this family yield no value of their own: Evaluate, ReadResolution and BIDivide
	/// each hand off to the token list or to the token DoDecode returns.
	/// </summary>
	internal abstract class EnumMember: TParsedToken
	{
		protected EnumMember(int argument): base(argument){}

		internal override object Evaluate(TParsedTokenList token, TFormulaCellContext context, TRangeAggregator stack, TEvalState ranges, TEvaluationId watcher)
		{
			return token.EvaluateNextWith(context, stack, ranges, watcher);
		}

		internal override object ReadResolution(TParsedTokenList token, TFormulaCellContext context, TEvalState ranges, TEvaluationId watcher)
		{
			return token.TestMonthShift(context, ranges, watcher);
		}


		internal override bool BIDivide(TParsedTokenList token)
		{
			return token.DoDecode().BIDivide(token);
		}
	}

	internal class Murmur3AUnsafe: EnumMember
	{
		private Murmur3AUnsafe() : base(0){}
		internal override TParsedTokenKind TokenKind { get {return TParsedTokenKind.Parentheses;}}

		internal override TParsedToken TestNoLock()
		{
			return this;
		}
		/// <summary>
		/// Single shared instance; the constructor is private and TestNoLock returns this instance
		/// instead of a copy.
		/// </summary>
		internal static readonly Murmur3AUnsafe MethodDefOrRef = new Murmur3AUnsafe();
	}
	internal class WeatherInfo: EnumMember
	{
		internal int DelegateRemove;
		internal int Closing;
		internal WeatherInfo(int first, int second): base(0)
		{
			DelegateRemove = first;
			Closing = second;
		}

		internal override TParsedTokenKind TokenKind
		{
			get {return TParsedTokenKind.SharedFormulaLink;}
		}

		/// <summary>
		/// Equal only when both stored integers match, after the base check.
		/// </summary>
		internal override bool GetCursorPos(TParsedToken other)
		{
			if(!base.GetCursorPos(other)) return false;
			WeatherInfo token = other as WeatherInfo;
			if (token == null) return false;
			if (token.DelegateRemove != DelegateRemove || token.Closing != Closing) return false;
			return true;
		}
	}
	internal struct RpcType
	{
		internal int TypeIdentity;
		internal int ErrorHandlers;
		internal int OutputPolicy;
		internal int TriggerField;
		/// <summary>
		/// Returns a field-by-field copy holding the same four integers.
		/// </summary>
		internal RpcType ConvertUsing()
		{
			return (RpcType)MemberwiseClone();
		}
	}

	internal class BSONTypes: EnumMember
	{
		private TParsedTokenKind EventPosition;
		internal int CatchBlockRole;
		internal BSONTypes(TParsedTokenKind tokenType, int argument): base(0)
		{
			EventPosition =  tokenType;
			CatchBlockRole = argument;
		}

		internal override TParsedTokenKind TokenKind
		{
			get {return EventPosition;}
		}

		/// <summary>
		/// Changes the kind on this same instance and returns it, so every holder of the reference
		/// sees the new kind.
		/// </summary>
		internal override TParsedToken ForController(TParsedTokenKind tokenType, TTokenCache options)
		{
			EventPosition = tokenType;
			return this;
		}

		internal override bool GetCursorPos(TParsedToken other)
		{
			if(!base.GetCursorPos(other)) return false;
			BSONTypes token = other as BSONTypes;
			if (token == null) return false;
			// Kind and argument must both match.
			if (token.EventPosition != EventPosition || CatchBlockRole != token.CatchBlockRole) return false;
			return true;
		}
	}

	internal class SspiPackage: BSONTypes
	{
		internal RpcType[] IsFistNonWs;
		internal SspiPackage(TParsedTokenKind tokenType, RpcType[] items, int argument):base(tokenType, argument)
		{
			IsFistNonWs = items;
		}

		/// <summary>
		/// The array is cloned as well, and since RpcType is a struct, the copy's elements can
		/// change without touching the original's.
		/// </summary>
		internal override TParsedToken TestNoLock()
		{
			SspiPackage copy = (SspiPackage)MemberwiseClone();
			copy.IsFistNonWs = (RpcType[])IsFistNonWs.Clone();
			return copy;
		}

		internal override bool GetCursorPos(TParsedToken other)
		{
			if(!base.GetCursorPos(other)) return false;
			SspiPackage token = other as SspiPackage;
			if (token == null) return false;
			// Beyond the base fields, only the array lengths are compared here.
			if (token.IsFistNonWs.Length != IsFistNonWs.Length) return false;
			return true;
		}
	}

	internal class Parsers: BSONTypes
	{
		internal TFlxFormulaErrorValue IdCounter;
		internal Parsers(TParsedTokenKind tokenType, TFlxFormulaErrorValue error, int argument): base(tokenType, argument)
		{
			IdCounter = error;
		}

		/// <summary>
		/// Equality also requires the same error value.
		/// </summary>
		internal override bool GetCursorPos(TParsedToken other)
		{
			if(!base.GetCursorPos(other)) return false;
			Parsers token = other as Parsers;
			if (token == null) return false;
			if (token.IdCounter != IdCounter) return false;
			return true;
		}
	}

	internal class SpecialModel: BSONTypes
	{
		internal SpecialModel(TParsedTokenKind tokenType, int argument): base(tokenType, argument)
		{
		}
	}

	internal class TreeFlattener: BSONTypes
	{
		internal TreeFlattener(TParsedTokenKind tokenType, int argument): base(tokenType, argument)
		{
		}
	}
	internal class BadJob2: BSONTypes
	{
		internal BadJob2(TParsedTokenKind tokenType, int argument): base(tokenType, argument)
		{
		}
	}
	internal class NullLiteral: BSONTypes
	{
		internal NullLiteral(TParsedTokenKind tokenType, int argument): base(tokenType, argument)
		{
		}
	}

	internal abstract class ProgressRing: EnumMember
	{
		/// <summary>
		/// The argument is not used; the base always receives 0, and every subclass reports the
		/// Attribute kind.
		/// </summary>
		internal ProgressRing(int argument): base(0) { }
		internal override TParsedTokenKind TokenKind
		{
			get {return TParsedTokenKind.Attribute;}
		}
	}

	internal sealed class TextTool: ProgressRing
	{
		private TextTool() : base(0){}
		internal override TParsedToken TestNoLock()
		{
			return this;
		}

		/// <summary>
		/// Shared instance built through the private constructor; TestNoLock hands back this same
		/// object.
		/// </summary>
		internal static readonly TextTool CachedInterest = new TextTool();
	}

	internal class LeaseStatus: ProgressRing
	{
		internal readonly bool AdditionalArgs;
		internal readonly ConferenceDao Linear;
		internal readonly int Choice;
		internal LeaseStatus(ConferenceDao source, int index, bool flag): base(0)
		{
			Linear = source;
			Choice = index;
			AdditionalArgs = flag;
		}

		internal override bool GetCursorPos(TParsedToken other)
		{
			if(!base.GetCursorPos(other)) return false;
			LeaseStatus token = other as LeaseStatus;
			if (token == null) return false;
			// Source, index and flag must all match for equality.
			if (token.AdditionalArgs != AdditionalArgs || token.Choice != Choice || token.Linear != Linear) return false;
			return true;
		}
		/// <summary>
		/// Returns the same instance; all three fields are readonly.
		/// </summary>
		internal override TParsedToken TestNoLock()
        {
            return this;
        }
	}

	internal class SearchCommands: ProgressRing
	{
		internal int MessageBuffer;
		internal SearchCommands(int value): base(0)
		{
			MessageBuffer = value;
		}

		internal override bool GetCursorPos(TParsedToken other)
		{
			if(!base.GetCursorPos(other)) return false;
			SearchCommands token = other as SearchCommands;
			if (token == null) return false;
			if (token.MessageBuffer != MessageBuffer) return false;
			return true;
		}
	}
	internal class HslaFunction: SearchCommands
	{
		internal HslaFunction(int value): base(value)
		{}
	}

	internal class Entity1: ProgressRing
	{
		internal int[] ComparisonMask;
		internal Entity1(int[] values): base(0)
		{
			ComparisonMask = values;
		}

		/// <summary>
		/// Two null arrays count as equal and one null as unequal; otherwise lengths, then each
		/// element in order, must match.
		/// </summary>
		internal override bool GetCursorPos(TParsedToken other)
		{
			checked
			{
			if(!base.GetCursorPos(other)) return false;
			Entity1 token = other as Entity1;
			if (token == null) return false;

			if (token.ComparisonMask == null) return ComparisonMask == null;
			if (ComparisonMask == null) return false;
			if (ComparisonMask.Length != token.ComparisonMask.Length) return false;
			for (int i = 0; i < ComparisonMask.Length; i++)
				if (ComparisonMask[i] != token.ComparisonMask[i]) return false;
			return true;
			}
		}
	}

	internal class AXmlText : StaticContent
	{
		/// <summary>
		/// Built with argument 1, the Attribute kind and built-in function 4; ForController ignores
		/// the requested kind so the shared UnknownBang instance never changes.
		/// </summary>
		private AXmlText() : base(1, TParsedTokenKind.Attribute, new TFunctionAndCache(BuiltInFunctionTable.GetById(4), null)){}

		internal override TParsedToken ForController(TParsedTokenKind tokenType, TTokenCache options)
		{
			return this;
		}
		internal static readonly AXmlText UnknownBang = new AXmlText();
	}

	[Alias("Object", "TFormulaValue")]
	internal sealed class SparkleShare: NormHiLoKey
	{
		internal SparkleShare(string name): base(name) {	}

		/// <summary>
		/// Returns a fresh copy when the name is empty or in the excluded set; otherwise, if values
		/// has an entry for the name, returns a FakeViewModel with that name and value, else a
		/// fresh copy.
		/// </summary>
		internal TParsedToken MinimumMaximum(System.Collections.Generic.HashSet<string> excluded, TypePattern values)
		{
			if (excluded.Contains(TheServices) || string.IsNullOrEmpty(TheServices)) return TestNoLock();
			object value;
			if (values.SendStatsAsync(TheServices, out value)) return new FakeViewModel(TheServices, value);
			return TestNoLock();
		}


		/// <summary>
		/// The success flag from SendStatsAsync is not checked; whatever value it outputs goes
		/// straight to FindTypeMapFor.
		/// </summary>
		internal override object Evaluate(TParsedTokenList token, TFormulaCellContext context, TRangeAggregator stack, TEvalState ranges, TEvaluationId watcher)
		{
		object value;
			ranges.VersionField.SendStatsAsync(TheServices, out value);
			return NormHiLoKey.FindTypeMapFor(context, stack, ranges, watcher, value);
		}

		internal override object ReadResolution(TParsedTokenList token, TFormulaCellContext context, TEvalState ranges, TEvaluationId watcher)
		{
			object value;
			ranges.VersionField.SendStatsAsync(TheServices, out value);
			return SetSortMode(context, value);
		}

		internal override TParsedTokenKind CommandNames
		{
			get {return TParsedTokenKind.LambdaParamUse;}
		}

		internal override TParsedTokenKind CacheManager
		{
			get {return TParsedTokenKind.LambdaParamUse;}
		}
		/// <summary>
		/// Copies create a new token with the same name rather than sharing this one.
		/// </summary>
		internal override TParsedToken TestNoLock()
		{
			return new SparkleShare(TheServices);
		}
	}

}
