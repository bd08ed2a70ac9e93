/*
 * Formula function tokens for a spreadsheet evaluator: text joining and comparison, number-to-text
 * and currency formatting, text search, array-to-text, substring helpers, and conversion of a
 * value to text or to a number. Each Evaluate pulls its arguments from the parsed token list with
 * EvaluateNext, reading the last argument first, so optional trailing arguments are consumed
 * before the required ones. Any TFlxFormulaErrorValue produced by an argument is returned at once,
 * and later arguments are then not evaluated.
 */
#nullable disable

using System;

using System.Text;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;



namespace FlexCel.Core
{
	#region Add functions
	/// <summary>
	/// Concatenates 
	/// </summary>
	internal sealed class MongoOp : TFunctionToken
	{

		internal MongoOp(int BinderContext, TParsedTokenKind Detachment, TFunctionAndCache ConfigValue): base(BinderContext, Detachment, ConfigValue){}

		internal override object Evaluate(TParsedTokenList AndNotClause, TFormulaCellContext EndPage, TRangeAggregator RootPage, TEvalState UsesDns, TEvaluationId GlobalParams)
		{
			object[] oValues = new object[FArgCount];

			Selection[] sels = new Selection[FArgCount];
			// Every argument slot gets Selection.CreateAlways and starts as an empty string before
			// the array is handed to AsWithEndCount.
			for (int i = 0; i < sels.Length; i++) 
			{
				sels[i] = Selection.CreateAlways;
				oValues[i] = string.Empty;
			}
			
			return AsWithEndCount(AndNotClause, EndPage, UsesDns, GlobalParams, FArgCount, ref oValues, sels, false);
		}

		/// <summary>
		/// Appends the text of each value in array order with no separator, so the values "a" and
		/// "b" give "ab" and an empty array gives an empty string.
		/// </summary>
		protected override object SetPinvokeMap(TFormulaCellContext AuthScheme, object[] EndDate) 
		{
			StringBuilder sb = new StringBuilder();

			for (int j = 0; j < EndDate.Length; j++) 
				sb.Append(ReactiveList.ValueToText(EndDate[j]));

			return sb.ToString();
		}

	}


	/// <summary>
	/// Checks if two expressions are alike
	/// </summary>
	internal sealed class LineEndingMode: TFunctionToken
	{
		internal LineEndingMode(TParsedTokenKind DefaultLayout, TFunctionAndCache Eventbox): base(2, DefaultLayout, Eventbox){}

		/// <summary>
		/// Booleans are replaced by the formula's TRUE/FALSE token text before comparing, so a
		/// boolean matches that literal text. The final comparison is an ordinal, case-sensitive
		/// string equality.
		/// </summary>
		internal override object Evaluate(TParsedTokenList PopupMenu, TFormulaCellContext TabPages, TRangeAggregator RuntimeItem, TEvalState OlderThan, TEvaluationId NumberGroups)
		{
			object s1 = PopupMenu.EvaluateNext(TabPages, OlderThan, NumberGroups);
			if (s1 is TFlxFormulaErrorValue) return s1;


			object s2 = PopupMenu.EvaluateNext(TabPages, OlderThan, NumberGroups);
			if (s2 is TFlxFormulaErrorValue) return s2;

			string s1r = ReactiveList.ValueToText(s1);

			if (s1 is bool) 
				if ((bool)s1) 
					s1r = TFormulaMessages.TokenString(TFormulaToken.fmTrue);
				else 
					s1r = TFormulaMessages.TokenString(TFormulaToken.fmFalse);
			
			string s2r= ReactiveList.ValueToText(s2);

			if (s2 is bool) 
				if ((bool)s2) 
					s2r = TFormulaMessages.TokenString(TFormulaToken.fmTrue);
				else 
					s2r = TFormulaMessages.TokenString(TFormulaToken.fmFalse);

			return s1r == s2r;

		}

	}
	#endregion

	#region Formatting Functions
	/// <summary>
	/// Returns text formated as a number
	/// </summary>
	internal sealed class BigModel: TFunctionToken
	{
		internal BigModel(int BinderContext, TParsedTokenKind Detachment, TFunctionAndCache ConfigValue): base(BinderContext, Detachment, ConfigValue){}

