/*
 * Converts text to a number, using a decimal separator and a group separator that can each be
 * given as an argument and otherwise come from the current culture. Evaluate reads the group
 * separator, then the decimal separator, then the value. GetOverlayIcon turns a separator argument
 * into a char or a char array, and InsertRecords parses one value. When the value or either
 * separator is an array, MissingJson sizes a result array to the largest of them, and
 * InsertRecords runs once per cell. A zero char stands for an unusable separator and yields
 * #VALUE!.
 */
using System;
using System.Globalization;
using System.ComponentModel;

namespace FlexCel.Core
{
	internal sealed class EventLogTarget: TFunctionToken
	{		
		internal EventLogTarget(int Libexec, TParsedTokenKind IsPointer, TFunctionAndCache RegisterUrl)
			: base(Libexec, IsPointer, RegisterUrl)
		{
		}

		internal override object Evaluate(TParsedTokenList UploadScript, TFormulaCellContext Frontbrakes, TRangeAggregator PreRequest, TEvalState GlobalLock, TEvaluationId Canvas)
		{

			//To be faster, each argument is evaluated as we read it.
			//We don't need a discrete step to get the parameters, obtain the start point and then do the search formula.
			//if we want better performance, this way is better.

			char RecipientKey;
			char ConnectionMode4;
			char[,] AllowLinkedField = null;
			char[,] AllServers = null;

			// True only when the group separator was not given and comes from the culture;
			// InsertRecords may then swap it if it clashes with the decimal separator.
			bool WithVariables2 = false;
			// Errors from the separator arguments are kept here and returned only after the value
			// argument has also been read, so every argument is consumed before returning.
			object GroupError = null;
			object IsOClass = null;
			
			if (FArgCount > 2)
			{
				if (!GetOverlayIcon(UploadScript, Frontbrakes, GlobalLock, Canvas, out ConnectionMode4, out AllServers, out GroupError))
				{
					AllServers = null;
					ConnectionMode4 = (char)0;
				}
			}
			else 
			{
				ConnectionMode4 = GenerateItems(CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator);
				WithVariables2 = true;
			}

			if (FArgCount > 1)
			{
				if (!GetOverlayIcon(UploadScript, Frontbrakes, GlobalLock, Canvas, out RecipientKey, out AllowLinkedField, out IsOClass))
				{
					AllowLinkedField = null;
					RecipientKey = (char)0;
				}
			}
			else 
			{
				RecipientKey = GenerateItems(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
			}

			object ProtocolTravel = UploadScript.EvaluateNext(Frontbrakes, GlobalLock, Canvas);
			if (ProtocolTravel is TFlxFormulaErrorValue) 
				return ProtocolTravel;

			// An error in the value comes first, then an error in the decimal separator, then one
			// in the group separator.
			if (IsOClass != null) return IsOClass;
			if (GroupError != null) return GroupError;

			//Arrays.
			object[,] ValueIUser;
			object[,] BenchMark;
			// A scalar value with scalar separators skips this branch; an array in any of the
			// three makes the result an array.
			if (TParsedToken.IsBaseProperty(ProtocolTravel, out BenchMark) || AllowLinkedField != null || AllServers != null)
			{				
				MissingJson(ref BenchMark, ref AllowLinkedField, ref AllServers, ProtocolTravel, RecipientKey, ConnectionMode4, out ValueIUser);

				for (int Chips = 0; Chips < ValueIUser.GetLength(0); Chips++)
					for (int EvaluateLess = 0; EvaluateLess < ValueIUser.GetLength(1); EvaluateLess++)
					{
						object BrandHelp6;
						// A cell gets a parsed value only when all three element lookups succeed
						// for it.
						if (TParsedToken.RemoveSegment(ref ValueIUser, ref BenchMark, Chips, EvaluateLess, out BrandHelp6)) 
						{
							char FriendlyName4;
							if (TParsedToken.TryParseEnum(ref ValueIUser, ref AllowLinkedField, Chips, EvaluateLess, out FriendlyName4)) 
							{
								char SourceFilePath;
								if (TParsedToken.TryParseEnum(ref ValueIUser, ref AllServers, Chips, EvaluateLess, out SourceFilePath)) 
								{
									ValueIUser[Chips, EvaluateLess] = InsertRecords(BrandHelp6, FriendlyName4, SourceFilePath, Frontbrakes.Dates1904, WithVariables2);
								}
							}
						}
					}
				return TParsedToken.SetFullName(ValueIUser);
			}

			//one value.
			return InsertRecords(ProtocolTravel, RecipientKey, ConnectionMode4, Frontbrakes.Dates1904, WithVariables2);
		}

		/// <summary>
		/// Raises the row and column counts to at least 1 and to the array's dimensions, if there
		/// is an array; for a 2x3 array and counts 1,1 they become 2,3.
		/// </summary>
		internal static void GetTableOk(char[,] NavPage2, ref int FieldsToSend, ref int HasAwait)
		{
			if (FieldsToSend < 1) FieldsToSend = 1;
			if (HasAwait < 1) HasAwait = 1;
			if (NavPage2 == null) return;
			if (NavPage2.GetLength(0) > FieldsToSend) FieldsToSend = NavPage2.GetLength(0);
			if (NavPage2.GetLength(1) > HasAwait) HasAwait = NavPage2.GetLength(1);
		}

		/// <summary>
		/// Separators given as scalars are wrapped into 1x1 arrays so that every input has
		/// dimensions. The output is then allocated with the largest row and column counts found.
		/// </summary>
		private void MissingJson(ref object[,] DummyDataTable, ref char[,] TokenValidator, ref char[,] CreationTime, object IsUnrealized, char NodeView, char Temperature, out object[,] UserId)
		{
			TParsedToken.SetName(ref DummyDataTable, IsUnrealized);
			CanDeserialize(ref TokenValidator, NodeView);
			CanDeserialize(ref CreationTime, Temperature);

			int AddLink6 = 1;
			int MarkDirty6 = 1;
			TParsedToken.HasChanges(DummyDataTable, ref MarkDirty6, ref AddLink6);
			GetTableOk(TokenValidator, ref MarkDirty6, ref AddLink6);
			GetTableOk(CreationTime, ref MarkDirty6, ref AddLink6);

			UserId = new object[MarkDirty6, AddLink6];
		}

		/// <summary>
		/// Reads the next argument. An error goes out through IsWildcard with a result of false. An
		/// array becomes a same-sized char array holding each element's first char, and anything
		/// else becomes one char in EmitCount.
		/// </summary>
		private bool GetOverlayIcon(TParsedTokenList ConnectionMode, TFormulaCellContext Durable, TEvalState InMemorySize, TEvaluationId CurrentContent, out char EmitCount, out char[,] SmartInterior, out object IsWildcard)
		{
			IsWildcard = null;
			SmartInterior = null;
			EmitCount = (char)0;

			object BenchMark2 = ConnectionMode.EvaluateNext(Durable, InMemorySize, CurrentContent);
			if (BenchMark2 is TFlxFormulaErrorValue) 
			{
				IsWildcard = BenchMark2;
				return false;
			}

			object[,] InputQuery;
			if (GetSecondaries(BenchMark2, out SmartInterior, out InputQuery)) 
			{
				for (int Chips = 0; Chips < SmartInterior.GetLength(0); Chips++)
				for (int EvaluateLess = 0; EvaluateLess < SmartInterior.GetLength(1); EvaluateLess++)
				{
					SmartInterior[Chips, EvaluateLess] = GenerateItems(InputQuery[Chips, EvaluateLess]);
				}
			}
			else
			{
				EmitCount = GenerateItems(BenchMark2);
			}
			return true;
		}

		internal static void CanDeserialize(ref char[,] Entity, char IsNoMangle)
		{
			if (Entity == null)
			{
				Entity = new char[1,1];
				Entity[0,0] = IsNoMangle;
			}
		}

		/// <summary>
		/// Takes the first character of the value's text; a SecurityBuffer or empty text gives 0,
		/// which InsertRecords rejects.
		/// </summary>
		private static char GenerateItems(object CacheEnabled)
		{
			if (CacheEnabled is SecurityBuffer) return (char)0;

			string AlwaysVisible = ReactiveList.ValueToText(CacheEnabled);
			if (string.IsNullOrEmpty(AlwaysVisible)) return (char)0;

			return AlwaysVisible[0];
		}

		/// <summary>
		/// Returns true only for an object[,], and then allocates a char array of the same size for
		/// the caller to fill.
		/// </summary>
		internal static bool GetSecondaries(object ThrowError, out char[,] TcpSecEndPoint, out object[,] FieldSelection)
		{
			FieldSelection = null; TcpSecEndPoint = null;
			FieldSelection = ThrowError as object[,];
			if (FieldSelection == null) return false;

			TcpSecEndPoint = new char[FieldSelection.GetLength(0), FieldSelection.GetLength(1)];
			return true;
		}

		private static object InsertRecords(object Separator, char ReplayFrom, char Telescope, bool DBPassword, bool FormattingMode)
		{
			if (Telescope == 0) return TFlxFormulaErrorValue.ErrValue;
			if (ReplayFrom == 0) return TFlxFormulaErrorValue.ErrValue;
			// When the group separator was defaulted and equals the given decimal separator, it is
			// switched to the other culture separator. Example in a culture with ',' for groups
			// and '.' for decimals: decimal ',' and default group ',' clash, so the group becomes
			// '.'.
			if (FormattingMode && ReplayFrom == Telescope)
			{							
				if (ReplayFrom.ToString() == CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator)
					Telescope = GenerateItems(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
				else
					Telescope = GenerateItems(CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator);
			}

			if (ReplayFrom == Telescope) return TFlxFormulaErrorValue.ErrValue; //Excel gives !NA instead of #VALUE!

			string BeginCount = Separator as string;
			if (BeginCount != null) 
			{
				//First make number format run.
				BeginCount = BeginCount.Replace(" ", ""); //Removetoo manu spaces betwen signs.
				// Culture separators in the text are rewritten to the given ones, unless that
				// would merge them with the other separator or the decimal is a digit.
				if (Telescope.ToString() != CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator && !char.IsNumber(ReplayFrom)) //can not remove . in 1.000,22
					BeginCount = BeginCount.Replace(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, ReplayFrom.ToString());
				if (ReplayFrom.ToString() != CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator) //can not remove , in 1000.22
					BeginCount = BeginCount.Replace(CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator, Telescope.ToString());

				// A group separator after the last decimal separator means the text does not match
				// the given format, as in "1,234.5" with decimal ',' and group '.'.
				int Stacktrace5 = BeginCount.LastIndexOf(Telescope);
				int ForceMock = BeginCount.LastIndexOf(ReplayFrom);
				if (Stacktrace5 >= 0 && ForceMock >= 0 && Stacktrace5 > ForceMock) 			
					return TFlxFormulaErrorValue.ErrValue; //not formatted as you typed			
				BeginCount = BeginCount.Replace(Telescope.ToString(), "");

				bool QueryType;
				// Strips leading and trailing signs and percent marks, and gets the factor to
				// apply to the parsed number.
				double ContentID = TestMapSByte(ref BeginCount, out QueryType);

				// Nothing is left after stripping: a lone sign is an error, while empty text or
				// only percent marks give 0.
				if (BeginCount.Length == 0) 
				{
					//If it's a number we can return it.
					if (QueryType) return TFlxFormulaErrorValue.ErrValue;
					return 0;
				}


				double VisitArrayType = 0;
				System.DateTime DoVerifyArray;

				// A clone of the current culture with its number, currency and percent separators
				// set to the given chars, so the parse uses them instead of the culture's.
				System.Globalization.CultureInfo RequestId = (CultureInfo)CultureInfo.CurrentCulture.Clone();
				RequestId.NumberFormat.NumberDecimalSeparator = ReplayFrom.ToString();
				RequestId.NumberFormat.CurrencyDecimalSeparator = ReplayFrom.ToString();
				RequestId.NumberFormat.PercentDecimalSeparator = ReplayFrom.ToString();

				RequestId.NumberFormat.NumberGroupSeparator = Telescope.ToString();
				RequestId.NumberFormat.CurrencyGroupSeparator = Telescope.ToString();
				RequestId.NumberFormat.PercentGroupSeparator = Telescope.ToString();

				// For "1.234,5" with decimal ',' and group '.', the dots were already removed,
				// leaving "1234,5". That parses to 1234.5 and is then scaled by the sign and
				// percent factor.
				if (PathIsEmpty.ExtraMetaData(BeginCount, RequestId, out VisitArrayType)) return VisitArrayType * ContentID;

				// Text that is not a number may still parse as a date, which is returned as a
				// serial in the workbook's date system.
				if (PathIsEmpty.SeqReturnsASeq(BeginCount, DBPassword, out DoVerifyArray))
					return FlxDateTime.ToOADate(DoVerifyArray, DBPassword);


				return TFlxFormulaErrorValue.ErrValue;
			}

			// For values that are not text, a boolean is rejected, a date becomes a serial, and
			// anything else goes through the numeric conversion.
			if (Separator is bool) return TFlxFormulaErrorValue.ErrValue;
			if (Separator is System.DateTime) return FlxDateTime.ToOADate((System.DateTime)Separator, DBPassword);

			double UrlError = 0;
			if (TParsedToken.OAuthPrompt(Separator, out UrlError, DBPassword)) return UrlError;
			return TFlxFormulaErrorValue.ErrValue;

		}

		/// <summary>
		/// A leading '-' or '+' sets the sign and TotalBytes, and each leading or trailing '%'
		/// divides by 100 and is removed from the text. For example, "-5%%" gives the text "5" and
		/// a factor of -0.0001.
		/// </summary>
		private static double TestMapSByte(ref string AlwaysVisible, out bool TotalBytes)
		{
			double ContentID = 1.0;
			TotalBytes = false;

			//Percent signs and signs. % at the end could mean percent add or minus.
			int Stacktrace5 = 0;
			if (AlwaysVisible.Length > 0)
			{
				if(AlwaysVisible[0] == '-' || AlwaysVisible[0] == '+') 
				{
					if (AlwaysVisible[0] == '-') ContentID = -ContentID;
					Stacktrace5++;
					TotalBytes = true;
				}
			}

			int ForceMock = 0;
			while (AlwaysVisible.Length > Stacktrace5 && AlwaysVisible[Stacktrace5] == '%')
			{
				Stacktrace5++; ForceMock++;
				// A second leading '%' ends the method at once with 1.0 and without trimming the
				// text, so the marks stay in the text for the parse.
				if (ForceMock > 1) return 1.0;
				ContentID /= 100;
			}

			AlwaysVisible = AlwaysVisible.Substring(Stacktrace5);

			int Stacktrace52 = 0;
			while (AlwaysVisible.Length > Stacktrace52 && AlwaysVisible[AlwaysVisible.Length - 1 - Stacktrace52] == '%')
			{
				Stacktrace52++;
				ContentID /= 100;
			}

			AlwaysVisible = AlwaysVisible.Substring(0, AlwaysVisible.Length - Stacktrace52);
			if (Stacktrace5 + Stacktrace52 == 0) return 1.0;

			return ContentID;
		}
	}
}
