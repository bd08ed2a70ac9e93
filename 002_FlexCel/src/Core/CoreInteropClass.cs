/*
 * Implements spreadsheet formula functions, each as a sealed token class that the evaluator calls
 * through an override. Most derive from TUnaryNumberFunction and map one double to a result in
 * MinusKey1. Two derive from PersonalInfo and fold a double array in BinaryFold. The rest override
 * Evaluate on TFunctionToken and pull their own arguments, ranges or arrays from the parsed token
 * list. Failures are not thrown: each function returns a TFlxFormulaErrorValue object in place of
 * its number, string or array, and the only shared state is the static read-only word tables of
 * BlackVal.
 */
using System;
using System.Text;

namespace FlexCel.Core
{
	/// <summary>
	/// Spells an amount as Thai number words: PathToken for a negative value, then the whole part
	/// followed by Pdbver2, then either GetKeywordRole when the two decimals are 00, or the
	/// decimals followed by DownloadUrl.
	/// </summary>
	internal sealed class BlackVal: TUnaryNumberFunction
	{
		#region Variables
		/// <summary>
		/// Digit words indexed by digit value; index 0 is empty because PeekBsonType skips zero
		/// digits before it would read that slot.
		/// </summary>
		private static readonly string[] ContentControl = {
															   "",
															   "หนึ่ง",
															   "สอง",
															   "สาม",
															   "สี่",
															   "ห้า",
															   "หก",
															   "เจ็ด",
															   "แปด",
															   "เก้า"                                                        
														   };

		/// <summary>
		/// Place-value words indexed by how far a digit sits from the right of its group, 0 to 6;
		/// index 6 is also written by SynErr between six-digit groups.
		/// </summary>
		private static readonly string[] Undolist = {
														 "",
														 "สิบ",
														 "ร้อย",
														 "พัน",
														 "หมื่น",
														 "แสน",
														 "ล้าน"                                                        
													 };

		private const string Pdbver2 = "บาท";
		private const string DownloadUrl = "สตางค์";
		private const string PathToken = "ลบ";
		private const string GetKeywordRole = "ถ้วน";
		/// <summary>
		/// Written only when a whole group is exactly "0", which happens for a zero whole part with
		/// 00 decimals.
		/// </summary>
		private const string CUShort = "ศูนย์";
		/// <summary>
		/// Replaces the digit word for a 1 in the units place of a group longer than one digit, so
		/// 11 gives Undolist[1] followed by INDENT.
		/// </summary>
		private const string INDENT = "เอ็ด";
		/// <summary>
		/// Replaces the digit word for a 2 in the tens place; a 1 in the tens place writes no digit
		/// word, only Undolist[1].
		/// </summary>
		private const string LineVar = "ยี่";

		#endregion


		#region Public Methods
		internal BlackVal(TParsedTokenKind SpecialsBag, TFunctionAndCache FlipHorizontal): base(SpecialsBag, FlipHorizontal)
		{ }

		/// <summary>
		/// The bool argument is not used; the amount is spelled by TestFlow.
		/// </summary>
		protected override object MinusKey1(double Goodbye, bool Editor)
		{
			return TestFlow(Goodbye);
		}

        /// <summary>
        /// Appends the words for one group of at most six digits, each non-zero digit followed by
        /// its place word. Example "21": i=0 is the tens place with 2, giving LineVar +
        /// Undolist[1]; i=1 is a final 1 in a two-digit group, giving INDENT + Undolist[0], which
        /// is empty.
        /// </summary>
        private static void PeekBsonType(string AssistantLogo, StringBuilder CurrentManager)
        {
            if (AssistantLogo == "0")
            {
                CurrentManager.Append(CUShort);
                return;
            }
            // Zeros inside a group write nothing: "101" gives ContentControl[1] + Undolist[2],
            // skips the 0, then INDENT.
            for (int i = 0; i < AssistantLogo.Length; i++)
            {
                int num = AssistantLogo[i] - '0';
                if (num == 0) continue;

                // The Length > 1 test keeps a lone 1, such as a single-digit decimal part or the
                // leading group "1" of 1000000, as ContentControl[1].
                if (i == AssistantLogo.Length - 1 && num == 1 && AssistantLogo.Length > 1)
                {
                    CurrentManager.Append(INDENT);

                }
                else if (i == AssistantLogo.Length - 2 && num <= 2)
                {
                    if (num == 2) CurrentManager.Append(LineVar);
                }
                else
                {
                    CurrentManager.Append(ContentControl[num]);
                }
                CurrentManager.Append(Undolist[AssistantLogo.Length - i - 1]);
            }
        }

        /// <summary>
        /// Splits a digit string into groups so that every group after the first is exactly six
        /// digits. Each group is spelled by PeekBsonType; an empty string writes nothing.
        /// </summary>
        private static void SynErr(string InputBindings, StringBuilder AllowsAmount)
        {
            if (InputBindings.Length == 0) return;
            // The first group takes the leftover length: for "1234567", i = 6 % 6 + 1 = 1, so "1"
            // is written, then Undolist[6], then "234567".
            int i = (InputBindings.Length - 1) % 6 + 1;
            int j = 0;
            while (true)
            {
                PeekBsonType(InputBindings.Substring(j, i), AllowsAmount);
                j += i;
                if (j >= InputBindings.Length) break;
                i = 6;
                // Appended before each following group, even one that is all zeros and writes
                // nothing, so 1000000 gives ContentControl[1] then Undolist[6].
                AllowsAmount.Append(Undolist[6]); 
            }
        }