		/// <summary>
		/// Reads the optional third argument first (the flag choosing "F" without group separators
		/// over "N" with them), then the optional decimals (default 2), then the number itself.
		/// </summary>
		internal override object Evaluate(TParsedTokenList AndNotClause, TFormulaCellContext EndPage, TRangeAggregator RootPage, TEvalState UsesDns, TEvaluationId GlobalParams)
		{
			bool comma = false;
			int decimals = 2;

			if (FArgCount > 2)
			{
				object os = AndNotClause.EvaluateNext(EndPage, UsesDns, GlobalParams);
				if (os is TFlxFormulaErrorValue) return os;

				if (!TParsedToken.UpdateSeats(os, out comma)) return TFlxFormulaErrorValue.ErrValue;
			}

			if (FArgCount > 1)
			{
				object od = AndNotClause.EvaluateNext(EndPage, UsesDns, GlobalParams);
				if (od is TFlxFormulaErrorValue) return od;

				TFlxFormulaErrorValue err;
				if (!TParsedToken.SpecTestSub(od, out decimals, out err)) return err;

			}

			// Rejected before the number argument is evaluated, so an oversized decimals value
			// wins over an error in the number.
			if (decimals > 127) return TFlxFormulaErrorValue.ErrValue;

			object on = AndNotClause.EvaluateNext(EndPage, UsesDns, GlobalParams);
			if (on is TFlxFormulaErrorValue) return on;


			double n;
			if (!TParsedToken.CheckIdle(on, out n, EndPage.Dates1904))  return TFlxFormulaErrorValue.ErrValue;

			// The .NET format precision is clamped to 0..15, while DemandAdmin still receives the
			// unclamped decimals, which may be negative.
			int iround = decimals;
			if (iround < 0) iround = 0;
			if (iround > 15) iround = 15;

			n = TParsedToken.DemandAdmin(n, decimals);

			string pattern = comma ? "F" : "N";
			string s = n.ToString(pattern + iround.ToString(CultureInfo.InvariantCulture), CultureInfo.CurrentCulture);

			// A small negative value that rounds to zero can format as "-0", for example -0.001
			// with 0 decimals, and is shown as "0".
			if (s == "-0") s = "0";

			// Pads beyond the 15-digit format limit: with 20 decimals the string is formatted with
			// 15 and five '0' characters are appended.
			if (decimals > iround) s += new string('0', decimals - iround);

			return s;
		}
	}

	/// <summary>
	/// Returns text formated as a number
	/// </summary>
	internal sealed class SubDictionary: TFunctionToken
	{
		internal SubDictionary(int BinderContext, TParsedTokenKind Detachment, TFunctionAndCache ConfigValue): base(BinderContext, Detachment, ConfigValue){}

		/// <summary>
		/// Same argument order and rounding as the number-to-text function above, but formats with
		/// the culture's currency pattern "C". It has no optional comma flag and no "-0" cleanup.
		/// </summary>
		internal override object Evaluate(TParsedTokenList AndNotClause, TFormulaCellContext EndPage, TRangeAggregator RootPage, TEvalState UsesDns, TEvaluationId GlobalParams)
		{
			int decimals = 2;
			if (FArgCount > 1)
			{
				object od = AndNotClause.EvaluateNext(EndPage, UsesDns, GlobalParams);
				if (od is TFlxFormulaErrorValue) return od;

				TFlxFormulaErrorValue err;
				if (!TParsedToken.SpecTestSub(od, out decimals, out err)) return err;

			}

			if (decimals > 127) return TFlxFormulaErrorValue.ErrValue;

			object on = AndNotClause.EvaluateNext(EndPage, UsesDns, GlobalParams);
			if (on is TFlxFormulaErrorValue) return on;


			double n;
			if (!TParsedToken.CheckIdle(on, out n, EndPage.Dates1904))  return TFlxFormulaErrorValue.ErrValue;

			int iround = decimals;
			if (iround < 0) iround = 0;
			if (iround > 15) iround = 15;

			n = TParsedToken.DemandAdmin(n, decimals);

			// Cloned so the culture can be modified without touching the shared current culture;
			// in .NET, pattern 12 places the currency symbol, then a space, then the minus sign.
			CultureInfo ci = (CultureInfo)CultureInfo.CurrentCulture.Clone();
			if (FlxConsts.CodeWrite == TExcelVersion.v97_2003) //Excel 97 messes up with the negative currency pattern
				ci.NumberFormat.CurrencyNegativePattern = 12;

			string s = n.ToString("C" + iround.ToString(CultureInfo.InvariantCulture), ci);

			if (decimals > iround) s += new string('0', decimals - iround);

			return s;
		}
	}

