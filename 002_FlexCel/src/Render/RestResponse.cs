/*
 * Splits rich text into lines that fit a given width, measuring each piece with its own font.
 * CopyItemsTo walks the text one line at a time: it cuts at each newline, uses GetTypeName to find
 * how many characters fit, then moves the cut back to a break character and takes trailing spaces
 * onto the line. TestFirebird measures a fragment run by run, adding widths and tracking the
 * largest height and vertical offsets. The two character tests decide where lines may break and
 * which characters may hang past the line end.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal static class RestResponse
	{
		#region RTF Words
		/// <summary>
		/// Adjusts Diagram4, the count of characters taken from RunningServer, so the text is as
		/// long as possible while staying narrower than LookAhead. A count that already fits is
		/// returned unchanged.
		/// </summary>
		internal static void GetTypeName(GroupBy RemoteRenderingSystem, ValidFilter ShardMapValidator, double QueryOptimization, FragmentData ApplicationDevice, TUIFont RawValue, double LookAhead, int RunningServer, ref int Diagram4)
		{
			double MoveItemRight;
			double SelectIdx = TestFirebird(RemoteRenderingSystem, ShardMapValidator, QueryOptimization, RawValue, ApplicationDevice.RunAll(RunningServer, Diagram4), out MoveItemRight).Width;
			if (SelectIdx > LookAhead)
			{
				// Proportional first guess, at least 1. Example: 40 characters measuring 200
				// against a limit of 100 gives round(40 * 100 / 200) = 20.
				Diagram4 = Math.Max((int)Math.Round(Diagram4 * LookAhead / SelectIdx), 1);
				InsideBehavior.ClearMessages(ApplicationDevice.UseGrouping.Value, RunningServer, ref Diagram4);
				SelectIdx = TestFirebird(RemoteRenderingSystem, ShardMapValidator, QueryOptimization, RawValue, ApplicationDevice.RunAll(RunningServer, Diagram4), out MoveItemRight).Width;				
				if (SelectIdx > LookAhead)
				{
					// Still too wide, so drop one character at a time, remeasuring each time, and
					// stop at 1 even if it does not fit.
					while (SelectIdx > LookAhead)
					{
						if (Diagram4 <= 1) break;
						Diagram4--;
						InsideBehavior.KeyTypeName(ApplicationDevice.UseGrouping.Value, RunningServer, ref Diagram4);
						SelectIdx = TestFirebird(RemoteRenderingSystem, ShardMapValidator, QueryOptimization, RawValue, ApplicationDevice.RunAll(RunningServer, Diagram4), out MoveItemRight).Width;
					}
				}
				else
				{
					// The guess fits, so try one more character at a time and keep the larger
					// count only while it measures strictly under the limit.
					while (SelectIdx < LookAhead)
					{
						int Result0 = Diagram4 + 1;
						InsideBehavior.ClearMessages(ApplicationDevice.UseGrouping.Value, RunningServer, ref Result0);
						SelectIdx = TestFirebird(RemoteRenderingSystem, ShardMapValidator, QueryOptimization, RawValue, ApplicationDevice.RunAll(RunningServer, Result0), out MoveItemRight).Width;
						if (SelectIdx < LookAhead)
						{
							Diagram4 = Result0;
						}
					}
				}

			}


		}

		/// <summary>
		/// Fills anInt32 with one entry per line and MyLib with the offset that TestFirebird
		/// returns for each line. The out size gets the widest line's width and the sum of all line
		/// heights. When NextOperationId is true, every line holds a single unit from ClearMessages
		/// instead of as many characters as fit.
		/// </summary>
		internal static void CopyItemsTo(GroupBy Property3, ValidFilter ShardMapValidator, double Counter, FragmentData LineToken, TUIFont Indent, double MaxWidth, ConstSym anInt32, out TUISize AboveAverageScore, bool NextOperationId, PLCreator MyLib, TAdaptativeFormats RemainingText2)
		{
			anInt32.Clear();
			MyLib.Clear();
			int MoveItemRight = 0;
			int AssistantExecute = 0;

			string GetShareOnServer = LineToken.UseGrouping.Value;

			AboveAverageScore = new TUISize(0, 0);

			// No width or no text leaves both lists empty and the size at zero.
			if (MaxWidth <= 0 || GetShareOnServer.Length == 0) return;

			while (MoveItemRight < GetShareOnServer.Length)
			{
				int EnvName0 = GetShareOnServer.IndexOf('\n', MoveItemRight);

				// Length of the current paragraph, up to the next newline or the end of the text.
				int SettingsServerIdx = GetShareOnServer.Length - MoveItemRight;
				if (EnvName0 >= 0) SettingsServerIdx = EnvName0 - MoveItemRight;

				if (NextOperationId)
				{
					AssistantExecute = 1;
					InsideBehavior.ClearMessages(GetShareOnServer, MoveItemRight, ref AssistantExecute);
				}
				else
				{
					AssistantExecute = SettingsServerIdx;
					GetTypeName(Property3, ShardMapValidator, Counter, LineToken, Indent, MaxWidth, MoveItemRight, ref AssistantExecute);
					// At least one character is always taken, so the loop moves forward even when
					// nothing fits.
					if (AssistantExecute <= 0) AssistantExecute = 1;
					InsideBehavior.ClearMessages(GetShareOnServer, MoveItemRight, ref AssistantExecute);

					int SettingsProfileIdx = AssistantExecute;
					int LoDesc = 1;
					// LoDesc is the smallest unit ClearMessages allows at this position; the
					// backward search below does not look before it.
					InsideBehavior.ClearMessages(GetShareOnServer, MoveItemRight, ref LoDesc);

					// The cut falls inside the paragraph on a character that is not a space, so
					// look back for a break character and cut there.
					if (AssistantExecute < SettingsServerIdx && AssistantExecute > 0)
					{
                            int LoExplicitName = AssistantExecute;
                        
                        if (!Create(GetShareOnServer[MoveItemRight + LoExplicitName]))
						{
                            while (LoExplicitName >= LoDesc)
                            {
                                LoExplicitName--;
                                if (ShowErrorImage(GetShareOnServer[MoveItemRight + LoExplicitName]))
                                {
                                    AssistantExecute = LoExplicitName;
                                    break;
                                }
                            }
						}
					}

                    // Characters that allow a break, hyphens included, stay on this line up to the
                    // count that fit.
                    while (AssistantExecute < SettingsProfileIdx)
                    {
                        
                        if (!ShowErrorImage(GetShareOnServer[MoveItemRight + AssistantExecute])) break;
                        AssistantExecute++;
                    }

					// Spaces after the cut hang at the end of the line and are not carried to the
					// next line.
					while (AssistantExecute < SettingsServerIdx && Create(GetShareOnServer[MoveItemRight + AssistantExecute]))
						AssistantExecute++;
				}

				// Length of the line text, never including the newline itself.
				int wIdx = Math.Min(SettingsServerIdx, AssistantExecute);
				anInt32.Add(new SingletonCache(LineToken.RunAll(MoveItemRight, wIdx), true, 0, 0, TAdaptativeFormats.TestArrayEmpty(RemainingText2, MoveItemRight, wIdx)));
				
				// A line ended by a newline is marked false; FirstOne stays true only for lines
				// ended by a wrap.
				if (MoveItemRight + AssistantExecute < GetShareOnServer.Length && GetShareOnServer[MoveItemRight + AssistantExecute] == '\n')
				{
					anInt32[anInt32.Count - 1].FirstOne = false;
					// The newline is skipped unless it is the last character or the paragraph was
					// empty and its count already took the newline. Example: "ab\n" gives the
					// lines "ab" and an empty last line.
					if (MoveItemRight + AssistantExecute < GetShareOnServer.Length - 1 && GetShareOnServer[MoveItemRight] != '\n') MoveItemRight++;
				}

				if (AssistantExecute + MoveItemRight >= GetShareOnServer.Length) anInt32[anInt32.Count - 1].FirstOne = false;
				MoveItemRight += AssistantExecute;

				double InsertCore = 0;
				FragmentData TryRawModeValue = anInt32[anInt32.Count - 1].EventType;


                TUISize SoftwareRendering = TestFirebird(Property3, ShardMapValidator, Counter, Indent, TryRawModeValue, out InsertCore);
                
				
				// An empty line takes its height from measuring FragmentData.CancelButton so it
				// still uses vertical space.
				if (SoftwareRendering.Height == 0)
				{
					double RestApiRequestTimeout;
					SoftwareRendering.Height = TestFirebird(Property3, ShardMapValidator, Counter, Indent, FragmentData.CancelButton, out RestApiRequestTimeout).Height;
				}

				TUISize NativeInstanceMgr = SoftwareRendering;
				// For a line ending in a space, the stored width comes from measuring Flipbit() of
				// the fragment; the overall width still uses the first measurement.
				if (TryRawModeValue != null && TryRawModeValue.ExtraParsers > 0 && TryRawModeValue.ToString()[TryRawModeValue.ExtraParsers - 1] == ' ')
				{
					double BrokerIp;
					NativeInstanceMgr = TestFirebird(Property3, ShardMapValidator, Counter, Indent, TryRawModeValue.Flipbit(), out BrokerIp);
				}
				anInt32[anInt32.Count - 1].TheResult = NativeInstanceMgr.Width;
				anInt32[anInt32.Count - 1].InXmlMode = SoftwareRendering.Height;
				MyLib.Add(InsertCore);
				if (AboveAverageScore.Width < SoftwareRendering.Width) AboveAverageScore.Width = SoftwareRendering.Width;
				AboveAverageScore.Height += SoftwareRendering.Height;				
			}
		}

		/// <summary>
		/// Characters after which a line may break: the same set as Create plus the hyphen.
		/// </summary>
		private static bool ShowErrorImage(char AssistantLogo)
		{
			//Break opportunities
			switch (AssistantLogo)
			{
				case '-': //hyphen
				case '\u0009':// character tabulation
				case ' ': //space
				case '\u1680'://ogham space mark
					return true;
			}

			//En quad until hair space, except figure space
			if (AssistantLogo >= '\u2000' && AssistantLogo <= '\u200A' && AssistantLogo != '\u2007')
			{
				return true;
			}

			switch (AssistantLogo)
			{
				case '\u205F': //medium mathematical space
					return true;
				case '\u3000': //ideographic space
					return true;
			}
			if (AssistantLogo == '\u180E') //mongolian vowel separator. Strange, 180E does not seem to fit with the Z space class.
			{
				return true;
			}
			//Zero widths
			return AssistantLogo >= '\u200B' && AssistantLogo <= '\u200D';
		}

		/// <summary>
		/// Characters that may hang past the right edge at a line break: tab, space and the other
		/// listed spaces, but not the hyphen.
		/// </summary>
		private static bool Create(char Factory)
		{
			switch (Factory)
			{
				case '\u0009':
				case ' ':
				case '\u1680':
					return true;
				default:
					if (Factory >= '\u2000' && Factory <= '\u200A' && Factory != '\u2007') return true;
					switch (Factory)
					{
						case '\u205F': return true;
						case '\u3000': return true;//ideographic space					
					}
					if (Factory == '\u180E') return true; //mongolian vowel separator. Strange, 180E does not seem to fit with the Z space class.
					return Factory >= '\u200B' && Factory <= '\u200D';
			}
		}

		/// <summary>
		/// Returns the size of the fragment and, through SelectIdx, the largest GetEndOffset of the
		/// fonts used, including any offset from AddInstance.
		/// </summary>
		internal static TUISize TestFirebird(GroupBy AutoConnection, ValidFilter ShardMapValidator, double QueryOptimization, TUIFont RowAnimationStylization, FragmentData ApplicationDevice, out double SelectIdx)
		{

    
			double ConfigClientLocalFile = AutoConnection.GetEndOffset(RowAnimationStylization);
			// Text without rich runs is measured in one call with the base font.
			if (ApplicationDevice.UseGrouping.RTFRunCount == 0)
			{
				SelectIdx = ConfigClientLocalFile;
				return AutoConnection.StartManually(ApplicationDevice, RowAnimationStylization, null);
			}
			// When a run starts at the first character, the base font is never used, so its offset
			// is not counted.
			if (ApplicationDevice.UseGrouping.RTFRun(0).FirstChar == 0) ConfigClientLocalFile = 0;

            
			double Result1 = 0;
			double MoveItemLeft = 0;
			double Result2 = 0;
			double Result3 = 0;

			// Each piece is measured on its own: pieces with no font use the base font, and the
			// others use their font scaled by the style factor.
			ApplicationDevice.TryGetMember(true, delegate(string TestLog0, TFlxFont QueueCalendar)
			{
				FragmentData Part = new FragmentData((TRichString)TestLog0, ApplicationDevice.FindMin());

				if (QueueCalendar == null)
				{
					TUISize PartSize = AutoConnection.StartManually(Part, RowAnimationStylization, null);
					Result1 += PartSize.Width;
					MoveItemLeft = Math.Max(MoveItemLeft, PartSize.Height);
				}
				else
				{
					ATransientMap Script = new ATransientMap(QueueCalendar.Style);
					TUIFont ScaledFont = ShardMapValidator.ReadInto(QueueCalendar, QueryOptimization * Script.WriteRoles);
					CredDelete(AutoConnection, ref Result2, ref Result3, ref Script, ScaledFont);

					TUISize ScaledSize = AutoConnection.StartManually(Part, ScaledFont, null);
					Result1 += ScaledSize.Width;
					// Heights are compared after subtracting the lowest AddInstance value seen so
					// far.
					MoveItemLeft = Math.Max(MoveItemLeft, ScaledSize.Height - Result3);
					ConfigClientLocalFile = Math.Max(ConfigClientLocalFile, AutoConnection.GetEndOffset(ScaledFont) + Script.AddInstance(AutoConnection, ScaledFont));
				}

			});

			SelectIdx = ConfigClientLocalFile;
			// Width is the sum of all pieces; height adds the largest positive AddInstance value
			// to the tallest piece.
			return new TUISize(Result1, MoveItemLeft + Result2);
		}

        /// <summary>
        /// Keeps ExternalCatalog as the running maximum and RemindTrustedSender as the running
        /// minimum of AddInstance; both start at 0 in TestFirebird.
        /// </summary>
        private static void CredDelete(GroupBy userId, ref double ExternalCatalog, ref double RemindTrustedSender, ref ATransientMap ConfigClientIsValid, TUIFont ItemCountParam)
        {
            double Col2 = ConfigClientIsValid.AddInstance(userId, ItemCountParam);
            if (Col2 > ExternalCatalog) ExternalCatalog = Col2;
            if (Col2 < RemindTrustedSender) RemindTrustedSender = Col2;
        }
		#endregion
	}

}