        public static object TestFlow(double IdConvention)
        {
            StringBuilder sb = new StringBuilder();
            if (IdConvention < 0) sb.Append(PathToken);
            // Formatting with "0.00" in the invariant culture rounds to two decimals and uses '.',
            // so the part after the dot always has exactly two characters; 1.5 gives "1.50".
            string baht = Math.Abs(IdConvention).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
            int dot = baht.IndexOf('.');
            string bahtNum = baht.Substring(0, dot);
            string contNum;
			
			for (int i = 0; i < bahtNum.Length; i++)
			{
				// Returns #NUM! if the whole part holds anything but digits; the loop below does
				// the same for the decimals.
				if (!char.IsDigit(bahtNum[i])) return TFlxFormulaErrorValue.ErrNum;
			}
            
			contNum = baht.Substring(dot + 1);
			
			for (int i = 0; i < contNum.Length; i++)
			{
				if (!char.IsDigit(contNum[i])) return TFlxFormulaErrorValue.ErrNum;
			}

            // The whole part is skipped when it is "0" and there are decimals, so 0.25 spells only
            // the decimal part; 0.00 still writes CUShort and Pdbver2 before GetKeywordRole.
            if (bahtNum != "0" || contNum == "00")
            {
				SynErr(bahtNum, sb);
                if (sb.Length > 0) sb.Append(Pdbver2);
            }

            if (contNum == "00")
            {
                sb.Append(GetKeywordRole);
            }
            else
            {
				// A leading zero is dropped so "05" is spelled as the single digit "5"; "50" keeps
				// both digits and reads as five tens.
				if (contNum.StartsWith("0")) contNum = contNum.Substring(1);
                SynErr(contNum, sb);
                sb.Append(DownloadUrl);
            }
            return sb.ToString();
        }
        #endregion
    }

	internal sealed class MenuButton: LineManager
	{

		#region Public Methods
		internal MenuButton(TParsedTokenKind PreferTable, TFunctionAndCache NotRequired): base(PreferTable, NotRequired)
		{ }

		/// <summary>
		/// Converts a Roman numeral, letters in either case, to a double. Null, empty or blank text
		/// gives 0, a lone "-" gives #NUM!, and any other character, including inner spaces, gives
		/// #VALUE!. The bool argument is unused.
		/// </summary>
		protected override object Substitute14(string IsOperator, bool PrivateBinPath)
		{
			if (string.IsNullOrEmpty(IsOperator)) return 0.0;
			string rn = IsOperator.Trim();
			if (string.IsNullOrEmpty(rn)) return 0.0;

			bool neg = false;
			int start = 0;
			if (rn.StartsWith("-"))
			{
				neg = true;
				start++;
				// The leading minus is only remembered here; the total is negated after parsing.
				if (rn.Length < 2) return TFlxFormulaErrorValue.ErrNum;
			}

			double ret = 0;
			// -1 marks that no numeral has been read yet.
			double lastNum = -1;

			for (int i = start; i < rn.Length; i++)
			{
				double num;
				switch (rn[i])
				{
					case 'i':
					case 'I':
						num = 1;
						break;

					case 'v':
					case 'V':
						num = 5;
						break;

					case 'x':
					case 'X':
						num = 10;
						break;

					case 'l':
					case 'L':
						num = 50;
						break;

					case 'c':
					case 'C':
						num = 100;
						break;

					case 'd':
					case 'D':
						num = 500;
						break;
					case 'm':
					case 'M':
						num = 1000;
						break;

					default:
						return TFlxFormulaErrorValue.ErrValue;

				}
				if (lastNum != -1)
				{
					if (lastNum < num)
					{
						ret -= lastNum;
					}
					else
					{
						ret += lastNum;
					}
				}
				lastNum = num;
			}

			// Adds the last numeral, which has no successor to compare with.
			if (lastNum != -1)
			{
				ret += lastNum;
			}

			if (neg) return -ret;
			return ret;
		}

		#endregion

	}

	internal sealed class WhereChildA:TFunctionToken
	{

		#region Public Methods
		internal WhereChildA(TParsedTokenKind LogsDirectory, TFunctionAndCache TwoFactorSms):base(2, LogsDirectory, TwoFactorSms)
		{ }