	/// <summary>
	/// Returns the position of a text inside another text
	/// </summary>
	internal sealed class TypeOfMethod: TFunctionToken
	{
		internal TypeOfMethod(int BinderContext, TParsedTokenKind Detachment, TFunctionAndCache ConfigValue): base(BinderContext, Detachment, ConfigValue){}

		/// <summary>
		/// Arguments are read as optional start (default 1), then the text searched in, then the
		/// text searched for; any of the three may yield an array.
		/// </summary>
		internal override object Evaluate(TParsedTokenList AndNotClause, TFormulaCellContext EndPage, TRangeAggregator RootPage, TEvalState UsesDns, TEvaluationId GlobalParams)
		{
			object[,] o = null;

			int start = 0;

			if (FArgCount > 2)
			{
				object err = TParsedToken.TestReconnect(AndNotClause, EndPage, UsesDns, GlobalParams, ref start, out o);
				if (err != null) return err;
			}
			else
				start = 1; //"start" is an optional parameter, default is 1

			//Text
			string text = string.Empty;

			object errInfo = TParsedToken.EndClearPages(AndNotClause, EndPage, UsesDns, GlobalParams, ref text, out object[,] t);
            if (errInfo != null) return errInfo;

			//Separator
			string sep = string.Empty;
			errInfo = TParsedToken.EndClearPages(AndNotClause, EndPage, UsesDns, GlobalParams, ref sep, out object[,] s);
            if (errInfo != null) return errInfo;


			// If any argument is an array, Populate builds the result grid and each cell is
			// computed from that cell's three values. A cell where an extraction fails keeps
			// whatever Populate put there.
			if (o != null || t != null || s != null)
			{
				


				object[,] all;
				TParsedToken.Populate(ref o, ref t, ref s, start, text, sep, out all);
				for (int i = 0; i < all.GetLength(0); i++)
					for (int j = 0; j < all.GetLength(1); j++ )
					{
						if (
							TParsedToken.GetProcessName(ref all, ref o, i, j, out int thisStart) &&
							TParsedToken.AuthCodePrompt(ref all, ref t, i, j, out string thisText) && 
							TParsedToken.AuthCodePrompt(ref all, ref s, i, j, out string thisSep)
							)
								all[i,j] = OnAnnouncement(thisSep, thisText, thisStart);
							
					}
				return TParsedToken.SetFullName(all);
			}

			return OnAnnouncement(sep, text, start);
		}

		/// <summary>
		/// sep is the text being looked for and text the one searched. start is 1-based and may be
		/// at most text.Length + 1, so for "abc" start 4 is accepted and start 5 gives an error.
		/// </summary>
		private static object OnAnnouncement(string sep, string text, int start)
		{
            if (start - 1  < 0 || start - 1 > text.Length) return TFlxFormulaErrorValue.ErrValue;

			// An empty search text matches immediately at start.
			if (sep.Length == 0)
				return (double)start;

			// The search is case-insensitive under the current culture, and the 0-based index is
			// turned back to 1-based. Searching "b" in "ABC" from 1 returns 2.
			int l = ZoomBlurEffect.OpenFiles(sep, text, start - 1,  StringComparison.CurrentCultureIgnoreCase);
			if (l >= 0) return (double)(l + 1);
			return TFlxFormulaErrorValue.ErrValue;
		}



	}


	/// <summary>
	/// Returns an array as text
	/// </summary>
	internal sealed class GivenCodeThen: TFunctionToken
	{
		internal GivenCodeThen(int BinderContext, TParsedTokenKind Detachment, TFunctionAndCache ConfigValue): base(BinderContext, Detachment, ConfigValue){}

