/*
 * Breaks a cell's text into measured lines and computes the drawn size of plain or rich text.
 * SetupFixtures walks the text one hard line at a time. For each line it asks LoadWordList how
 * many characters fit the width, moves the cut back to a space or hyphen, and records each piece
 * with its measured width and height. CreateEventB does the measuring by adding up the widths of
 * the font runs and tracking vertical offsets. FubuRuntime clips counts against stored bounds,
 * BecomeMaster orders cell ranges, and ProjectionMode pairs a range with a rectangle.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class FubuRuntime
	{
		internal int HeaderProperty;
		internal int ScriptHost;
		internal int Synchronized;
		internal int Today;

		internal FubuRuntime(int BytesCopied, int CreatedOnUtc, int HasBody, int Bundle)
		{
			this.HeaderProperty = BytesCopied;
			this.ScriptHost = CreatedOnUtc;
			this.Synchronized = HasBody;
			this.Today = Bundle;
		}

		internal int ApplyFilters(int FavoriteNumber)
		{
			return Math.Min(ScriptHost, FavoriteNumber - 1);
		}

		internal int AsStringValue(int IsStaticCall)
		{
			return Math.Min(Today, IsStaticCall - 1);
		}

		/// <summary>
		/// Counts the positions from HeaderProperty through ScriptHost that lie below
		/// CronExpression, or returns 0 when there are none. With HeaderProperty 2 and ScriptHost
		/// 10, a limit of 6 clips the end to 5 and gives 4, while a limit of 2 gives 0.
		/// </summary>
		internal int AddPartCommand(int CronExpression)
		{
			int temp = ApplyFilters(CronExpression);
			if (temp >= HeaderProperty) return temp - HeaderProperty + 1;
			return 0;
		}

		/// <summary>
		/// Same count for the Synchronized to Today pair.
		/// </summary>
		internal int Replace4(int MD5Checksum)
		{
			int temp = AsStringValue(MD5Checksum);
			if (temp >= Synchronized) return temp - Synchronized + 1;
			return 0;
		}
	}

	/// <summary>
	/// Orders ranges by Top and then Left, or by Left first when built with true.
	/// </summary>
	internal class BecomeMaster : IComparer<TXlsCellRange>
	{
		private readonly bool Permanent;
		public BecomeMaster(bool Stateless)
		{
			this.Permanent = Stateless;
		}

		public int Compare(TXlsCellRange Unacknowledged, TXlsCellRange ExtraParam)
		{
			int result;
			if (Permanent)
			{
				result = Unacknowledged.Left.CompareTo(ExtraParam.Left);
				if (result != 0) return result;
			}

			result = Unacknowledged.Top.CompareTo(ExtraParam.Top);
			if (result != 0) return result;

			return Unacknowledged.Left.CompareTo(ExtraParam.Left);
		}
	}

	internal class ProjectionMode
	{
		internal TUIRectangle DragStarted;
		internal TXlsCellRange TypedByRef;

		public ProjectionMode(TXlsCellRange ColonToken, TUIRectangle AsGuid)
		{
			DragStarted = AsGuid;
			TypedByRef = ColonToken;
		}
	}

	/// <summary>
	/// You can't instantiate this class.
	/// </summary>
	static internal class ConstantFold
	{
		/// <summary>
		/// Adjusts NeedDuration, the number of characters taken from LastAccessDate, so that the
		/// measured width fits within DataTypeId. It first makes a proportional guess, then steps
		/// down while the text is too wide or up while it still fits.
		/// </summary>
		static internal void LoadWordList(OrderStatus KeepFileOpen, InputModel SetupState, double SecondsRunning, NodeType OptionalInt, TUIFont ConfigPath, double DataTypeId, int LastAccessDate,   ref int NeedDuration)
		{
			double xtraWidth;
			double St = CreateEventB(KeepFileOpen, SetupState, SecondsRunning, ConfigPath, OptionalInt.Nominate(LastAccessDate, NeedDuration), out xtraWidth).Width;
			// Text that already fits costs only one measurement.
			if (St <= DataTypeId) return;

			// For example, 40 characters measuring 200 with 100 available give 20; the result is
			// never below 1.
			NeedDuration = Math.Max((int)Math.Round(NeedDuration * DataTypeId/St), 1);
				
			//ok, now search manually, as getstringwidth might not be accurate.
			InsertedBlock.AssociateDH(OptionalInt.SetupRequired.Value, LastAccessDate,   ref NeedDuration);
			St = CreateEventB(KeepFileOpen, SetupState, SecondsRunning, ConfigPath, OptionalInt.Nominate(LastAccessDate, NeedDuration), out xtraWidth).Width;

			if (St > DataTypeId)
			{	//If we are still at the end, we can go back until we figure out the correct setting.                                
				// Stops at 1 even if a single character is still too wide.
				while (NeedDuration > 1 && St > DataTypeId)
				{
					NeedDuration--;
					InsertedBlock.GetPoints6(OptionalInt.SetupRequired.Value, LastAccessDate,   ref NeedDuration);
					St = CreateEventB(KeepFileOpen, SetupState, SecondsRunning, ConfigPath, OptionalInt.Nominate(LastAccessDate, NeedDuration), out xtraWidth).Width;
				}	
				return;
			}

			//We had miscalculated, and we did not reach the end.
			while (St < DataTypeId)
			{
				// A longer length is kept only while it measures strictly below the limit, and the
				// first length that reaches the limit ends the loop.
				int newCurr = NeedDuration + 1;
				InsertedBlock.AssociateDH(OptionalInt.SetupRequired.Value, LastAccessDate,   ref newCurr);
				St = CreateEventB(KeepFileOpen, SetupState, SecondsRunning, ConfigPath, OptionalInt.Nominate(LastAccessDate, newCurr), out xtraWidth).Width;
				if (St < DataTypeId) NeedDuration = newCurr;
			}
		}

		/// <summary>
		/// Fills JsonSerializer with one entry per output line and ParsedValue with each line's
		/// extra value from CreateEventB. MaxRecursions receives the widest width and the summed
		/// height. With LightColor set, each line starts from a length of one instead of wrapping.
		/// </summary>
		static internal void  SetupFixtures(OrderStatus RawBytes, InputModel HasNamed, double Readable, NodeType CompileUnits, TUIFont CurrentResult, double HourlyWage, AARole JsonSerializer, out TUISize MaxRecursions, bool LightColor,
			ToolBarLabel ParsedValue,
                                                TAdaptativeFormats AnotherValue)
		{
			JsonSerializer.Clear();
			ParsedValue.Clear();

			int Start = 0;
			int lenPart = 0;
			string t = CompileUnits.SetupRequired.Value;
			MaxRecursions = new TUISize(0,0);
			// A non-positive width or empty text leaves both lists empty and the size zero.
			if (HourlyWage <= 0 || t.Length <= 0) return;

			while (Start < t.Length)
			{
				int lastCharPos = t.IndexOf('\n', Start);
				int restOfTheText = t.Length - Start;
								
				int lenShort = restOfTheText;

				if (lastCharPos >= 0)
				{
					lenShort = lastCharPos - Start;	
				}

				//If we have a long word, that does not fit the cell, we can fit anyway as many letters as we can, and go
				//to the next line soon.
				if (!LightColor)
				{
					lenPart = lenShort;
					LoadWordList(RawBytes, HasNamed, Readable, CompileUnits, CurrentResult, HourlyWage, Start, ref lenPart);
					// Takes at least one character so the loop always advances.
					if (lenPart <= 0) lenPart = 1;

					InsertedBlock.AssociateDH(t, Start,   ref lenPart);
					int linelen = lenPart;

					int tempPart = 1;
					InsertedBlock.AssociateDH(t, Start,   ref tempPart);

					// When the cut falls inside a word, the line ends at the nearest earlier space
					// or hyphen; if there is none, the word is split where it stops fitting. The
					// loops after this pull break characters up to the fitting length, and spaces
					// up to the newline, into this line.
					if (lenPart < lenShort && lenPart > 0) //if we have a piece of word, try grabbing as much as we can back
					{				     
						int tempIndex = lenPart;
						if (!IsSpace(t[Start + tempIndex]))
							while(tempIndex >= tempPart)
							{
								tempIndex--;
								if (IsBreakChar(t[Start + tempIndex]))
								{
									lenPart = tempIndex;
									break;
								}
							}
					}

					while(lenPart < linelen && IsBreakChar(t[Start+lenPart])) lenPart++;
					while (lenPart < lenShort && IsSpace(t[Start+lenPart])) lenPart++;
				}
				else
				{
				    lenPart = 1;
				    InsertedBlock.AssociateDH(t, Start,   ref lenPart);
				}

				// On an empty hard line lenShort is 0 while lenPart was forced to 1, so the entry
				// holds no text.
				int thisLen = Math.Min(lenShort, lenPart);

				JsonSerializer.Add(new CommitInfo(CompileUnits.Nominate(Start, thisLen), true, 0, 0, TAdaptativeFormats.StartNow(AnotherValue, Start,thisLen)));
				// Flags the list when a piece ends on a non-space followed by something other than
				// a newline, that is, a word cut across lines.
				if (Start + thisLen - 1 >= 0  &&  Start + thisLen < CompileUnits.ShowAsPopup
					&& !IsSpace(t[Start + thisLen - 1]) && t[Start + thisLen] != '\n') JsonSerializer.KeyWhitelist = true;

				// The newline is skipped so it does not open the next line, except when it is the
				// last character or when the piece began at it, where lenPart already covers it.
				if (Start + lenPart < t.Length  && t[Start+lenPart] == '\n')
				{
					JsonSerializer[JsonSerializer.Count - 1].BottomPadding = false;
					if (Start + lenPart < t.Length - 1 &&  t[Start] != '\n') Start += 1; //ignore return at line wrap.
				}

				if (lenPart + Start >= t.Length)
					JsonSerializer[JsonSerializer.Count - 1].BottomPadding = false; //on last part, no wrapping.

				Start += lenPart;

				double xtraWidth = 0;
				NodeType FB = JsonSerializer[JsonSerializer.Count - 1].RowKey;
				var ROwnsRecords = CreateEventB(RawBytes,HasNamed, Readable, CurrentResult, FB, out xtraWidth);
				// An empty line measures zero height, so it borrows the height of
				// NodeType.MasterColumn in the same font.
				if (ROwnsRecords.Height == 0)
				{
					double xtraWidth1;
					ROwnsRecords.Height = CreateEventB(RawBytes, HasNamed, Readable, CurrentResult, NodeType.MasterColumn, out xtraWidth1).Height;
				}

				var SpacingValue = ROwnsRecords;
				// The stored width comes from the EndExecute measurement, while the height and the
				// extra value come from the first measurement.
				if (FB != null && FB.ShowAsPopup > 0 &&FB.ToString()[FB.ShowAsPopup - 1] == ' ') //trailing space in line but measurestring does not account for them
				{
					double xtraWidth1;
					SpacingValue = CreateEventB(RawBytes,HasNamed, Readable, CurrentResult, FB.EndExecute(), out xtraWidth1);
				}

				JsonSerializer[JsonSerializer.Count - 1].AutoGenerated = SpacingValue.Width;
				JsonSerializer[JsonSerializer.Count - 1].BytesPerRead = ROwnsRecords.Height; 
				ParsedValue.Add(xtraWidth);

				if (MaxRecursions.Width < ROwnsRecords.Width) MaxRecursions.Width = ROwnsRecords.Width;
				MaxRecursions.Height += ROwnsRecords.Height;
			}
		}

		/// <summary>
		/// A newline is neither a space nor a break character, so the loops above never swallow it.
		/// </summary>
		static private bool IsBreakChar(char c)
		{
			return c == '-' || IsSpace(c);
		}

		private static bool IsSpace(char c)
		{
			switch (c)
			{
				case ' ':
				case '\t':
				case (char)5760:
				case (char)6158:
				case (char)8203:
				case (char)8204:
				case (char)8205:
				case (char)8287:
				case (char)12288:
					return true;
			}
			// Code points 8192 to 8202 also count as spaces, except 8199.
			return c >= 8192 && c <= 8202 && c != 8199;
		}

		/// <summary>
		/// Calculates the size of a cell when drawn.
		/// </summary>
		static internal TUISize CreateEventB(OrderStatus ErrorImagePath, InputModel StartsWithAny, double WrappedNode, TUIFont BucketColumn,  NodeType EraseSelection, out double SummaryEvents)
		{
			// The extra value starts from the base font and grows with each formatted run.
			double Local_MaxDesc = ErrorImagePath.TestNormal(BucketColumn);
			if (EraseSelection.SetupRequired.RTFRunCount == 0)
			{
				SummaryEvents = Local_MaxDesc;
				return ErrorImagePath.IsDigit2(EraseSelection, BucketColumn, null);
			}

			// When the first run starts at character 0 the base font never appears, so its value
			// is dropped.
			if (EraseSelection.SetupRequired.RTFRun(0).FirstChar == 0) Local_MaxDesc = 0;

			double Local_x = 0;
			double Local_y = 0;
			double Local_xtraYSub=0;
			double Local_xtraYSuper = 0;

			// Each callback receives one segment and its font, where null means the base font.
			// Widths add up and the height keeps the tallest segment.
			EraseSelection.MissingJson(true, (String TotalHeight, TFlxFont Factories)=>
				{
					TUISize temp;
					NodeType MaybeTerm = new NodeType(TotalHeight, EraseSelection.TestReIndex());
					if (Factories == null)
					{
						temp = ErrorImagePath.IsDigit2(MaybeTerm, BucketColumn, null);
						Local_x += temp.Width;
						Local_y = Math.Max(Local_y, temp.Height);
						return;
					}

					TaggerFactory Rebuilder = new TaggerFactory(Factories.Style);
					// The run's font is scaled by WrappedNode times the factor taken from its
					// style.
					TUIFont TheLenguage = StartsWithAny.PartialScope(Factories, WrappedNode * Rebuilder.Rebuilder);

					UpdateVerticalOffsets(ErrorImagePath, ref Local_xtraYSub, ref Local_xtraYSuper, ref Rebuilder, TheLenguage); 

					temp = ErrorImagePath.IsDigit2(MaybeTerm, TheLenguage, null);
					Local_x += temp.Width; 
					// The running minimum offset is never positive, so subtracting it adds its
					// size to the height.
					Local_y = Math.Max(Local_y, temp.Height - Local_xtraYSuper);
					Local_MaxDesc = Math.Max(Local_MaxDesc, ErrorImagePath.TestNormal(TheLenguage) + Rebuilder.IntToHex(ErrorImagePath, TheLenguage));
				}
				);

			SummaryEvents = Local_MaxDesc;
			// The largest positive offset is added once to the tallest height.
			return new TUISize(Local_x, Local_y + Local_xtraYSub);
		}

		/// <summary>
		/// Both offsets start at 0 in CreateEventB, so ShouldReset stays non-negative and
		/// ReleaseDate non-positive.
		/// </summary>
		private static void UpdateVerticalOffsets(OrderStatus SnapshotTime, ref double ShouldReset, ref double ReleaseDate, ref TaggerFactory DefaultAnswer, TUIFont TokensList)
		{
			double temp = DefaultAnswer.IntToHex(SnapshotTime, TokensList);
			if (temp > ShouldReset) ShouldReset = temp;
			if (temp < ReleaseDate) ReleaseDate = temp;
		}
	}
}
