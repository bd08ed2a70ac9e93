/*
 * Implements spreadsheet formula functions as token classes. Most classes derive from
 * TFunctionToken and override Evaluate, which pulls one argument at a time from the
 * TParsedTokenList through EvaluateNext and returns a double, a string, an object[,] or a
 * TFlxFormulaErrorValue. Several of them share one pattern for array input: ExitSilent or
 * FillProperties splits the argument into arrays, each element goes through the same scalar
 * helper, and SetFullName wraps the filled array as the result. Date results are turned into
 * serial numbers with FlxDateTime.ToOADate, using the Dates1904 flag of the cell context. The
 * remaining classes cover cell and sheet inspection, weekday and day-difference arithmetic, and a
 * few fixed results.
 */
using System;
using System.Data;
using FlexCel.Core;
using Path = System.IO.Path;
namespace FlexCel.Core
{
#pragma warning disable 1591
	internal sealed class HoganPipeline : MockDbFactory
	{
		internal HoganPipeline(int Extrainfo, TParsedTokenKind AboutMe, TFunctionAndCache MyName): base(Extrainfo, AboutMe, MyName)
		{
		}



        /// <summary>
        /// Skips TabStrip + JumpOrigins characters and returns the rest of the string. For example,
        /// "abcdef" with 2 and 1 gives "def". An offset past the string's length makes Substring
        /// throw.
        /// </summary>
        internal override string ChunkMessage(string IsPositive, int TabStrip, int JumpOrigins)
		{
			return IsPositive.Substring(TabStrip + JumpOrigins);
		}
	}

	/// <summary>
	/// Takes one argument and reduces it to a number. True becomes 1, false becomes 0, a date
	/// becomes its serial number, a double is returned as is, and any other value becomes 0.
	/// </summary>
	internal sealed class MARGINS: TFunctionToken
	{
		internal MARGINS(TParsedTokenKind WordWrap, TFunctionAndCache Layout): base(1, WordWrap, Layout)
		{
		}

		#region ICellFunction Members

		internal override object Evaluate(TParsedTokenList ValueProvider, TFormulaCellContext Rating, TRangeAggregator Active, TEvalState EventDate, TEvaluationId GuidValue)
		{
			// BusEvents is set only while this argument is being evaluated. The finally block puts
			// back the caller's value even when evaluation throws, so nested functions see the
			// flag only during this one read.
			bool WasExpected = EventDate.BusEvents;
			object Value;
			EventDate.BusEvents = true;
			try
			{
				// PftEvenOdd is cleared before the read, so the array test below only reacts to a
				// value set while this argument was evaluated.
				EventDate.PftEvenOdd = false;
				Value = ValueProvider.EvaluateNext(Rating, EventDate, GuidValue);
				if (Value is TFlxFormulaErrorValue) return Value;
			}
			finally
			{
				EventDate.BusEvents = WasExpected;
			}

			object[,] Multiple = Value as object[,];
			// The element-by-element path runs only when three things hold: the result is an
			// array, the flag was raised during evaluation, and RunQueries accepts the array. Each
			// element first goes through Settable.IsProtocolUrl and is then reduced by Height, and
			// a new array of the same shape is returned.
			if (Multiple != null && EventDate.PftEvenOdd && TParsedToken.RunQueries(Multiple))
			{
				object[,] Result = new object[Multiple.GetLength(0), Multiple.GetLength(1)];
				for (int i = 0; i < Multiple.GetLength(0); i++)
				{
					for (int j = 0; j < Multiple.GetLength(1); j++)
					{
						Result[i, j] = Height(Rating, Settable.IsProtocolUrl(Rating, Active, EventDate, GuidValue, Multiple[i, j]));
					}
				}
				return Result;
			}

			return Height(Rating, Value);
		}

		/// <summary>
		/// Converts the value with ReadFile, using the workbook's 1904 setting, and then maps the
		/// converted value by its type. For example, true gives 1, a DateTime gives its serial, and
		/// a value that is still text after conversion gives 0.
		/// </summary>
		static private object Height(TFormulaCellContext RestCMD, object CanSet)
		{
			object Converted = TParsedToken.ReadFile(CanSet, RestCMD.Dates1904);
			if (Converted is bool)
			{
				if ((bool)Converted) return 1; else return 0;
			}
			if (Converted is DateTime)
			{
				return FlxDateTime.ToOADate((DateTime)Converted, RestCMD.Dates1904);
			}

			if (Converted is double) return Converted;

			return 0;
		}



		#endregion
	}

	/// <summary>
	/// Takes one argument and converts it to a number. An error argument is passed straight
	/// through. Arrays are converted element by element, and the results are written back into
	/// Multiple.
	/// </summary>
	internal sealed class Nominator: TFunctionToken
	{
		internal Nominator(TParsedTokenKind NoCallback, TFunctionAndCache ResultString): base(1, NoCallback, ResultString)
		{
		}

		#region ICellFunction Members