		/// <summary>
		/// Multiplies two operands, each a cell range or an array. The result has the rows of the
		/// second-fetched operand and the columns of the first, and cell (j, i) is the dot product
		/// of row j of the second with column i of the first. For a 2x3 second operand and a 3x4
		/// first one, the result is 2x4 and each cell sums three products.
		/// </summary>
		internal override object Evaluate(TParsedTokenList Descrption, TFormulaCellContext FolderSize, TRangeAggregator AreSame, TEvalState IsOneInteger, TEvaluationId NullByteArray)
		{
			TCellRef ctr1 = null;
			TCellRef ctr2 = null;
			object[,] av = null;
			TFlxFormulaErrorValue err = TParsedToken.SetFontFamily(Descrption, FolderSize, IsOneInteger, NullByteArray, out ctr1, out ctr2, out av, TFlxFormulaErrorValue.ErrValue, true);
			// Any result other than 255 is returned as the formula's value.
			if (err != unchecked((TFlxFormulaErrorValue)255)) return err;

			int rowCount1 = 0;
			int colCount1 = 0;
			int topRow1 = -1;
			int leftCol1 = -1;
			int sheet1 = -1;
			ExcelFile xls1 = null;

			if (ctr1 != null && ctr2 != null)
			{
				// Both corners of a range must be in the same ExcelFile and sheet, otherwise
				// #REF!. The corners may come in either order; Abs and Min normalise them.
				if (ctr1.Defaulto != ctr2.Defaulto || ctr1.FireMethod != ctr2.FireMethod) return TFlxFormulaErrorValue.ErrRef;
				rowCount1 = Math.Abs(ctr1.GetterRole - ctr2.GetterRole) + 1;
				colCount1 = Math.Abs(ctr1.Scrollable - ctr2.Scrollable) + 1;
				topRow1 = Math.Min(ctr1.GetterRole, ctr2.GetterRole);
				leftCol1 = Math.Min(ctr1.Scrollable, ctr2.Scrollable);
				sheet1 = ctr1.FireMethod;
				xls1 = ctr1.Defaulto;
			}

			// When an array was produced, its own dimensions are used, and AddSubClassMap reads
			// from it instead of the sheet.
			if (av  != null)
			{
				rowCount1 = av.GetLength(0);
				colCount1 = av.GetLength(1);
			}

			TCellRef ctr3 = null;
			TCellRef ctr4 = null;
			object[,] av2 = null;
			TFlxFormulaErrorValue err2 = TParsedToken.SetFontFamily(Descrption, FolderSize, IsOneInteger, NullByteArray, out ctr3, out ctr4, out av2, TFlxFormulaErrorValue.ErrValue, true);
			if (err2 != unchecked((TFlxFormulaErrorValue)255)) return err2;

			int rowCount2 = 0;
			int colCount2 = 0;
			int topRow2 = -1;
			int leftCol2 = -1;
			int sheet2 = -1;
			ExcelFile xls2 = null;

			if (ctr3 != null && ctr4 != null)
			{
				if (ctr3.Defaulto != ctr4.Defaulto || ctr3.FireMethod != ctr4.FireMethod) return TFlxFormulaErrorValue.ErrRef;
				colCount2 = Math.Abs(ctr3.Scrollable - ctr4.Scrollable) + 1;
				rowCount2 = Math.Abs(ctr3.GetterRole - ctr4.GetterRole) + 1;
				topRow2 = Math.Min(ctr3.GetterRole, ctr4.GetterRole);
				leftCol2 = Math.Min(ctr3.Scrollable, ctr4.Scrollable);
				sheet2 = ctr3.FireMethod;
				xls2 = ctr3.Defaulto;
			}

			if (av2 != null)
			{
				rowCount2 = av2.GetLength(0);
				colCount2 = av2.GetLength(1);
			}

			// Inner dimensions must match and the result must not be empty. An operand that
			// produced neither a range nor an array leaves its counts at 0 and ends here with
			// #VALUE!.
			if (colCount2 != rowCount1 || rowCount2 <= 0 || colCount1 <= 0) return TFlxFormulaErrorValue.ErrValue;

			object[,] ret = new object[rowCount2, colCount1];

			for (int j = 0; j < rowCount2; j++)
			{
				for (int i =0; i < colCount1; i++)
				{

					object val = AddRouteAlias(j, i, colCount2, xls2, sheet2, topRow2, leftCol2, av2, xls1, sheet1, topRow1, leftCol1, av, IsOneInteger, NullByteArray);
					// The first error or non-number in any cell stops the whole product.
					if (!(val is double)) return val;

					ret[j, i] = (double)val;
				}
			}

			return TParsedToken.SetFullName(ret);
		}

        /// <summary>
        /// Sums NameSuffix products for one result cell, pairing element (ValueOne, i) of the
        /// second operand with element (i, IsFixed) of the first. An error value from either side
        /// is returned unchanged; any other non-number becomes #VALUE!.
        /// </summary>
        [return: Alias("TFormulaValue")]
        private static object AddRouteAlias(int ValueOne, int IsFixed, int NameSuffix, ExcelFile ViewDispatcher, int Tasklist, int IsSubClass, int Orderer, [Alias("Object","TSingleFormulaValue")]object[,] Overview, ExcelFile JoinVariable, int GroupType, int Department, int InlineResults, [Alias("Object","TSingleFormulaValue")]object[,] ViewCache, TEvalState ContentVisible, TEvaluationId TopLeftPoint)
		{
			double ret = 0;
			for (int i = 0; i < NameSuffix; i++)
			{
				object val1 = AddSubClassMap(ViewDispatcher, Tasklist, IsSubClass, Orderer, Overview, ValueOne, i, ContentVisible, TopLeftPoint);
				if (val1 is TFlxFormulaErrorValue) return val1;
				if (!(val1 is double)) return TFlxFormulaErrorValue.ErrValue;

				object val2 = AddSubClassMap(JoinVariable, GroupType, Department, InlineResults, ViewCache, i, IsFixed, ContentVisible, TopLeftPoint);
				if (val2 is TFlxFormulaErrorValue) return val2;
				if (!(val2 is double)) return TFlxFormulaErrorValue.ErrValue;

				ret += (double) val1 * (double) val2;
			}