		/// <summary>
		/// The optional second argument, read first, must be exactly 0 or 1 and selects plain
		/// output (0) or array-literal output (1).
		/// </summary>
		internal override object Evaluate(TParsedTokenList AndNotClause, TFormulaCellContext EndPage, TRangeAggregator RootPage, TEvalState UsesDns, TEvaluationId GlobalParams)
		{
			double isColumn = 0;

			if (Selector > 1)
			{
				object os = AndNotClause.EvaluateNext(EndPage, UsesDns, GlobalParams);
				if (os is TFlxFormulaErrorValue) return os;
				if (!TParsedToken.CheckIdle(os, out isColumn, EndPage.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
				if (isColumn != 0 && isColumn != 1) return TFlxFormulaErrorValue.ErrValue;
			}

			// The array argument is refused if the next token is a MyRequestModel.
			if (AndNotClause.TypeForward1() is MyRequestModel) return TFlxFormulaErrorValue.ErrValue;

			object o = AndNotClause.EvaluateNextWith(EndPage, PositionMode.TheDescription, UsesDns, GlobalParams);
			if (o is TFlxFormulaErrorValue) return o;

			object [,] oArray = o as object[,];

			string res;
			if (oArray == null)
				res = SimpleType.ImportRuleSet(EndPage, o, isColumn);
			else
			{
				// Cells are flattened row by row, with IndexerOnly choosing the separator placed
				// before every cell except the first.
				StringBuilder sb = new StringBuilder();
				for (int i = 0; i < oArray.GetLength(0); i++)
					for (int j = 0; j < oArray.GetLength(1); j++)
					{
						if (j != 0 || i != 0) sb.Append(IndexerOnly(j, isColumn));
						string s = SimpleType.ImportRuleSet(EndPage, oArray[i,j], isColumn);
						sb.Append(s);
					}

				res = sb.ToString();
			}

			if (isColumn == 0)
				return res;

			// In mode 1 the joined text is wrapped in the open- and close-array token characters.
			// In the invariant culture, the 2x2 array 1,2 / 3,4 gives 1,2;3,4 inside them.
			return  TFormulaMessages.TokenChar(TFormulaToken.fmOpenArray) + res + TFormulaMessages.TokenChar(TFormulaToken.fmCloseArray);
		}

		/// <summary>
		/// In mode 0 every separator is ", ", or "; " when the culture's decimal separator is a
		/// comma. In mode 1 a new row (j == 0) gets ";" and other cells get ",", each replaced by
		/// "\\" when it would clash with the culture's decimal separator.
		/// </summary>
		private static string IndexerOnly(int j, double TransactionView)
		{
			bool commaDec = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ",";
			bool semiColSep = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ";";

			if (TransactionView == 0)
			{
				if (commaDec) return "; ";
				return ", ";
			}
			else
			{
				if (j == 0)
				{
					if (semiColSep) return "\\";
					return ";";
				}
				if (commaDec) return "\\";
				return ",";

			}
		}


	}
	#endregion

	#region Strings

	internal sealed class FieldReference: LeafUQuad
	{
		internal FieldReference(int ReadPos, TParsedTokenKind Requests, TFunctionAndCache ErrorCount)
			: base(ReadPos, Requests, ErrorCount) {}


		/// <summary>
		/// Keeps the first InstanceString characters: for "abcdef" with 2 that is "ab".
		/// String.Substring throws if the count exceeds the length.
		/// </summary>
		internal override string ConsAddsAtEnd(string CamelKey, int InstanceString, int ConnectString)
		{
			return CamelKey.Substring(0, InstanceString);
		}
	}

	internal sealed class MyEndpoints: LeafUQuad
	{
		internal MyEndpoints(int ReadPos, TParsedTokenKind Requests, TFunctionAndCache ErrorCount)
			: base(ReadPos, Requests, ErrorCount) { }

		/// <summary>
		/// Keeps what follows the first InstanceString + ConnectString characters: for "abcdef"
		/// with 2 and 3 that is "f".
		/// </summary>
		internal override string ConsAddsAtEnd(string CamelKey, int InstanceString, int ConnectString)
		{
			return CamelKey.Substring(InstanceString + ConnectString);
		}

	}
	#endregion

	internal struct GENERICINST
	{
		public int TrackingSpan;
		public int TheFolder;
		public int StartObject;
		public int Initialised;
		/// <summary>
		/// The constructor copies its four arguments into the four fields in the order they are
		/// declared.
		/// </summary>
		public GENERICINST(int SkipBytes, int SchedType, int Guids, int ContPos)
		{
			TrackingSpan = SkipBytes;
			TheFolder = SchedType;
			StartObject = Guids;
			Initialised = ContPos;
		}
	}

	/// <summary>
	/// Returns the value as text
	/// </summary>
	internal sealed class ContentFormat: TFunctionToken
	{

		internal ContentFormat(TParsedTokenKind Detachment, TFunctionAndCache ConfigValue): base(1, Detachment, ConfigValue){}

		/// <summary>
		/// Only a string result of ReadFile is returned; any other result, or null, becomes an
		/// empty string.
		/// </summary>
		internal override object Evaluate(TParsedTokenList AndNotClause, TFormulaCellContext EndPage, TRangeAggregator RootPage, TEvalState UsesDns, TEvaluationId GlobalParams)
		{
			object oValues = AndNotClause.EvaluateNext(EndPage, UsesDns, GlobalParams);
			if (oValues is TFlxFormulaErrorValue) return oValues;

			string s = TParsedToken.ReadFile(oValues, EndPage.Dates1904) as string;
			if (s == null) return string.Empty;

			return s;
		}
	}

	#region Conditional
	/// <summary>
	/// Returns the value as a number
	/// </summary>
	internal sealed class GotoCase: TFunctionToken
	{
		internal GotoCase(TParsedTokenKind Detachment, TFunctionAndCache ConfigValue): base(1, Detachment, ConfigValue){}

		internal override object Evaluate(TParsedTokenList AndNotClause, TFormulaCellContext EndPage, TRangeAggregator RootPage, TEvalState UsesDns, TEvaluationId GlobalParams)
		{
			object oValues;
			// ShortName is forced on only while the argument is evaluated, and MediaTypeKey is
			// cleared so that afterwards it reflects only this evaluation. The finally block
			// restores ShortName even when an error value is returned or an exception is thrown.
			bool oldUsAm = UsesDns.ShortName;
			UsesDns.ShortName = true;
			try
			{
				UsesDns.MediaTypeKey = false;
				oValues = AndNotClause.EvaluateNext(EndPage, UsesDns, GlobalParams);
				if (oValues is TFlxFormulaErrorValue) return oValues;
			}
			finally
			{
				UsesDns.ShortName = oldUsAm;
			}

			// An array result is converted cell by cell, each cell first passing through
			// FeedPage.GetLines5, but only when the evaluation set MediaTypeKey and CreateTextMap
			// accepts the array.
			if (oValues is object[,] o && UsesDns.MediaTypeKey && TParsedToken.CreateTextMap(o))
			{
				object[,] ret = new object[o.GetLength(0), o.GetLength(1)];
				for (int i = 0; i < o.GetLength(0); i++)
					for (int j = 0; j < o.GetLength(1); j++)
						ret[i,j] = AsyncStepInto(EndPage, FeedPage.GetLines5(EndPage, RootPage, UsesDns, GlobalParams, o[i,j]));

				return ret;
			}

			return AsyncStepInto(EndPage, oValues);
		}

		/// <summary>
		/// true and false become the boxed ints 1 and 0 (not doubles). A DateTime becomes an OLE
		/// date serial honouring the 1904 setting, a double passes through, and anything else, text
		/// included, becomes 0.
		/// </summary>
		private static object AsyncStepInto(TFormulaCellContext EventBox, object oValues)
		{
			object o = TParsedToken.ReadFile(oValues, EventBox.Dates1904);
			if (o is bool) 
			{
				if ((bool)o) return 1;
				return 0;
			}
			
			if (o is DateTime) return FlxDateTime.ToOADate((DateTime)o, EventBox.Dates1904);

			if (o is double) return o;

			return 0;
		}

	}
	#endregion

}