		internal override object Evaluate(TParsedTokenList Translation, TFormulaCellContext Deletions, TRangeAggregator StartCalled, TEvalState NamespaceCount, TEvaluationId AddressLine)
		{
			object Value = Translation.EvaluateNext(Deletions, NamespaceCount, AddressLine);
			if (Value is TFlxFormulaErrorValue) return Value;
			object[,] Multiple, RetIds;
			if (TParsedToken.ExitSilent(Value, out Multiple, out RetIds))
			{
				for (int i = 0; i < Multiple.GetLength(0); i++)
				{
					for (int j = 0; j < Multiple.GetLength(1); j++)
					{
						Multiple[i,j] = TraceMessage(RetIds[i,j], Deletions.Dates1904);
					}
				}
				return TParsedToken.SetFullName(Multiple);
			}

			return TraceMessage(Value, Deletions.Dates1904);
		}

		/// <summary>
		/// Applies the conversion rules for one value. Text is tried first as a number under the
		/// current culture, then as a date. Empty text and booleans give #VALUE. A DateTime becomes
		/// its serial number. Any other value is handed to TParsedToken.Whitespace, and if that
		/// fails the result is #VALUE.
		/// </summary>
		static private object TraceMessage(object WrittenEvents, bool UsingScope)
		{
			string s = WrittenEvents as string;
			if (s != null)
			{
				// Empty text is an error here, not zero.
				if (s.Length == 0) return TFlxFormulaErrorValue.ErrValue;
				double d = 0;
				if (UrlNewTarget.SimplifyMacros(s, System.Globalization.CultureInfo.CurrentCulture, out d)) return d;

				DateTime dt;
				if (UrlNewTarget.GetBooksByISBN(s, UsingScope, out dt)) return FlxDateTime.ToOADate(dt, UsingScope);
				return TFlxFormulaErrorValue.ErrValue;
			}

			if (WrittenEvents is bool)
			{
				return TFlxFormulaErrorValue.ErrValue;
			}

			if (WrittenEvents is DateTime)
			{
				return FlxDateTime.ToOADate((DateTime)WrittenEvents, UsingScope);
			}

			double Converted = 0;
			if (TParsedToken.Whitespace(WrittenEvents, out Converted, UsingScope)) return Converted;
			return TFlxFormulaErrorValue.ErrValue;
		}

		#endregion
	}

	internal sealed class UserEx: TFunctionToken
	{
		internal UserEx(int LastChangeDate, TParsedTokenKind LChevronToken, TFunctionAndCache WatermarkText): base(LastChangeDate, LChevronToken, WatermarkText)
		{
		}

		#region ICellFunction Members