			return ret;
		}

		/// <summary>
		/// Reads an element relative to the operand's top-left corner. It uses the array when one
		/// was given; otherwise it reads the sheet through Adjust at row Participants +
		/// IsPolymorphic and column LineTotal + RecentData.
		/// </summary>
		private static object AddSubClassMap(ExcelFile NewEndTime, int SaveAll, int Participants, int LineTotal, object[,] HasErrors, int IsPolymorphic, int RecentData, TEvalState AdjustLocation, TEvaluationId Configs)
		{
			return HasErrors == null ? NewEndTime.Adjust(SaveAll, Participants + IsPolymorphic, LineTotal + RecentData, -1, AdjustLocation, Configs) : HasErrors[IsPolymorphic, RecentData];
		}

		#endregion

	}

	internal sealed class EdgeSide: TUnaryNumberFunction
	{
		#region Public Methods
		internal EdgeSide(TParsedTokenKind Flushes, TFunctionAndCache CausedBy): base(Flushes, CausedBy)
		{ }

		/// <summary>
		/// Builds an identity matrix whose size is the input truncated toward zero: 3.7 gives a 3x3
		/// matrix with 1 on the diagonal and 0 elsewhere, while 0.5 truncates to 0 and gives
		/// #VALUE!.
		/// </summary>
		protected override object MinusKey1(double ImageUrl, bool CountryType)
		{
			if (ImageUrl > 1000) return TFlxFormulaErrorValue.ErrNA; //this is a safeguard against creating huge matrices.
			int iSize = (int) ImageUrl;
			if (iSize <= 0) return TFlxFormulaErrorValue.ErrValue;

			object[,] ret = new object[iSize, iSize];
			for(int i = 0; i < iSize; i++)
			{
				for(int j = 0; j < iSize; j++)
				{
					if (i == j)
					{
						ret[i, j] = (double)1;
					}
					else
					{
						ret[i, j] = (double)0;
					}
				}
			}
			return ret;
		}

		#endregion

	}

	internal sealed class UpdateCommand: PersonalInfo
	{
		#region Public Methods
		internal UpdateCommand(int Creator, TParsedTokenKind OriginalBar, TFunctionAndCache IsThreadSafe): base(Creator, OriginalBar, IsThreadSafe)
		{ }

		/// <summary>
		/// Writes a non-negative integer in a radix from 2 to 36. The array is read from index 0:
		/// with more than two entries, the first is a minimum digit count, then comes the radix,
		/// then the value. A failed conversion in ApplyInputType returns its error.
		/// </summary>
		protected override object BinaryFold(double[] RouteInvoker, bool MainWindowBusy)
		{
			TFlxFormulaErrorValue err;
			int minDigits = 0;
			int count = 0;
			if (RouteInvoker.Length > 2)
			{
				if (!TParsedToken.ApplyInputType(RouteInvoker[count], out minDigits, out err)) return err;
				count++;
			}

			int iRadix;
			if (!TParsedToken.ApplyInputType(RouteInvoker[count], out iRadix, out err)) return err;
			count++;

			if (iRadix <= 1 || iRadix > 36) return TFlxFormulaErrorValue.ErrNum;

			long value;
			// The value must be at least 0 and below 2^53.
			if (!TParsedToken.AddMarshalInfo(RouteInvoker[count], 0, 9007199254740991, true, out value, out err)) return err;

			string str = GetXrdsUrl(value, iRadix);
			// Pads with leading zeros up to the minimum digit count; longer results are kept
			// whole. 255 in radix 16 with 4 digits gives "00FF".
			if (str.Length < minDigits) return string.Concat(new String('0', minDigits - str.Length), str);
			return str;
		}

		/// <summary>
		/// Repeated division, prepending each remainder as a digit: for 255 in radix 16, remainder
		/// 15 gives 'F', the quotient 15 gives 'F' again, then 0 stops, giving "FF".
		/// </summary>
		private string GetXrdsUrl(long HttpServer, int ShowPrevious)
		{
			if (HttpServer == (long)0) return "0";
			var tmp = HttpServer;
			StringBuilder sb = new StringBuilder();
			while (tmp > (long)0)
			{
				sb.Insert(0, AsUseSetting(tmp % ShowPrevious));
				tmp /= ShowPrevious;
			}
			return sb.ToString();
		}

		/// <summary>
		/// Maps 0 to 9 to digit characters and 10 upward to uppercase letters from 'A'; with the
		/// radix capped at 36, remainders stay within 0 to 35.
		/// </summary>
		private char AsUseSetting(long PreviousPage)
		{
			if (PreviousPage >= 0 && PreviousPage <= (long)9) return (char)((long)'0' + PreviousPage);
			if (PreviousPage >= (long)10 && PreviousPage <= (long)36) return (char)((long)'A' + (PreviousPage - (long)10));
			return '?';
		}

		#endregion

	}

	internal sealed class LeafBClass:TFunctionToken
	{

