/*
 * Turns text and bytes into PDF content-stream syntax. TranslateSkip and its two shorter overloads
 * escape raw bytes for a string literal, and IsSimpleEvent escapes a string for use as a name.
 * ExtractDate walks a span of characters and splits it into runs that share one DockingManager.
 * For each finished run it calls EmptyIndexer, which writes the glyphs as show-text commands with
 * position moves and array adjustments. The position accumulators passed by ref are shared across
 * those calls, so each run continues from where the previous one ended.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal static class ProjectedList
	{

		/// <summary>
		/// Escapes the whole array without adding the string delimiters.
		/// </summary>
		public static byte[] TrySetMember(byte[] DefaultSchema)
		{
			return ProjectedList.AppendMessage(DefaultSchema, false);
		}

		public static byte[] AppendMessage(byte[] Myself, bool HasPInvokeInfo)
		{
			return ProjectedList.TranslateSkip(Myself, HasPInvokeInfo, 0, Myself.Length);
		}

		public static byte[] TranslateSkip(byte[] PropertyMapped, bool BehaviorId, int Protection, int IsReadyForSend)
		{
			// The 1.2 times capacity is only a starting size; the stream grows if more escapes are
			// needed.
			using (var /* IO MemoryStream */ ResXWriter = new System.IO.MemoryStream((int)(PropertyMapped.Length * 1.2)))
			{
				byte RESX_header = (byte)TPdfTokens.GetString(TPdfToken.OpenString)[0];
				byte RESX_writer = (byte)TPdfTokens.GetString(TPdfToken.CloseString)[0];
				byte GetUsage_va = (byte)TPdfTokens.GetString(TPdfToken.EscapeString)[0];

				if (BehaviorId)
				{
					ResXWriter.WriteByte(RESX_header);
				}

				// Covers IsReadyForSend bytes starting at Protection, so that range must lie
				// inside the array.
				for (int thisItem = Protection; thisItem < IsReadyForSend + Protection; thisItem++)
				{
					byte GetUsage_val = PropertyMapped[thisItem];
					switch (GetUsage_val)
					{
						// Control bytes become two-byte escapes: LF (10) to the escape byte plus
						// 'n', FF (12) to 'f', CR (13) to 'r' and tab (9) to 't'. For example, 'a'
						// followed by 10 is written as 'a', the escape byte, then 'n'.
						case 10:
							ResXWriter.WriteByte(GetUsage_va);
							ResXWriter.WriteByte((byte)'n');
							break;
						case 12:
							ResXWriter.WriteByte(GetUsage_va);
							ResXWriter.WriteByte((byte)'f');
							break;
						case 13:
							ResXWriter.WriteByte(GetUsage_va);
							ResXWriter.WriteByte((byte)'r');
							break;
						case 9:
							ResXWriter.WriteByte(GetUsage_va);
							ResXWriter.WriteByte((byte)'t');
							break;
						default:
							// The delimiter and escape bytes get an escape byte in front, so a
							// stray delimiter inside the data cannot end the string early. Every
							// other byte passes through unchanged.
							if (GetUsage_val == RESX_header || GetUsage_val == RESX_writer || GetUsage_val == GetUsage_va)
							{
								ResXWriter.WriteByte(GetUsage_va);
							}
							ResXWriter.WriteByte(GetUsage_val);
							break;
					}
				}

				if (BehaviorId)
				{
					ResXWriter.WriteByte(RESX_writer);
				}

				return ResXWriter.ToArray();
			}
		}

		/// <summary>
		/// Writes one run of FalseExpr characters starting at LocationEvent in
		/// IsInProgress.ShowTasks, laid out into entries by ListenPort.ReadEventsTill. ContentMD5
		/// and FillText are the running position. SelectedNodes and BirthYear add up the NodeType
		/// and RequestedSeats of the entries written since the last move. IsDestructor, BagType and
		/// SecondaryColor hold the offsets recorded at the last move or adjustment.
		/// </summary>
		private static void EmptyIndexer(RefundStatus NameStyle, JobBuilder IsInProgress, int LocationEvent, int FalseExpr, DockingManager ListenPort, double NotBetween, bool IsComplete, ref double ContentMD5, ref double FillText, ref double SelectedNodes, ref double BirthYear, ref double IsDestructor, ref double BagType, ref double SecondaryColor)
		{
			// An empty run writes nothing. This also covers the first flush from ExtractDate,
			// which arrives with a null DockingManager and a count of zero.
			if (IsInProgress.ShowTasks == null || FalseExpr <= 0)
			{
				return;
			}

			Widget EntryRegex = ListenPort.ReadEventsTill(IsInProgress, LocationEvent, FalseExpr, IsComplete);

			if (EntryRegex.AclMetaWrite.Count == 0)
			{
				return;
			}

			bool EnableSpaceMode = false;
			for (int sanitizeParameterName = 0; sanitizeParameterName < EntryRegex.AclMetaWrite.Count; sanitizeParameterName++)
			{
				ReportPrinter AllowScriptAccess = EntryRegex.AclMetaWrite[sanitizeParameterName];
				// A move is needed when GetDictionary is true, or when the entry's StandardScheme
				// plus the accumulated RequestedSeats differs from the SecondaryColor recorded at
				// the last move; for example, 0 + 0 - 0 means no move.
				if (ListenPort.GetDictionary() || ProjectedList.GetIdGenerator(AllowScriptAccess.StandardScheme, BirthYear, SecondaryColor))
				{
					// Closes the segment left open by the previous entry before moving; the first
					// entry has nothing open.
					if (sanitizeParameterName > 0)
					{
						ProjectedList.PopMode(NameStyle, EnableSpaceMode);
					}
					EnableSpaceMode = false;
					// Moves by the accumulated offsets scaled by .001 times NotBetween, then
					// resets the accumulators so that later entries measure from this point.
					ProjectedList.IntRangeTest(NameStyle, AllowScriptAccess.Input, AllowScriptAccess.StandardScheme, BagType, SecondaryColor, SelectedNodes, BirthYear, ref ContentMD5, ref FillText, .001 * NotBetween, ListenPort);
					SelectedNodes = 0;
					BirthYear = 0;
					IsDestructor = AllowScriptAccess.Input;
					BagType = AllowScriptAccess.Input;
					SecondaryColor = AllowScriptAccess.StandardScheme;
				}
				else if (ProjectedList.EnumTypeRefs(EntryRegex, sanitizeParameterName, IsDestructor))
				{
					// This branch is reached when the entry's Input plus the previous entry's
					// Unsafe differs from IsDestructor. It enters array mode once, closing any
					// pending plain segment, so the gap can be written as a number inside the
					// array.
					if (!EnableSpaceMode)
					{
						if (sanitizeParameterName > 0)
						{
							ProjectedList.PopMode(NameStyle, EnableSpaceMode);
						}
						EnableSpaceMode = true;
						MisfireJob.EscapesQuotes(NameStyle, TPdfTokens.GetString(TPdfToken.OpenArray));
					}
				}
				else if (!EnableSpaceMode && sanitizeParameterName > 0)
				{
					// With no gap and no open array, each entry is closed as its own plain show
					// command before the next string starts.
					ProjectedList.PopMode(NameStyle, EnableSpaceMode);
				}

				if (EnableSpaceMode)
				{
					// Inside an array a number comes before each string, equal to the negative of
					// the gap. For example, Input 30, previous Unsafe -20 and IsDestructor 0 give
					// -(10) = -10, and a zero gap still writes a number.
					double AllowDoctype = AllowScriptAccess.Input;
					if (sanitizeParameterName > 0)
					{
						AllowDoctype += EntryRegex.AclMetaWrite[sanitizeParameterName - 1].Unsafe;
					}
					MisfireJob.EscapesQuotes(NameStyle, SourceMethod.ScheduleTimer(-(AllowDoctype - IsDestructor)));
					IsDestructor = AllowScriptAccess.Input;
				}

				// The entry's TCount bytes are written between the string delimiters by
				// WordBoundary5.
				MisfireJob.EscapesQuotes(NameStyle, TPdfTokens.GetString(TPdfToken.OpenString));
				NameStyle.WordBoundary5(AllowScriptAccess.TCount);
				MisfireJob.EscapesQuotes(NameStyle, TPdfTokens.GetString(TPdfToken.CloseString));
				SelectedNodes += AllowScriptAccess.NodeType;
				BirthYear += AllowScriptAccess.RequestedSeats;
			}

			// Closes whatever segment the last entry left open, in the matching form.
			ProjectedList.PopMode(NameStyle, EnableSpaceMode);

			ReportPrinter LastEntry = EntryRegex.AclMetaWrite[EntryRegex.AclMetaWrite.Count - 1];
			// A trailing move is made only when the last entry has a positive TheLogger or Unsafe,
			// so that the position accumulators reach the end of the run.
			if (LastEntry.TheLogger > 0 || LastEntry.Unsafe > 0)
			{
				ProjectedList.IntRangeTest(NameStyle, LastEntry.Input, LastEntry.StandardScheme, BagType, SecondaryColor, SelectedNodes, BirthYear, ref ContentMD5, ref FillText, .001 * NotBetween, ListenPort);
			}
		}

		/// <summary>
		/// Ends a segment: in array mode it closes the array and writes the array show operator,
		/// otherwise it writes the plain show operator.
		/// </summary>
		private static void PopMode(RefundStatus TheString1, bool LocalSettings)
		{
			if (LocalSettings)
			{
				MisfireJob.AddJobListener(TheString1, TPdfTokens.GetString(TPdfToken.CloseArray) + TPdfTokens.GetString(TPdfToken.CommandTextKerningWrite));
			}
			else
			{
				MisfireJob.AddJobListener(TheString1, TPdfTokens.GetString(TPdfToken.CommandTextWrite));
			}
		}

		/// <summary>
		/// The comparison is exact, with no tolerance, so any nonzero difference forces a move.
		/// </summary>
		private static bool GetIdGenerator(double Reason, double Selectors, double FontWeight)
		{
			return Reason + Selectors - FontWeight != 0;
		}

		/// <summary>
		/// Adds the entry's Input to the previous entry's Unsafe (nothing is added for the first
		/// entry) and reports whether the sum differs from UserMapper. EmptyIndexer uses the same
		/// sum for the array number.
		/// </summary>
		private static bool EnumTypeRefs(Widget CellEditor, int AddComments, double UserMapper)
		{
			double endPos = CellEditor.AclMetaWrite[AddComments].Input;
			if (AddComments > 0)
			{
				endPos += CellEditor.AclMetaWrite[AddComments - 1].Unsafe;
			}

			return endPos - UserMapper != 0;
		}


		/// <summary>
		/// Scales each delta; for example, LastDocument 10, Property1 500, TypeConverters 10 and
		/// Fronttrack 0.012 give (10 + 500 - 10) * 0.012 = 6. RawImage.GetMetadata receives the new
		/// and old positions before the ref values advance.
		/// </summary>
		private static void IntRangeTest(RefundStatus LockOnInsert, double LastDocument, double LastError, double TypeConverters, double CurrentQueue, double Property1, double SpaRoom1, ref double CallbackUri, ref double GoToFileReturn, double Fronttrack, DockingManager RawImage)
		{
			double variableWidth = ((LastDocument + Property1) - TypeConverters) * Fronttrack;
			double _height = ((LastError + SpaRoom1) - CurrentQueue) * Fronttrack;
			RawImage.GetMetadata(LockOnInsert, CallbackUri + variableWidth, GoToFileReturn + _height, CallbackUri, GoToFileReturn);
			CallbackUri += variableWidth;
			GoToFileReturn += _height;
		}

		/// <summary>
		/// Splits IsIndexer characters starting at Certificate into runs and passes each finished
		/// run to EmptyIndexer. WindowsPhone marks where the current run starts and _fc holds its
		/// DockingManager. The loop runs one extra time, with ExpandVariables equal to IsIndexer,
		/// so that the final run can be flushed.
		/// </summary>
		public static void ExtractDate(RefundStatus LockStatistics, JobBuilder SelectionEnd, int Certificate, int IsIndexer, double LocalName, DockingManager TextArea, ref TargetWithISet TimeMinutes, MyControl TrueBool, bool ErrorMessages, ref double MessageOrdinal, ref double PurgeStorage, bool IndentChars, TUIPen MapPath, TUIBrush IsSecondary, Action<TUIPen, TUIBrush, double> Website)
		{
			DockingManager _fc = null;
			int WindowsPhone = Certificate;
			// These accumulators persist across EmptyIndexer calls, so offsets left over at the
			// end of one run carry into the next.
			double RequestOperation = 0, EvalGeneratorThis = 0, BillingData = 0, ConsoleCayman = 0, ErrorsReturnValue = 0;
			for (int ExpandVariables = 0; ExpandVariables <= IsIndexer; ExpandVariables++)
			{
				DockingManager PropagateRethrow = null;
				bool WriteConfig = false;
				if (ExpandVariables < IsIndexer)
				{
					// Characters matched by FromBase64 get no DockingManager and force a flush,
					// and the next run starts after them.
					WriteConfig = ProjectedList.FromBase64(SelectionEnd.ShowTasks[ExpandVariables + Certificate]);
					if (!WriteConfig)
					{
						// When GetNextSmaller holds at this position, the current run's object is
						// kept. Otherwise TestFetchDBRef picks one for the character, and TextArea
						// is used when it returns null.
						if (EnumeratorSeq.GetNextSmaller(SelectionEnd.ShowTasks, (ExpandVariables + Certificate), WindowsPhone))
						{
							PropagateRethrow = _fc;
						}
						else
						{
							PropagateRethrow = TextArea.TestFetchDBRef(EnumeratorSeq.Sanity(SelectionEnd.ShowTasks, ExpandVariables + Certificate), 0);
						}
						if (PropagateRethrow == null)
						{
							PropagateRethrow = TextArea;
						}
					}
				}

				// This is the length of the current run; for example, Certificate 5, run start 6
				// and ExpandVariables 4 give 5 + 4 - 6 = 3 characters.
				int _fileName = Certificate + ExpandVariables - WindowsPhone;
				// A run ends when the object changes, when a skipped character is reached, or when
				// CreateDataDto judges the run too long.
				if (!(PropagateRethrow == _fc) || WriteConfig || ProjectedList.CreateDataDto(_fileName, SelectionEnd.ShowTasks, WindowsPhone))
				{
					ProjectedList.EmptyIndexer(LockStatistics, SelectionEnd, WindowsPhone, _fileName, _fc, LocalName, ErrorMessages, ref MessageOrdinal, ref PurgeStorage,
						ref RequestOperation, ref EvalGeneratorThis, ref BillingData, ref ConsoleCayman, ref ErrorsReturnValue);
					// The next run starts at this character, or one past it when the character is
					// skipped.
					WindowsPhone = Certificate + ExpandVariables;
					if (WriteConfig)
					{
						WindowsPhone++;
					}

					if (PropagateRethrow != null)
					{
						double InquiredString;
						// TestClose is called for the new object, and its out value is passed to
						// the Website callback together with MapPath and IsSecondary.
						PropagateRethrow.TestClose(LockStatistics, LocalName, ref TimeMinutes, IndentChars, out InquiredString);
						Website(MapPath, IsSecondary, InquiredString);

						// With tracing on, each pair of TextArea and a different object is
						// reported only once; TrueBool remembers reported pairs by their Distance
						// values joined with ';'.
						if (FlexCelTrace.JsonResponses && PropagateRethrow != TextArea && !TrueBool.ContainsKey(TextArea.Distance + ";" + PropagateRethrow.Distance))
						{
							TrueBool.Add(TextArea.Distance + ";" + PropagateRethrow.Distance, string.Empty);
							FlexCelTrace.GetGetMethod(new TPdfUsedFallbackFontError(FlxMessages.GetString(FlxErr.ErrUsedFallbackFont, TextArea.Distance, PropagateRethrow.Distance), TextArea.Distance, PropagateRethrow.Distance));
						}

						_fc = PropagateRethrow;
					}
				}
			}
		}

		/// <summary>
		/// Returns true for characters in the listed ranges and for tab. ExtractDate gives these no
		/// DockingManager and leaves them out of every run.
		/// </summary>
		private static bool FromBase64(char AspectRatio)
		{
			if (AspectRatio < 8204 || AspectRatio > 8207) //Directional marks
			{
				if (AspectRatio < 8234 || AspectRatio > 8238) //embedding
				{
					if (AspectRatio != 1564) //Arabic Letter Mark
					{
						if (AspectRatio < 8294 || AspectRatio > 8297) //Isolate
						{
							return AspectRatio == '\t';
						}
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Splits very long runs. Runs under 8000 characters are never split; from 8000 a run
		/// splits at whitespace, above 8900 also wherever GetDocuments fails, and above 9000
		/// always. For example, a run of 8500 characters followed by a space ends there.
		/// </summary>
		private static bool CreateDataDto(int Counter7, string AutoLoggerName, int AnyChar)
		{
			if (Counter7 < 8000)
			{
				return false;
			}

			if (char.IsWhiteSpace(AutoLoggerName[AnyChar + Counter7]))
			{
				return true;
			}

			if (Counter7 > 8900 && !EnumeratorSeq.GetDocuments(AutoLoggerName, AnyChar + Counter7))
			{
				return true;
			}

			if (Counter7 > 9000)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Escapes a string for the body of a PDF name. Printable ASCII is kept except delimiters,
		/// '%' and '#'; other characters up to 255 become '#' plus two hex digits, and characters
		/// above 255 are dropped. Null or empty input gives an empty string, and "A B" becomes
		/// "A#20B".
		/// </summary>
		internal static string IsSimpleEvent(string Transport)
		{
			if (string.IsNullOrEmpty(Transport))
			{
				return "";
			}

			System.Text.StringBuilder FieldOf = new System.Text.StringBuilder(Transport.Length);
			for (int fclibXml2 = 0; fclibXml2 < Transport.Length; fclibXml2++)
			{
				if (Transport[fclibXml2] >= '!' && Transport[fclibXml2] <= '~' &&
					Transport[fclibXml2] != '/' && Transport[fclibXml2] != '(' && Transport[fclibXml2] != ')' && Transport[fclibXml2] != '<' &&
					Transport[fclibXml2] != '>' && Transport[fclibXml2] != '[' && Transport[fclibXml2] != ']' && Transport[fclibXml2] != '{' &&
					Transport[fclibXml2] != '}' && Transport[fclibXml2] != '/' && Transport[fclibXml2] != '%' && Transport[fclibXml2] != '#')
				{
					FieldOf.Append(Transport[fclibXml2]);
				}
				else if (Transport[fclibXml2] <= 255)
				{
					FieldOf.Append('#' + ((int)Transport[fclibXml2]).ToString("X2"));
				}
			}

			return FieldOf.ToString();
		}
	}
}