		/// <summary>
		/// Reads up to three arguments: the value, then a decimal separator (from two arguments on)
		/// and a group separator (with three). Each EvaluateNext consumes one argument. The group
		/// separator is read first when present, then the decimal separator, and the value last, so
		/// this order has to stay. A missing separator falls back to the current culture's
		/// separator.
		/// </summary>
		internal override object Evaluate(TParsedTokenList BytesSent, TFormulaCellContext Latitude, TRangeAggregator ServiceType, TEvalState Confidence, TEvaluationId BaseDate)
		{
			char DecSep, tSep;
			char[,] Grouping = null;
			char[,] Decimals = null;

			bool DefaultChars = false;
			object GetGroupingError = null;
			object GetDecError = null;

			// When separator evaluation fails, the error is kept rather than returned at once, so
			// the value argument is still consumed below before any error is reported.
			if (FArgCount > 2)
			{
				if (!TestHashed(BytesSent, Latitude, Confidence, BaseDate, out tSep, out Grouping, out GetGroupingError))
				{
					Grouping = null;
					tSep = '\0';
				}
			}
			else
			{
				tSep = GetFormat(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator);
				// DefaultChars records that no group separator was given. GetScore may then
				// replace the group separator if it clashes with the decimal separator.
				DefaultChars = true;
			}

			if (FArgCount > 1)
			{
				if (!TestHashed(BytesSent, Latitude, Confidence, BaseDate, out DecSep, out Decimals, out GetDecError))
				{
					Decimals = null;
					DecSep = '\0';
				}
			}
			else
			{
				DecSep = GetFormat(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
			}

			object Value = BytesSent.EvaluateNext(Latitude, Confidence, BaseDate);
			if (Value is TFlxFormulaErrorValue) return Value;

			// Error priority is fixed: an error in the value wins, then an error in the decimal
			// separator, then an error in the group separator.
			if (GetDecError != null) return GetDecError;
			if (GetGroupingError != null) return GetGroupingError;

			object[,] Multiple, RetIds;
			// The array path is taken whenever the value or either separator is an array. LessThan
			// sizes the output to the largest dimensions among the three, and each cell is
			// computed from the matching elements. A cell whose element fetch fails is skipped.
			if (TParsedToken.FillProperties(Value, out RetIds) || Decimals != null || Grouping != null)
			{
				LessThan(ref RetIds, ref Decimals, ref Grouping, Value, DecSep, tSep, out Multiple);
				for (int i = 0; i < Multiple.GetLength(0); i++)
				{
					for (int j = 0; j < Multiple.GetLength(1); j++)
					{
						object Text;
						char td, ts;
						if (!TParsedToken.DeployElevated(ref Multiple, ref RetIds, i, j, out Text)) continue;
						if (!TParsedToken.AfterRollback(ref Multiple, ref Decimals, i, j, out td)) continue;
						if (!TParsedToken.AfterRollback(ref Multiple, ref Grouping, i, j, out ts)) continue;

						Multiple[i, j] = GetScore(Text, td, ts, Latitude.Dates1904, DefaultChars);
					}
				}
				return TParsedToken.SetFullName(Multiple);
			}

			return GetScore(Value, DecSep, tSep, Latitude.Dates1904, DefaultChars);
		}

		/// <summary>
		/// Grows the row and column counts to at least 1 and to at least the array's dimensions.
		/// For example, counts of 1 and 1 with a 3x2 array become 3 and 2. A null array leaves the
		/// counts at their minimum of 1.
		/// </summary>
		internal static void ExecuteHandler(char[,] IsLastPage, ref int IoTHubDeviceId, ref int Header)
		{
			if (IoTHubDeviceId < 1) IoTHubDeviceId = 1;
			if (Header < 1) Header = 1;
			if (IsLastPage == null) return;
			if (IsLastPage.GetLength(0) > IoTHubDeviceId) IoTHubDeviceId = IsLastPage.GetLength(0);
			if (IsLastPage.GetLength(1) > Header) Header = IsLastPage.GetLength(1);
		}

		/// <summary>
		/// Prepares the three inputs for element-by-element work. A scalar separator is wrapped as
		/// a 1x1 array through EndUpdate. The output array is then allocated with the largest row
		/// and column counts found across the value and both separator arrays.
		/// </summary>
		private void LessThan(ref object[,] Strict, ref char[,] HasConstraints, ref char[,] Context, object Session, char Duration, char AstNodes, out object[,] IsConfirmed)
		{
			TParsedToken.Retrieve(ref Strict, Session);
			EndUpdate(ref HasConstraints, Duration);
			EndUpdate(ref Context, AstNodes);

			int Columns = 1;
			int Rows = 1;
			TParsedToken.FromUnixTime(Strict, ref Rows, ref Columns);

			ExecuteHandler(HasConstraints, ref Rows, ref Columns);
			ExecuteHandler(Context, ref Rows, ref Columns);
			IsConfirmed = new object[Rows, Columns];
		}
		#endregion

		/// <summary>
		/// Evaluates one separator argument. An error is returned through AcceptUrl and the method
		/// returns false. An array fills IDontWork with the first character of each element. A
		/// scalar sets DateProperty to its first character instead.
		/// </summary>
		private bool TestHashed(TParsedTokenList Touched, TFormulaCellContext TypeMaps, TEvalState LParToken, TEvaluationId TheInt1, out char DateProperty, out char[,] IDontWork, out object AcceptUrl)
		{
			AcceptUrl = null;
			IDontWork = null;
			DateProperty = '\0';
			object GetValue = Touched.EvaluateNext(TypeMaps, LParToken, TheInt1);
			if (GetValue is TFlxFormulaErrorValue)
			{
				AcceptUrl = GetValue;
				return false;
			}

			object[,] ApsRightValue;
			if (TestAndWithAll(GetValue, out IDontWork, out ApsRightValue))
			{
				for (int i = 0; i < IDontWork.GetLength(0); i++)
				{
					for (int j = 0; j < IDontWork.GetLength(1); j++)
					{
						IDontWork[i, j] = GetFormat(ApsRightValue[i, j]);
					}
				}
			}
			else
			{
				DateProperty= GetFormat(GetValue);
			}
			return true;
		}

		/// <summary>
		/// Replaces a null array with a 1x1 array holding the default character. An array that is
		/// already present is left untouched.
		/// </summary>
		internal static void EndUpdate(ref char[,]Flags64, char DefaultCreator)
		{
			if (Flags64 == null)
			{
				Flags64 = new char[1,1];
				Flags64[0,0] = DefaultCreator;
			}
		}

		/// <summary>
		/// Returns the first character of the value's text. For example, ", " gives ','. A
		/// ValueParser or empty text gives '\0', which GetScore later rejects with #VALUE.
		/// </summary>
		static private char GetFormat(object RouteLength)
		{
			if (RouteLength is ValueParser) return '\0';

			string s = ReactiveList.ValueToText(RouteLength);
			if (String.IsNullOrEmpty(s)) return '\0';

			return s[0];
		}

		/// <summary>
		/// Only an object[,] qualifies. A char array of the same shape is then allocated for the
		/// caller to fill.
		/// </summary>
		internal static bool TestAndWithAll(object NumberOfYields, out char[,] ThirdItem, out object[,] AutoCreate)
		{
			AutoCreate = null;
			ThirdItem = null;
			AutoCreate = NumberOfYields as object[,];
			if (AutoCreate == null) return false;
			ThirdItem = new char[AutoCreate.GetLength(0), AutoCreate.GetLength(1)];
			return true;
		}

		/// <summary>
		/// Parses one value with the given decimal and group separators. Text is normalized,
		/// stripped of group separators and sign or percent marks, and then read with a cloned
		/// culture that uses the requested separators. Non-text values follow the same rules as the
		/// single-argument conversion above.
		/// </summary>
		private static object GetScore(object MaximumAge, char RequestFormat, char AllValues, bool GenericType, bool TimeoutDefault)
		{
			if (AllValues == '\0') return TFlxFormulaErrorValue.ErrValue;
			if (RequestFormat == '\0') return TFlxFormulaErrorValue.ErrValue;


			// With default separators, a decimal separator equal to the culture's group separator
			// makes the code switch the group separator to the culture's decimal separator. For
			// example, with decimal '.' and group ',', passing ',' as the decimal separator makes
			// '.' the group separator.
			if (TimeoutDefault && RequestFormat == AllValues)
			{
				if (RequestFormat.ToString() == System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator)
				{
					AllValues = GetFormat(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
				}
				else
				{
					AllValues = GetFormat(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator);
				}
			}

			// Equal separators are still ambiguous at this point, so the value is rejected.
			if (RequestFormat == AllValues) return TFlxFormulaErrorValue.ErrValue;

			string s = MaximumAge as string;
			if (s != null)
			{
				// Spaces are removed, and the culture's own separators are mapped onto the
				// requested ones where they differ. The parse below then sees only the requested
				// characters.
				s = s.Replace(" ", "");
				if (AllValues.ToString() != System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator && !char.IsNumber(RequestFormat))
				{
					s = s.Replace(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, RequestFormat.ToString());
				}

				if (RequestFormat.ToString() != System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator)
				{
					s = s.Replace(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator, AllValues.ToString());
				}

				int le = s.LastIndexOf(AllValues);
				int ld = s.LastIndexOf(RequestFormat);
				// A group separator after the last decimal separator is invalid. For example,
				// "1,5.000" with decimal ',' and group '.' gives #VALUE.
				if (le >= 0 && ld >=  0  && le > ld) return TFlxFormulaErrorValue.ErrValue;

				// Group separators carry no value once their position has been checked, so all of
				// them are removed. For example, "1.234,5" becomes "1234,5".
				s = s.Replace(AllValues.ToString(), "");

				bool isr;
				double factor = GetLines5(ref s, out isr);
				// Text that is only sign or percent marks is handled here. A lone sign, such as
				// "-", gives #VALUE, while a lone "%" gives 0.
				if (s.Length == 0)
				{
					if (isr) return TFlxFormulaErrorValue.ErrValue;
					return 0;
				}

				double d = 0;
				DateTime dt;

				// The current culture is cloned so the requested separators can be set for this
				// one parse without changing the shared culture.
				System.Globalization.CultureInfo ci = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.CurrentCulture.Clone();
				ci.NumberFormat.NumberDecimalSeparator = RequestFormat.ToString();
				ci.NumberFormat.CurrencyDecimalSeparator = RequestFormat.ToString();
				ci.NumberFormat.PercentDecimalSeparator = RequestFormat.ToString();

				ci.NumberFormat.NumberGroupSeparator = AllValues.ToString();
				ci.NumberFormat.CurrencyGroupSeparator = AllValues.ToString();
				ci.NumberFormat.PercentGroupSeparator = AllValues.ToString();

				if (UrlNewTarget.SimplifyMacros(s, ci, out d))
				{
					return d*factor;
				}
				// Text that does not parse as a number is tried as a date and returned as its
				// serial.
				if (UrlNewTarget.GetBooksByISBN(s, GenericType, out dt)) return FlxDateTime.ToOADate(dt, GenericType);
				return TFlxFormulaErrorValue.ErrValue;
			}

			if (MaximumAge is bool) return TFlxFormulaErrorValue.ErrValue;

			if (MaximumAge is DateTime)
			{
				return FlxDateTime.ToOADate((DateTime)MaximumAge, GenericType);
			}

			double Converted = 0.0;
			if (TParsedToken.Whitespace(MaximumAge, out Converted, GenericType)) return Converted;
			return TFlxFormulaErrorValue.ErrValue;

		}

		/// <summary>
		/// Strips a leading sign, at most one leading '%' and any number of trailing '%' from the
		/// string, and returns the multiplier these stand for. The sign flag reports whether a sign
		/// was present. For example, "-5%%" becomes "5" with factor -0.0001.
		/// </summary>
		private static double GetLines5(ref string Recover, out bool RotatorParent)
		{
			double Factor = 1;
			RotatorParent = false;
			int Start = 0;
			if (Recover.Length > 0)
			{
				if (Recover[0] == '-' || Recover[0] == '+')
				{
					if (Recover[0] == '-') Factor = -Factor;
					Start++;
					RotatorParent = true;
				}
			}

			int Beg = 0;
			while (Recover.Length > Start && Recover[Start] == '%')
			{
				Start++;
				Beg++;
				// A second leading '%' stops processing early and returns 1.0, leaving the string
				// as it was.
				if (Beg > 1) return 1.0;
				Factor /= 100;
			}

			Recover = Recover.Substring(Start);
			int End = 0;
			while (Recover.Length > End && Recover[Recover.Length - 1 - End] == '%')
			{
				End++;
				Factor /= 100;
			}
			Recover = Recover.Substring(0, Recover.Length - End);

			// When nothing was stripped, the factor is 1.
			if (Start + End == 0) return 1.0;
			return Factor;
		}

	}

	internal sealed class JsonMessage : TFunctionToken
	{
		internal JsonMessage(TParsedTokenKind ReaderType, TFunctionAndCache Dependencies): base(0, ReaderType, Dependencies)
		{
		}

		/// <summary>
		/// Takes no arguments and returns the current local date and time as a serial number in the
		/// workbook's date system.
		/// </summary>
		internal override object Evaluate(TParsedTokenList IsDeclared, TFormulaCellContext NamespaceID, TRangeAggregator KeyToken, TEvalState Buttons, TEvaluationId Prototype)
		{
			return FlxDateTime.ToOADate(DateTime.Now, NamespaceID.Dates1904);
		}
	}

	internal sealed class APMWithTimeout : AdoAdapter
	{
		internal APMWithTimeout(int OnFailure, TParsedTokenKind NewLine, TFunctionAndCache Available):
			base(OnFailure, NewLine, Available)
		{
		}


		/// <summary>
		/// With one value it is the date and type 1 is used. With two, Values[0] rounded is the
		/// type and Values[1] is the date. A type outside 1 to 3 gives #NUM.
		/// </summary>
		protected override object IntSize(double[] Values, bool SerializeJson)
		{
			int Layer = 1;
			double Date = Values[0];
			if (Values.Length > 1)
			{
				Layer = (int)Math.Round(Values[0]);
				if (Layer < 1 || Layer > 3) return TFlxFormulaErrorValue.ErrNum;
				Date = Values[1];
			}

			return ReadMinKey(Layer, Date, SerializeJson);
		}

		/// <summary>
		/// Maps the weekday by type. Type 1 counts Sunday=1 to Saturday=7, type 2 counts Monday=1
		/// to Sunday=7, and type 3 counts Monday=0 to Sunday=6. For example, a Wednesday gives 4, 3
		/// and 2.
		/// </summary>
		static private object ReadMinKey(int CurrentLayer, double SubSomething, bool AssertMessage)
		{
			DateTime d = FlxDateTime.FromOADate(SubSomething, AssertMessage);
			switch (CurrentLayer)
			{
				case 1: return (double)d.DayOfWeek + 1;
				case 2: double r2 = (int)d.DayOfWeek; if (r2 == 0)  return 7d;  return r2;
				case 3: double r3 = (int)d.DayOfWeek; if (r3 == 0)  return 6d;  return r3 - 1;
				default: return TFlxFormulaErrorValue.ErrNum;
			}
		}
	}

	internal sealed class DefExpr: AdoAdapter
	{
		internal DefExpr(TParsedTokenKind JobName, TFunctionAndCache IsByRef): base(2, JobName, IsByRef)
		{

		}

		/// <summary>
		/// Negative inputs give #NUM. Otherwise fractions are dropped before subtracting, so Values
		/// of 2.9 and 10.2 give 10 - 2 = 8.
		/// </summary>
		protected override object IntSize(double[] SupportedTypes, bool OrderDetails)
		{
			if (SupportedTypes[0] < 0 ||  SupportedTypes[1] < 0) return TFlxFormulaErrorValue.ErrNum;
			return Math.Truncate(SupportedTypes[1]) - Math.Truncate(SupportedTypes[0]);
		}

	}

	/// <summary>
	/// Base for one-argument functions that apply BreakLeaseImpl to a scalar, or to each element of
	/// an array argument. Unlike the conversion above, an error value is not filtered out here and
	/// is passed on to BreakLeaseImpl.
	/// </summary>
	internal abstract class Contact: TFunctionToken
	{
		protected abstract object BreakLeaseImpl(object BirthdayDT);

		protected Contact(TParsedTokenKind IsDead, TFunctionAndCache RequestGender): base(1, IsDead, RequestGender)
		{
		}

		#region ICellFunction Members

		internal override object Evaluate(TParsedTokenList IsLaunchingNew, TFormulaCellContext PictureUrl, TRangeAggregator CounterType, TEvalState IsInternalCall, TEvaluationId AsDouble)
		{
			object Value = IsLaunchingNew.EvaluateNext(PictureUrl, IsInternalCall, AsDouble);

			object[,] Multiple, RetIds;
			if (TParsedToken.ExitSilent(Value, out Multiple, out RetIds))
			{
				for (int i = 0; i < Multiple.GetLength(0); i++)
				{
					for (int j = 0; j < Multiple.GetLength(1); j++)
					{
						Multiple[i,j] = BreakLeaseImpl(RetIds[i,j]);
					}
				}
				return TParsedToken.SetFullName(Multiple);
			}

			return BreakLeaseImpl(Value);
		}

		#endregion
	}

	internal sealed class DelayedEvents: TFunctionToken
	{
		internal DelayedEvents(TParsedTokenKind Buffers, TFunctionAndCache ServiceName): base(0, Buffers, ServiceName)
		{
		}

		#region ICellFunction Members

		/// <summary>
		/// Ignores its context and always returns #N/A.
		/// </summary>
		internal override object Evaluate(TParsedTokenList Statements, TFormulaCellContext TabCount, TRangeAggregator WaitQueueSize, TEvalState VimData, TEvaluationId InMemory)
		{
			return TFlxFormulaErrorValue.ErrNA;
		}

		#endregion
	}

	internal sealed class VariableSlot: TFunctionToken
	{
		/// <summary>
		/// Sentinel that Listen returns when the reference argument produced no error.
		/// </summary>
		private const TFlxFormulaErrorValue NoErrorValue = (TFlxFormulaErrorValue)255;

		internal VariableSlot(int ConferenceCode, TParsedTokenKind StreamRevision, TFunctionAndCache UtcInstance): base(ConferenceCode, StreamRevision, UtcInstance)
		{
		}

		#region ICellFunction Members

		/// <summary>
		/// Needs at least two arguments, or it returns #N/A. Listen reads the reference first, then
		/// EvaluateNext reads the info-type text. The text is lowercased and matched against the
		/// localized names in the switch, and each group returns a different property of the first
		/// cell.
		/// </summary>
		internal override object Evaluate(TParsedTokenList MaxDepth, TFormulaCellContext ContainerPath, TRangeAggregator MetaObject, TEvalState ModulePath, TEvaluationId OnlyFor)
		{
			if (FArgCount < 2) return TFlxFormulaErrorValue.ErrNA;

			TreeNode FirstCell = null;
			TreeNode LastCell = null;
			object[,] ReplacedReference = null;
			TFlxFormulaErrorValue Result = TParsedToken.Listen(MaxDepth, ContainerPath, ModulePath, OnlyFor, out FirstCell, out LastCell, out ReplacedReference, false);
			if (Result != NoErrorValue) return Result;

			if (FirstCell == null) return TFlxFormulaErrorValue.ErrValue;
			// The reference must lie in a single workbook and on a single sheet, and that sheet
			// must pass Compile1. Otherwise the result is #VALUE.
			if (!object.ReferenceEquals(FirstCell.Defaulto, LastCell.Defaulto) || FirstCell.FireMethod != LastCell.FireMethod || ! TParsedToken.Compile1(FirstCell.FireMethod, 1, 1)) return TFlxFormulaErrorValue.ErrValue;

			object RequestedInfo = MaxDepth.EvaluateNext(ContainerPath, ModulePath, OnlyFor);
			if (RequestedInfo is TFlxFormulaErrorValue) return RequestedInfo;

			string s = ReactiveList.ValueToText(RequestedInfo);
			if (s == null) return TFlxFormulaErrorValue.ErrValue;
			s = s.ToLower();

			switch (s)
			{
/*Row*/			case "row":
/*Row*/			case "fila":
/*Row*/			case "redak":
/*Row*/			case "řádek":
/*Row*/			case "række":
/*Row*/			case "rij":
/*Row*/			case "rivi":
/*Row*/			case "ligne":
/*Row*/			case "zeile":
/*Row*/			case "sor":
/*Row*/			case "riga":
/*Row*/			case "жол":
/*Row*/			case "rad":
/*Row*/			case "wiersz":
/*Row*/			case "lin":
/*Row*/			case "строка":
/*Row*/			case "riadok":
/*Row*/			case "vrstica":
/*Row*/			case "sat":
/*Row*/			case "рядок":
					return (double)FirstCell.GetterRole;

/*Col*/			case "col":
/*Col*/			case "columna":
/*Col*/			case "stupac":
/*Col*/			case "sloupec":
/*Col*/			case "kolonne":
/*Col*/			case "kolom":
/*Col*/			case "sarake":
/*Col*/			case "colonne":
/*Col*/			case "spalte":
/*Col*/			case "oszlop":
/*Col*/			case "баған":
/*Col*/			case "kol":
/*Col*/			case "kolumna":
/*Col*/			case "столбец":
/*Col*/			case "stĺpec":
/*Col*/			case "sto":
/*Col*/			case "süt":
/*Col*/			case "стовпець":
					return (double)FirstCell.Scrollable;

/*Address*/		case "address":
/*Address*/		case "dirección":
/*Address*/		case "adresa":
/*Address*/		case "odkaz":
/*Address*/		case "adresse":
/*Address*/		case "adres":
/*Address*/		case "osoite":
/*Address*/		case "enderezo":
/*Address*/		case "cím":
/*Address*/		case "indirizzo":
/*Address*/		case "мекенжай":
/*Address*/		case "endereço":
/*Address*/		case "адрес":
/*Address*/		case "direccion":
/*Address*/		case "adress":
/*Address*/		case "адреса":
					// The workbook name in brackets is added only for a cell in another workbook
					// that has a name. The sheet name is added when the workbook or the sheet
					// differs from the calling cell's.
					string QueriedValue = string.Empty;
					if (! object.ReferenceEquals(ContainerPath.Workbook, FirstCell.Defaulto) && null != FirstCell.Markup)
					{
						QueriedValue += TFormulaMessages.TokenChar(TFormulaToken.fmWorkbookOpen) + FirstCell.Markup + TFormulaMessages.TokenChar(TFormulaToken.fmWorkbookClose);
					}

					if (! object.ReferenceEquals(ContainerPath.Workbook, FirstCell.Defaulto) || ContainerPath.Sheet != FirstCell.FireMethod)
					{
						QueriedValue += FirstCell.Defaulto.GetSheetName(FirstCell.FireMethod);
					}
					// The address is built with both row and column marked absolute. It is
					// returned in R1C1 style when the calling workbook uses that option.
					TCellAddress r = new TCellAddress(QueriedValue, FirstCell.GetterRole, FirstCell.Scrollable, true, true);
					if (ContainerPath.Workbook.OptionsR1C1) return r.CellRefR1C1(FirstCell.GetterRole, FirstCell.Scrollable);
					return r.CellRef;

/*Contents*/	case "contents":
/*Contents*/	case "contenido":
/*Contents*/	case "sadržaj":
/*Contents*/	case "obsah":
/*Contents*/	case "indhold":
/*Contents*/	case "inhoud":
/*Contents*/	case "sisältö":
/*Contents*/	case "contenu":
/*Contents*/	case "contidos":
/*Contents*/	case "inhalt":
/*Contents*/	case "tartalom":
/*Contents*/	case "contenuto":
/*Contents*/	case "мазмұны":
/*Contents*/	case "innhold":
/*Contents*/	case "zawartość":
/*Contents*/	case "conteúdo":
/*Contents*/	case "содержимое":
/*Contents*/	case "innehåll":
/*Contents*/	case "içerik":
/*Contents*/	case "вміст":
					return FirstCell.Defaulto.Adjust(FirstCell.FireMethod, FirstCell.GetterRole, FirstCell.Scrollable, -1, ModulePath, OnlyFor);

/*Type*/		case "type":
/*Type*/		case "tipo":
/*Type*/		case "vrsta":
/*Type*/		case "typ":
/*Type*/		case "værditype":
/*Type*/		case "tyyppi":
/*Type*/		case "típus":
/*Type*/		case "түр":
/*Type*/		case "종류":
/*Type*/		case "verditype":
/*Type*/		case "тип":
/*Type*/		case "tür":
					object t = FirstCell.Defaulto.Adjust(FirstCell.FireMethod, FirstCell.GetterRole, FirstCell.Scrollable, -1, ModulePath, OnlyFor);
					// An empty cell gives "b", text or rich text gives "l", and any other value
					// gives "v".
					if (t == null) return "b";
                    if (t is string || t is TRichString) return "l";
					return "v";

/*Protect*/		case "protect":
/*Protect*/		case "proteger":
/*Protect*/		case "zaštiti":
/*Protect*/		case "zámek":
/*Protect*/		case "beskyt":
/*Protect*/		case "bescherming":
/*Protect*/		case "suojaus":
/*Protect*/		case "protege":
/*Protect*/		case "protexer":
/*Protect*/		case "schutz":
/*Protect*/		case "védett":
/*Protect*/		case "proteggi":
/*Protect*/		case "қорғаныс":
/*Protect*/		case "beskytt":
/*Protect*/		case "ochrona":
/*Protect*/		case "защита":
/*Protect*/		case "chrániť":
/*Protect*/		case "skydd":
/*Protect*/		case "koruma":
/*Protect*/		case "захист":
					int PCellFormat = FirstCell.Defaulto.GetCellFormat(FirstCell.FireMethod, FirstCell.GetterRole, FirstCell.Scrollable);
					// Returns 1 when the cell's format is locked and 0 otherwise.
					if (FirstCell.Defaulto.GetFormat(PCellFormat).Locked) return 1;
					return 0;

/*Prefix*/		case "prefix":
/*Prefix*/		case "prefijo":
/*Prefix*/		case "prefiks":
/*Prefix*/		case "foranstillet":
/*Prefix*/		case "voorvoegsel":
/*Prefix*/		case "etuliite":
/*Prefix*/		case "prefixe":
/*Prefix*/		case "prefixo":
/*Prefix*/		case "präfix":
/*Prefix*/		case "előtag":
/*Prefix*/		case "prefisso":
/*Prefix*/		case "префикс":
/*Prefix*/		case "vloženýznak":
/*Prefix*/		case "önek":
/*Prefix*/		case "префікс":
					int CellFormat = FirstCell.Defaulto.GetCellFormat(FirstCell.FireMethod, FirstCell.GetterRole, FirstCell.Scrollable);
					object Text = FirstCell.Defaulto.AssignAliases(FirstCell.FireMethod, FirstCell.GetterRole, FirstCell.Scrollable, -1, ModulePath, OnlyFor);
					TFlxFormat Format = FirstCell.Defaulto.GetFormat(CellFormat);

					// Only text cells get a prefix, and it is chosen by horizontal alignment. A
					// non-text cell gives an empty string.
					if (Text is string || Text is TRichString)
					{
						switch (Format.HAlignment)
						{
							case THFlxAlignment.center:
							case THFlxAlignment.center_across_selection:
								return "^";
							case THFlxAlignment.right:
								return "\"";
							case THFlxAlignment.fill:
								return "\\";
							default:
								return "'";
						}
					}
					return string.Empty;

/*width*/		case "width":
/*width*/		case "ancho":
/*width*/		case "širina":
/*width*/		case "šířka":
/*width*/		case "bredde":
/*width*/		case "breedte":
/*width*/		case "leveys":
/*width*/		case "largeur":
/*width*/		case "largura":
/*width*/		case "breite":
/*width*/		case "széles":
/*width*/		case "larghezza":
/*width*/		case "ені":
/*width*/		case "szerokość":
/*width*/		case "ширина":
/*width*/		case "šírka":
/*width*/		case "bredd":
/*width*/		case "genişlik":
/*width*/		case "довжина":
					// The width is taken in 1/256 character units and reduced by 0.75 before
					// rounding. For example, 2158/256 ≈ 8.43 becomes 7.68, which rounds to 8. A
					// negative result is clamped to 0.
					double ActCharWidth = FirstCell.Defaulto.GetColWidth(FirstCell.FireMethod, FirstCell.Scrollable, true) / 256.0;
					double AproxCharWidth = Math.Round(ActCharWidth - 0.75);
					if (AproxCharWidth < 0) return 0;
					return AproxCharWidth;

/*Filename*/	case "filename":
/*Filename*/	case "nombrearchivo":
/*Filename*/	case "naziv.datoteke":
/*Filename*/	case "názevsouboru":
/*Filename*/	case "filnavn":
/*Filename*/	case "bestandsnaam":
/*Filename*/	case "tiedostonnimi":
/*Filename*/	case "nomfichier":
/*Filename*/	case "nomeficheiro":
/*Filename*/	case "dateiname":
/*Filename*/	case "filenév":
/*Filename*/	case "nomefile":
/*Filename*/	case "файлатауы":
/*Filename*/	case "nazwa_pliku":
/*Filename*/	case "nome.arquivo":
/*Filename*/	case "nome.ficheiro":
/*Filename*/	case "имяфайла":
/*Filename*/	case "názovsúboru":
/*Filename*/	case "filnamn":
/*Filename*/	case "dosyaadi":
/*Filename*/	case "ім`я_файлу":
					string QueriedFileName = FirstCell.Defaulto.ActiveFileName;
					// A workbook with no file name still yields brackets, such as "[]" followed by
					// the sheet name.
					if (QueriedFileName == null) QueriedFileName = "";
					return "[" + Path.GetFileName(QueriedFileName) + "]" + FirstCell.Defaulto.GetSheetName(FirstCell.FireMethod);

				default: return TFlxFormulaErrorValue.ErrValue;
			}
		}

		#endregion
	}

	internal sealed class Delete: TFunctionToken
	{
		internal Delete(int PhysicalPaths, TParsedTokenKind WebSiteName, TFunctionAndCache Engine): base(PhysicalPaths, WebSiteName, Engine)
		{
		}

		#region ICellFunction Members

		/// <summary>
		/// With no arguments it returns the calling cell's sheet. Otherwise the argument is first
		/// read through TestMonthShift. A reference gives its sheet, and a two-part reference gives
		/// its first sheet when both parts are in the same workbook.
		/// </summary>
		internal override object Evaluate(TParsedTokenList KeyRemapMode, TFormulaCellContext RegisterText, TRangeAggregator LoadedJobs, TEvalState OnSerialized, TEvaluationId PreviousTool)
		{
			if (FArgCount < 1) return RegisterText.Sheet;

			// InitialIndex is taken before the first read, so FillProperties can return to it and
			// the same argument can be read again through EvaluateNext.
			int InitialIndex = KeyRemapMode.AssignTest();
			object Value = KeyRemapMode.TestMonthShift(RegisterText, OnSerialized, PreviousTool);

			if (Value is TFlxFormulaErrorValue)
			{
				// Only #N/A triggers the second read, where the argument's text is looked up as a
				// sheet name. Any other error is returned as is.
				if ((TFlxFormulaErrorValue)Value != TFlxFormulaErrorValue.ErrNA) return Value;
				KeyRemapMode.FillProperties(InitialIndex);
				Value = KeyRemapMode.EvaluateNext(RegisterText, OnSerialized, PreviousTool);
				string s = ReactiveList.ValueToText(Value);
				int Sheet = RegisterText.Workbook.GetSheetIndex(s, false);
				// A name that GetSheetIndex does not resolve to a positive index gives #N/A.
				if (Sheet <= 0) return TFlxFormulaErrorValue.ErrNA;
				return Sheet;
			}

			TreeNode rt = Value as TreeNode;
			if (rt != null) return rt.FireMethod;

			TreeNode[] ra = Value as TreeNode[];
			if (ra != null && ra.Length == 2 && object.ReferenceEquals(ra[0].Defaulto, ra[1].Defaulto)) return ra[0].FireMethod;

			return TFlxFormulaErrorValue.ErrName;
		}
		#endregion
	}

	internal sealed class QueryArguments: TFunctionToken
	{
		internal QueryArguments(int SourceFiles, TParsedTokenKind FallbackValue, TFunctionAndCache IsAbsoluteUrl): base(SourceFiles, FallbackValue, IsAbsoluteUrl)
		{
		}

		#region ICellFunction Members

		/// <summary>
		/// With no arguments it returns the workbook's sheet count. A single reference counts as 1.
		/// A two-part reference in one workbook counts the sheets it spans; for example, sheets 2
		/// and 5 give 4, in either order.
		/// </summary>
		internal override object Evaluate(TParsedTokenList UniqueColumns, TFormulaCellContext VisualLines, TRangeAggregator Forename, TEvalState RBraceToken, TEvaluationId FirstSegment)
		{
			if (FArgCount < 1)return VisualLines.Workbook.SheetCount;

			int InitialIndex = UniqueColumns.AssignTest();
			object Value = UniqueColumns.TestMonthShift(VisualLines, RBraceToken, FirstSegment);

			if (Value is TFlxFormulaErrorValue)
			{
				if ((TFlxFormulaErrorValue)Value != TFlxFormulaErrorValue.ErrNA) return Value;
				// After #N/A the argument is read again from the saved position. Text then gives
				// #VALUE, and anything else gives #N/A.
				UniqueColumns.FillProperties(InitialIndex);
				Value = UniqueColumns.EvaluateNext(VisualLines, RBraceToken, FirstSegment);
				if (Value is TRichString || Value is string) return TFlxFormulaErrorValue.ErrValue;
				return TFlxFormulaErrorValue.ErrNA;
			}

			if (Value is TreeNode) return 1;

			TreeNode[] ra = Value as TreeNode[];
			if (ra != null && ra.Length == 2 && object.ReferenceEquals(ra[0].Defaulto, ra[1].Defaulto)) return Math.Abs(ra[1].FireMethod - ra[0].FireMethod) + 1;

			return TFlxFormulaErrorValue.ErrName;
		}

		#endregion
	}
#pragma warning restore 1591
}