		#region Public Methods
		internal LeafBClass(TParsedTokenKind LastRecord, TFunctionAndCache HResult):base(2, LastRecord, HResult)
		{ }

		/// <summary>
		/// mArg starts as an empty string and 1 and is passed by reference to DeployElevated with
		/// one TArrayArgKind per slot. SetPinvokeMap later casts slot 0 to string and slot 1 to
		/// int.
		/// </summary>
		internal override object Evaluate(TParsedTokenList EmailList, TFormulaCellContext Weights, TRangeAggregator Throttle, TEvalState ClrNamespace, TEvaluationId DefaultClosed)
		{
			object[] mArg = new object[]{string.Empty ,1};
			return DeployElevated(EmailList, Weights, ClrNamespace, DefaultClosed, FArgCount, ref mArg, new TArrayArgKind[]{TArrayArgKind.HttpPortJson, TArrayArgKind.OVERRIDE}, false);
		}

		protected override object SetPinvokeMap(TFormulaCellContext NeedDuration, object[] CurrentPage)
		{
			return StopFetcher((string)CurrentPage[0], (int)CurrentPage[1]);
		}

        /// <summary>
        /// Reads digits right to left, multiplying the place value by the base each step: "1F" in
        /// base 16 gives 15*1 + 1*16 = 31. Null or empty text gives 0; a character that is not a
        /// digit or letter, or a digit not below the base, gives #NUM!.
        /// </summary>
        private object StopFetcher(string MissingElement, int HalfAnHour)
        {
            if (String.IsNullOrEmpty(MissingElement)) return 0.0;
            double n = 0;
            double p = 1;
            for (int i = MissingElement.Length - 1; i >= 0; i--)
            {
                int d = GetLocation(MissingElement[i]);

                if (d >= HalfAnHour)
                    return TFlxFormulaErrorValue.ErrNum;

                if (d < 0)
                    return TFlxFormulaErrorValue.ErrNum;


                n += d * p;
                p *= HalfAnHour;
            }
            return n;
        }

        /// <summary>
        /// Letters are case-insensitive: 'a' and 'A' both give 10, up to 35 for 'z'. Anything else
        /// gives -1.
        /// </summary>
        private int GetLocation(char ViewBag)
        {
            if (ViewBag >= '0' && ViewBag <= '9') return ViewBag - '0';
            if (ViewBag >= 'a' && ViewBag <= 'z') return 10 + ViewBag - 'a';
            if (ViewBag >= 'A' && ViewBag <= 'Z') return 10 + ViewBag - 'A';
            return -1;
        }
		#endregion

	}

    internal sealed class StopCore : TUnaryNumberFunction
    {
        #region Public Methods
        internal StopCore(TParsedTokenKind Succeed, TFunctionAndCache NestingLevel) : base(Succeed, NestingLevel)
        { }


        /// <summary>
        /// Degrees to radians: 180 gives π.
        /// </summary>
        protected override object MinusKey1(double IsNull, bool OptionalValue)
        {
            return IsNull * Math.PI / 180;
        }

        #endregion
    }

    internal sealed class ConfigB : TUnaryNumberFunction
    {
        #region Public Methods
        internal ConfigB(TParsedTokenKind IsOverride, TFunctionAndCache IsStarted) : base(IsOverride, IsStarted)
        { }

        protected override object MinusKey1(double Reader, bool Producers)
        {
            // Radians to degrees: π gives 180.
            return Reader / Math.PI * 180;
        }

        #endregion
    }

    internal sealed class CryptoConvert : TUnaryNumberFunction
    {
        #region Public Methods
        internal CryptoConvert(TParsedTokenKind HttpSource, TFunctionAndCache WMajority) : base(HttpSource, WMajority)
        { }

        protected override object MinusKey1(double SessionState, bool Int64N)
        {
            // Sine of an angle in radians.
            return Math.Sin(SessionState);
        }

        #endregion
    }

    internal sealed class BotStrings : TUnaryNumberFunction
    {
        #region Public Methods
        internal BotStrings(TParsedTokenKind LastKey, TFunctionAndCache PrimaryKeySql) : base(LastKey, PrimaryKeySql)
        { }

        protected override object MinusKey1(double ReadState, bool OrderItem)
        {
            // Cosine of an angle in radians.
            return Math.Cos(ReadState);
        }

        #endregion
    }



    internal sealed class ReplayContent : TUnaryNumberFunction
    {
        #region Public Methods
        internal ReplayContent(TParsedTokenKind ShowSpaces, TFunctionAndCache OptionFlags) : base(ShowSpaces, OptionFlags)
        { }

        protected override object MinusKey1(double String2, bool CaseToken)
        {
            // Tangent of an angle in radians.
            return Math.Tan(String2);
        }

        #endregion
    }

    internal sealed class JsonWriter : TUnaryNumberFunction
    {
        #region Public Methods
        internal JsonWriter(TParsedTokenKind TranslationKey, TFunctionAndCache LastResult) : base(TranslationKey, LastResult)
        { }

        protected override object MinusKey1(double Threshold, bool RawValues)
        {
            // Arcsine; inputs outside [-1, 1] return #NUM! instead of reaching Math.Asin.
            if (Math.Abs(Threshold) > 1) return TFlxFormulaErrorValue.ErrNum;
            return Math.Asin(Threshold);
        }

        #endregion
    }

    internal sealed class VersionClass : TUnaryNumberFunction
    {
        #region Public Methods
        internal VersionClass(TParsedTokenKind Formatters, TFunctionAndCache LastExtent) : base(Formatters, LastExtent)
        { }

        protected override object MinusKey1(double IsInDesignTool, bool UriFormatText)
        {
            // Arccosine with the same domain check; the result lies in [0, π].
            if (Math.Abs(IsInDesignTool) > 1) return TFlxFormulaErrorValue.ErrNum;
            return Math.Acos(IsInDesignTool);
        }

        #endregion
    }

    internal sealed class HttpBootstrap : TUnaryNumberFunction
    {
        #region Public Methods
        internal HttpBootstrap(TParsedTokenKind LChevronToken, TFunctionAndCache ArrayProperty) : base(LChevronToken, ArrayProperty)
        { }

        protected override object MinusKey1(double Bounds, bool Parser)
        {
            // Arctangent, defined for every input.
            return Math.Atan(Bounds);
        }
        #endregion
    }

    internal sealed class WhereClause : PersonalInfo
    {
        #region Public Methods
        internal WhereClause(TParsedTokenKind ShouldBeMapped, TFunctionAndCache SizeOfToken) : base(2, ShouldBeMapped, SizeOfToken)
        { }


        protected override object BinaryFold(double[] EmailLink, bool ConfigLock)
        {
            // Math.Atan2 takes EmailLink[0] as y and EmailLink[1] as x. The origin has no angle
            // and gives #DIV/0!.
            if (EmailLink[0] == 0 && EmailLink[1] == 0) return TFlxFormulaErrorValue.ErrDiv0;
            return Math.Atan2(EmailLink[0], EmailLink[1]);
        }
        #endregion
    }


    internal sealed class DebuggerObject : TUnaryNumberFunction
    {
        #region Public Methods
        internal DebuggerObject(TParsedTokenKind DnsSafeHost, TFunctionAndCache RawContent) : base(DnsSafeHost, RawContent)
        { }

        /// <summary>
        /// Cotangent as 1/tan. A tangent of exactly 0 gives #DIV/0!, and an infinite or NaN tangent
        /// gives #NUM!.
        /// </summary>
        protected override object MinusKey1(double NewSaltLength, bool SummaryEvents)
        {
            double d = Math.Tan(NewSaltLength);
            if (d == 0) return TFlxFormulaErrorValue.ErrDiv0;
            if (double.IsInfinity(d) || double.IsNaN(d)) return TFlxFormulaErrorValue.ErrNum;
            return 1 / d;
        }
        #endregion
    }

    internal sealed class StatsStorage : TUnaryNumberFunction
    {
        #region Public Methods
        internal StatsStorage(TParsedTokenKind CountChanged, TFunctionAndCache QueryPath) : base(CountChanged, QueryPath)
        { }

        /// <summary>
        /// Arccotangent as π/2 − atan(x), so results lie between 0 and π: x = 1 gives π/4 and x = 0
        /// gives π/2.
        /// </summary>
        protected override object MinusKey1(double IsLinkMetaData, bool WindowCommands)
        {
            double d = Math.Atan(IsLinkMetaData); 
            if (double.IsInfinity(d) || double.IsNaN(d)) return TFlxFormulaErrorValue.ErrNum;
            return Math.PI / 2 - d;
        }
        #endregion
    }

    internal sealed class FindsEntity : TUnaryNumberFunction
    {
        #region Public Methods
        internal FindsEntity(TParsedTokenKind ResourceFiles, TFunctionAndCache FormattingType) : base(ResourceFiles, FormattingType)
        { }

        protected override object MinusKey1(double SubName, bool ImportFromFile)
        {
            // Hyperbolic sine.
            return Math.Sinh(SubName);
        }
        #endregion
    }

    internal sealed class AssemblyTable : TUnaryNumberFunction
    {
        #region Public Methods
        internal AssemblyTable(TParsedTokenKind YOffset, TFunctionAndCache Expressions) : base(YOffset, Expressions)
        { }

        protected override object MinusKey1(double AsLocalTime, bool Origin)
        {
            // Hyperbolic cosine.
            return Math.Cosh(AsLocalTime);
        }
        #endregion
    }

    internal sealed class DBSemaphore : TUnaryNumberFunction
    {
        #region Public Methods
        internal DBSemaphore(TParsedTokenKind EventHubName, TFunctionAndCache Reviews) : base(EventHubName, Reviews)
        { }

        protected override object MinusKey1(double SerializerType, bool BaseReader)
        {
            // Hyperbolic tangent.
            return Math.Tanh(SerializerType);
        }
        #endregion
    }

    internal sealed class SimpleBehavior : TUnaryNumberFunction
    {
        #region Public Methods
        internal SimpleBehavior(TParsedTokenKind ClassOrder, TFunctionAndCache PaddingTop) : base(ClassOrder, PaddingTop)
        { }

        protected override object MinusKey1(double ImageSource, bool OldPlan)
        {
            // Inverse hyperbolic sine, ln(x + sqrt(x^2 + 1)). It is defined for every x and odd, so it
            // is taken at |x|: for a large negative x, x + sqrt(x^2 + 1) cancels to 0.
            return Math.Sign(ImageSource) * Math.Log(Math.Abs(ImageSource) + Math.Sqrt(1 + ImageSource * ImageSource));
        }
        #endregion
    }

	internal sealed class SparkleAbout : TUnaryNumberFunction
	{
		#region Public Methods
		internal SparkleAbout(TParsedTokenKind IsNewSlot, TFunctionAndCache NamedProperty) : base(IsNewSlot, NamedProperty)
		{ }

		protected override object MinusKey1(double FirstSegment, bool IsWrapper)
		{
			// Inverse hyperbolic cosine. For x < 1, Math.Sqrt of a negative number gives NaN, so
			// the result is #NUM!.
			if (FirstSegment < 1) return TFlxFormulaErrorValue.ErrNum;
			return Math.Log(FirstSegment + Math.Sqrt(FirstSegment + 1) * Math.Sqrt(FirstSegment - 1));
		}
		#endregion
	}

    internal sealed class Balancing : TUnaryNumberFunction
    {
        #region Public Methods
        internal Balancing(TParsedTokenKind IsBoundary, TFunctionAndCache CellEditor) : base(IsBoundary, CellEditor)
        { }

        protected override object MinusKey1(double FillShape, bool MessageCounter)
        {
			// Inverse hyperbolic tangent, (ln(1+x) - ln(1-x)) / 2. For |x| >= 1 this would give an
			// infinite or NaN value, so those inputs return #NUM!.
			if (Math.Abs(FillShape) >= 1) return TFlxFormulaErrorValue.ErrNum;
			return (Math.Log(1 + FillShape) - Math.Log(1 - FillShape)) / 2;
        }
        #endregion
    }

    internal sealed class FilterComparer : TUnaryNumberFunction
    {
        #region Public Methods
        internal FilterComparer(TParsedTokenKind LuisAction, TFunctionAndCache ConsumerSecret) : base(LuisAction, ConsumerSecret)
        { }

        /// <summary>
        /// Hyperbolic cotangent from the exponential form; e^x equals e^−x only at x = 0, which
        /// gives #DIV/0!. For x = 1: (2.718 + 0.368) / (2.718 − 0.368) ≈ 1.313.
        /// </summary>
        protected override object MinusKey1(double FullName, bool ParameterCount)
        {
            double num = Math.Exp(FullName);
            double num2 = Math.Exp(-FullName);
            if (num == num2) return TFlxFormulaErrorValue.ErrDiv0;
            return (num + num2) / (num - num2);
        }
        #endregion
    }

    internal sealed class TileEffect : TUnaryNumberFunction
    {
        #region Public Methods
        internal TileEffect(TParsedTokenKind CommandRunner, TFunctionAndCache LastExpr) : base(CommandRunner, LastExpr)
        { }

        /// <summary>
        /// Inverse hyperbolic cotangent, defined only for |x| &gt; 1: x = 3 gives ln(4/2)/2 ≈
        /// 0.347.
        /// </summary>
        protected override object MinusKey1(double MaximumItems, bool NetworkWrites)
        {
            if (Math.Abs(MaximumItems) <= 1) return TFlxFormulaErrorValue.ErrNum;

            return Math.Log((1 + MaximumItems) / (MaximumItems - 1)) / 2;
        }
        #endregion
    }

    internal sealed class SecondEnum : TUnaryNumberFunction
    {
        #region Public Methods
        internal SecondEnum(TParsedTokenKind ErrorsCount, TFunctionAndCache BirthdayDT) : base(ErrorsCount, BirthdayDT)
        { }

        /// <summary>
        /// Secant as 1/cos.
        /// </summary>
        protected override object MinusKey1(double Clustered, bool Manifest)
        {
            double num = Math.Cos(Clustered);
            if (num == 0) return TFlxFormulaErrorValue.ErrDiv0;
            return 1 / num;
        }
        #endregion
    }

    internal sealed class ListBlockItem : TUnaryNumberFunction
    {
        #region Public Methods
        internal ListBlockItem(TParsedTokenKind DocumentSize, TFunctionAndCache StringValue) : base(DocumentSize, StringValue)
        { }

        /// <summary>
        /// Hyperbolic secant as 2/(e^x + e^−x); x = 0 gives 1.
        /// </summary>
        protected override object MinusKey1(double IconFile, bool MaxSideLength)
        {
            double num = Math.Exp(IconFile);
            double num2 = Math.Exp(-IconFile);
            if (num + num2 == 0) return TFlxFormulaErrorValue.ErrDiv0;
            return 2 / (num + num2);
        }
        #endregion
    }

    internal sealed class MapObservable : TUnaryNumberFunction
    {
        #region Public Methods
        internal MapObservable(TParsedTokenKind PostComments, TFunctionAndCache ShippingCode) : base(PostComments, ShippingCode)
        { }

        /// <summary>
        /// Cosecant as 1/sin; sin(0) gives #DIV/0!.
        /// </summary>
        protected override object MinusKey1(double AccountName, bool HashAlgorithm)
        {
            double num = Math.Sin(AccountName);
            if (num == 0) return TFlxFormulaErrorValue.ErrDiv0;
            return 1 / num;
        }
        #endregion
    }

    internal sealed class CsvColumn : TUnaryNumberFunction
    {
        #region Public Methods
        internal CsvColumn(TParsedTokenKind ServiceBus, TFunctionAndCache BoolValue) : base(ServiceBus, BoolValue)
        { }

        /// <summary>
        /// Hyperbolic cosecant as 2/(e^x − e^−x); x = 0 gives #DIV/0!.
        /// </summary>
        protected override object MinusKey1(double IsAvailable, bool Fragment)
        {
            double num = Math.Exp(IsAvailable);
            double num2 = Math.Exp(-IsAvailable);
            if (num == num2) return TFlxFormulaErrorValue.ErrDiv0;
            return 2 / (num - num2);
        }
        #endregion
    }
    
    internal sealed class ResourceType: TFunctionToken
    {

        #region Public Methods
        public ResourceType(TParsedTokenKind InnerException, TFunctionAndCache TestValue):base(3, InnerException, TestValue)
        { }

        /// <summary>
        /// Fetches a length n1, then a start n2, then a text t, each of which may come back as an
        /// array instead. The result is MakePrimitive(t, n2, n1), the substring of t.
        /// </summary>
        internal override object Evaluate(TParsedTokenList ChunkFooter, TFormulaCellContext Yesterday, TRangeAggregator OtherSub, TEvalState Session, TEvaluationId EndColumn)
        {
            object[,] av = null;
            object[,] av2 = null;
            object[,] av3 = null;

            int n1 = 0;
            object err = TParsedToken.Commands2(ChunkFooter, Yesterday, Session, EndColumn, ref n1, out av);
            if (err != null) return err;

            int n2 = 0;
            err = TParsedToken.Commands2(ChunkFooter, Yesterday, Session, EndColumn, ref n2, out av2);
            if (err != null) return err;
			
			string t = string.Empty;
			err = TParsedToken.EndClearPages(ChunkFooter, Yesterday, Session, EndColumn, ref t, out av3);
            if (err != null) return err;

            // With any array argument, Populate builds the result array and each cell reads its
            // own three values back through RemovePair and ResolveCref. A cell is replaced by the
            // substring only when all three reads succeed.
            if (av != null || av3 != null || av2 != null)
            {
                object[,] args = null;
				TParsedToken.Populate(ref av, ref av3, ref av2, n1, t, n2, out args);
                for (int i = 0; i < args.GetLength(0); i++)
                {
                    for (int j = 0; j < args.GetLength(1); j++)
                    {
                        if (TParsedToken.RemovePair(ref args, ref av, i, j, out n1) &&
                            TParsedToken.RemovePair(ref args, ref av2, i, j, out n2) &&
                            TParsedToken.ResolveCref(ref args, ref av3, i, j, out t))
                            args[i, j] = MakePrimitive(t, n2, n1);
                    }
                }
                return TParsedToken.SetFullName(args);
            }
            return MakePrimitive(t, n2, n1);
        }

        /// <summary>
        /// The start is 1-based. A start below 1 or a negative length gives #VALUE!, a start past
        /// the end gives an empty string, and a length running past the end is clipped: "abcdef"
        /// with start 3 and length 10 gives "cdef".
        /// </summary>
        private static object MakePrimitive(string Arbiters,  int LargeImage, int Encyclopedia)
        {
            if (LargeImage < 1 || Encyclopedia < 0) return TFlxFormulaErrorValue.ErrValue;
            if (LargeImage - 1 < 0 || LargeImage - 1 >= Arbiters.Length) return string.Empty;
            if (LargeImage - 1 + Encyclopedia > Arbiters.Length) Encyclopedia = Arbiters.Length - (LargeImage - 1);
            return Arbiters.Substring(LargeImage - 1, Encyclopedia);
        }

        #endregion

    }

	/// <summary>
	/// Base for functions of a string and an integer. Evaluate and SetPinvokeMap work as in
	/// LeafBClass, and the cast pair is handed to HasColumn, which each subclass implements; the
	/// constructor passes its argument count to TFunctionToken.
	/// </summary>
	internal abstract class ScopeWrapper:TFunctionToken
	{
		internal abstract object HasColumn(string StreetName, int ParamTypes);

		#region Public Methods
		protected ScopeWrapper(int IsCharSetAuto, TParsedTokenKind IsClass, TFunctionAndCache NotLike):base(IsCharSetAuto, IsClass, NotLike)
		{ }

		internal override object Evaluate(TParsedTokenList TheTextBox, TFormulaCellContext InitialCatalog, TRangeAggregator TokenLength, TEvalState NavigatePage, TEvaluationId StepOver)
		{
			object[] mArg = new object[]{string.Empty ,1};
			return DeployElevated(TheTextBox, InitialCatalog, NavigatePage, StepOver, FArgCount, ref mArg, new TArrayArgKind[]{TArrayArgKind.HttpPortJson, TArrayArgKind.OVERRIDE}, false);
		}

		protected override object SetPinvokeMap(TFormulaCellContext IsPartialOnly, object[] DeviceType)
		{
			return HasColumn((string)DeviceType[0], (int)DeviceType[1]);
		}

		#endregion

	}
}
