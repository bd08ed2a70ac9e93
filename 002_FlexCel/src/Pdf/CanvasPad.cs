/*
 * Escapes bytes for a PDF string, encodes PDF names and sends a line of text as string-show
 * commands. TestPoint3D walks the characters, picks a parser for each one through SymbolProvider,
 * and cuts the text into runs wherever the parser changes, a control character appears or a run
 * grows too long; each run goes to TryRaven. TryRaven asks the run's parser for laid-out items and
 * sends them as strings. It switches to an array with numeric adjustments when an item's offset
 * differs from the running one, and calls GetBlock to move when the second coordinate breaks. The
 * ref doubles carry running positions from one call to the next.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.Pdf
{
	internal static class CanvasPad
	{

        public static byte[] SomeMethod(byte[] DbTransaction)
        {
            return InstallPackage(DbTransaction, false);
        }

        public static byte[] InstallPackage(byte[] UriElements, bool FalseStatement)
        {
            return RouteWhatever(UriElements, FalseStatement, 0, UriElements.Length);
        }

        public static byte[] RouteWhatever(byte[] AuthorityUrl, bool MetaInfo, int IsNative, int LookAhead)
        {
            // The 1.2 factor only sets the first capacity, leaving room for added escape bytes;
            // the stream still grows as needed.
            using (MemoryStream ms = new MemoryStream((int)(AuthorityUrl.Length * 1.2)))
            {
                // Only the first character of each token is kept, cast to a byte.
                byte OpenString = (byte)TPdfTokens.GetString(TPdfToken.OpenString)[0];
                byte CloseString = (byte)TPdfTokens.GetString(TPdfToken.CloseString)[0];
                byte EscapeString = (byte)TPdfTokens.GetString(TPdfToken.EscapeString)[0];

                if (MetaInfo) ms.WriteByte(OpenString);

                // Reads AuthorityUrl[IsNative] up to but not including AuthorityUrl[IsNative +
                // LookAhead]; that whole range must lie inside the array or indexing throws.
                for (int i = IsNative; i < IsNative + LookAhead; i++)
                {
                    byte b = AuthorityUrl[i]; 
                    switch (b)
                    {
                        // Line feed, form feed, carriage return and tab become the escape byte
                        // plus a letter, so byte 10 turns into two bytes: escape, then 'n'.
                        case 10:
                            ms.WriteByte(EscapeString);
                            ms.WriteByte((byte)'n');
                            break;
                        case 12:
                            ms.WriteByte(EscapeString);
                            ms.WriteByte((byte)'f');
                            break;
                        case 13:
                            ms.WriteByte(EscapeString);
                            ms.WriteByte((byte)'r');
                            break;
                        case 9:
                            ms.WriteByte(EscapeString);
                            ms.WriteByte((byte)'t');
                            break;
                        default:
                            // Delimiters and the escape byte itself get an escape byte in front,
                            // so they stay literal inside the string.
                            if (b == OpenString || b == CloseString || b == EscapeString)
                                ms.WriteByte(EscapeString);
                            ms.WriteByte(b);
                            break;
                    }

                }

                if (MetaInfo) ms.WriteByte(CloseString);
                return ms.ToArray();
            }
        }

		/// <summary>
		/// Sends one run of HasFile characters starting at OriginalObject, using the items that
		/// Surrounding.GetCallback lays out. TokenStoreData and SessionMode are the running point
		/// moved by GetBlock; SomeString and TypExpression add up the advance since the last move;
		/// CanTimeout holds the last first-coordinate value used for array adjustments; Booking and
		/// SigningHost keep the item values from the last move.
		/// </summary>
		private static void TryRaven(AsyncAction IsGetter, NamedModule NumberToTake, int OriginalObject, int HasFile, SymbolProvider Surrounding, double ReverseOrder, bool IsInteger,
		    ref double TokenStoreData, ref double SessionMode,
		    ref double SomeString, ref double TypExpression,
		    ref double CanTimeout, ref double Booking, ref double SigningHost)
		{
			// Nothing is sent for an empty run or missing text, so the first flush from
			// TestPoint3D, with zero length and no parser yet, returns here.
			if (NumberToTake.ElementNames == null || HasFile <= 0) return;

			Thoroughfare seg = Surrounding.GetCallback(NumberToTake, OriginalObject, HasFile, IsInteger);
			if (seg.REFVALUE.Count == 0) return;

			bool inArray = false;

			for (int i = 0; i < seg.REFVALUE.Count; i++)
			{
				ItemBase ac = seg.REFVALUE[i];

				// A move is needed when Surrounding asks for one or when the item's EndEventNumber
				// plus the advance since the last move no longer equals SigningHost. The open
				// string command is closed first, then GetBlock moves and the advance counters
				// restart from zero.
				if (Surrounding.CreationImpl() || TryMoveFocus(ac.EndEventNumber, TypExpression, SigningHost))
				{
                    if (i > 0)
                        NoCycle(IsGetter, inArray);
					inArray = false;

					GetBlock(IsGetter, ac.IterationCount, ac.EndEventNumber, Booking, SigningHost, SomeString, TypExpression, ref TokenStoreData, ref SessionMode, 0.001*ReverseOrder, Surrounding);
					SomeString = 0;
					TypExpression = 0;
					CanTimeout = ac.IterationCount;
	                Booking = ac.IterationCount;
	                SigningHost = ac.EndEventNumber;
			    }
				else if (EventsOfType(seg, i, CanTimeout))
				{
					// Reached when the item's offset differs from CanTimeout: an array is opened
					// so the offset can be written as a number before the string. If neither
					// branch applies and no array is open, the previous plain string command is
					// closed, so each plain item becomes its own command.
					if (!inArray)
					{
						if (i > 0)
							NoCycle(IsGetter, inArray);
						inArray = true;
						Detail.ParseAliasList(IsGetter, TPdfTokens.GetString(TPdfToken.OpenArray));
					}
				}
				else if (i > 0 && !inArray)
					NoCycle(IsGetter, inArray);

				if (inArray)
				{
					// The adjustment is negated: with IterationCount 30, a previous Remove of 0
					// and CanTimeout 0, the number sent is -30.
					double delta = ac.IterationCount;
					if (i > 0) 
						delta += seg.REFVALUE[i - 1].Remove;
					Detail.ParseAliasList(IsGetter, PdfConvert.CoordToString(-(delta - CanTimeout)));
					CanTimeout = ac.IterationCount;
				}

			    Detail.ParseAliasList(IsGetter, TPdfTokens.GetString(TPdfToken.OpenString));
                IsGetter.GetMagnitude(ac.AllowedSchemes);
				Detail.ParseAliasList(IsGetter, TPdfTokens.GetString(TPdfToken.CloseString));
				
				// Adds the item's advance, so a later GetBlock moves from where this text ended.
				SomeString += ac.TargetPath; 
				TypExpression += ac.DefaultLayout;
			}
			
			// Closes whatever command the last item left open, array or plain.
			NoCycle(IsGetter, inArray);

			ItemBase last = seg.REFVALUE[seg.REFVALUE.Count - 1];
			// A final move is made only if the last item has a positive Canvas or Remove.
			if (last.Canvas > 0 || last.Remove > 0)
			 GetBlock(IsGetter, last.IterationCount, last.EndEventNumber, Booking, SigningHost, SomeString, TypExpression, ref TokenStoreData, ref SessionMode, 0.001*ReverseOrder, Surrounding);
		}

		/// <summary>
		/// Ends the current string command: an open array is closed and followed by the kerning
		/// write command, otherwise the plain write command follows.
		/// </summary>
		private static void NoCycle(AsyncAction ImageSize, bool SuggestedState)
        {
            if (SuggestedState)
                Detail.Test3x1(ImageSize, TPdfTokens.GetString(TPdfToken.CloseArray) + TPdfTokens.GetString(TPdfToken.CommandTextKerningWrite));
            else
				Detail.Test3x1(ImageSize, TPdfTokens.GetString(TPdfToken.CommandTextWrite));
			
		}

	    private static bool TryMoveFocus(double JobDetail, double AggregateId, double SmallInteger)
		{
			// Exact floating comparison: any nonzero difference, however small, forces a move.
			return JobDetail + AggregateId - SmallInteger != 0;
		}

	    private static bool EventsOfType(Thoroughfare NextInChain, int VisualLineMode, double TokenValue)
		{
			// An item's offset is its IterationCount plus the previous item's Remove; the first
			// item uses IterationCount alone.
			double delta = NextInChain.REFVALUE[VisualLineMode].IterationCount;
			if (VisualLineMode > 0) 
				delta += NextInChain.REFVALUE[VisualLineMode - 1].Remove;
			return delta - TokenValue != 0;
		}

        /// <summary>
        /// Scales the gap between the new item point plus accumulated advance and the last move's
        /// point by ServerHi, hands the new and old running points to CodeString.IsFloat, then
        /// advances the running point. For example, 600 plus 0 minus 100 with ServerHi 0.012
        /// (ReverseOrder 12) gives a width of 6.
        /// </summary>
        private static void GetBlock(AsyncAction FindBy, double SpaRoom11, double MaxDistance, double BtmRightPoint, double ShouldIgnore, double CompareTo, double Important,
            ref double LogOnToolTip, ref double TypeOfParsing,
            double ServerHi, SymbolProvider CodeString)
        {
            double width = (SpaRoom11 + CompareTo - BtmRightPoint) * ServerHi;
            double height = (MaxDistance + Important - ShouldIgnore) * ServerHi;

            CodeString.IsFloat(FindBy, LogOnToolTip + width, TypeOfParsing + height, LogOnToolTip, TypeOfParsing);

            LogOnToolTip += width;
            TypeOfParsing += height;
        }

		/// <summary>
		/// The loop runs one step past the last character so the final run is flushed with no new
		/// parser.
		/// </summary>
		public static void TestPoint3D(AsyncAction IsPrimaryBlob, NamedModule TimeFormatHour, int Relatives, int ParameterTypes, double ItemChanging, SymbolProvider ExtraParsers, ref ModelBind LuisActionType,
            NullResolver BufferedOutput, bool IsFromFile,
			ref double DoubleNull, ref double ResultPath,
			bool CommitSequence,
            FlexCel.Core.TUIPen SentimentScore, FlexCel.Core.TUIBrush ReplicaSetName, Action<FlexCel.Core.TUIPen, FlexCel.Core.TUIBrush, double> IsAlive)
		{
			SymbolProvider curParser = null;
			int minCharFlags = Relatives;
			double segSentenceData = 0;
			double segSessionData = 0;
			double segSomeString = 0;
			double segTransactionData = 0;
			double groupYd = 0;

			for (int i = 0; i <= ParameterTypes; i++)
			{
				SymbolProvider newParser = null;
				bool ret = false;
				if (i < ParameterTypes)
				{
					// Characters for which SaveState is true are never sent: they end the current
					// run, and the next run starts one past them.
					ret = SaveState(TimeFormatHour.ElementNames[i + Relatives]);
					if (!ret)
					{
						// When SocketArgsPool.TestOkOne accepts the current parser for this
						// character it is kept; otherwise ExtraParsers picks one, and ExtraParsers
						// itself is used if that gives null.
						if (SocketArgsPool.TestOkOne(TimeFormatHour.ElementNames, i + Relatives, minCharFlags))
							newParser = curParser;
						else
							newParser = ExtraParsers.GetTwoArgs(SocketArgsPool.GetDataFields(TimeFormatHour.ElementNames, i + Relatives), 0);

						if (newParser == null) newParser = ExtraParsers;
					}
				}
				int curCharFlags = Relatives + i - minCharFlags;

				// A run ends on a parser change, a skipped character, or when TearDownBase finds
				// it too long.
				if (!ReferenceEquals(newParser, curParser) || ret || TearDownBase(curCharFlags, TimeFormatHour.ElementNames, minCharFlags))
				{
					TryRaven(IsPrimaryBlob, TimeFormatHour, minCharFlags, curCharFlags, curParser, ItemChanging, IsFromFile,
                        ref DoubleNull, ref ResultPath,
						ref segSentenceData, ref segSessionData,
						ref segSomeString, ref segTransactionData, ref groupYd);

					minCharFlags = Relatives + i;
					if (ret) minCharFlags++;

					if (newParser != null)
					{
                        double height;
                        // The new parser is set up before its run is sent, and IsAlive receives
                        // the pen, the brush and the height it reports.
                        newParser.ContainsN(IsPrimaryBlob, ItemChanging, ref LuisActionType, CommitSequence, out height);
					    IsAlive(SentimentScore, ReplicaSetName, height);

						// With tracing on, each distinct pair of main and substitute CorModule
						// values is reported once; BufferedOutput holds the pairs already seen.
						if (FlexCelTrace.SubProperty1 && !ReferenceEquals(newParser, ExtraParsers) && !BufferedOutput.ContainsKey(ExtraParsers.CorModule + ";" + newParser.CorModule))
						{
							BufferedOutput.Add(ExtraParsers.CorModule + ";" + newParser.CorModule, string.Empty);
					        FlexCelTrace.TestLengthTwo(new TPdfUsedFallbackFontError(FlxMessages.GetString(FlxErr.ErrUsedFallbackFont, ExtraParsers.CorModule, newParser.CorModule), ExtraParsers.CorModule, newParser.CorModule));
						}
						curParser = newParser;
					}
				}
			}
		}

		private static bool SaveState(char OutputCount)
		{
			// Unicode joiners and direction marks, the embedding and override controls, the Arabic
			// letter mark, the isolate controls, and tab.
			if (OutputCount >= 0x200C && OutputCount <= 0x200F) return true;
			if (OutputCount >= 0x202A && OutputCount <= 0x202E) return true;
			if (OutputCount == 0x061C) return true;
			if (OutputCount >= 0x2066 && OutputCount <= 0x2069) return true;
			if (OutputCount == '\t') return true;

			return false;
		}
		private static bool TearDownBase(int InvalidXri, string XamlSource, int WebRootUrl)
		{
			// Runs under 8000 characters are never cut. From 8000 a cut happens at whitespace,
			// past 8900 also where SocketArgsPool.ToDigitalTwins is false, and past 9000 always.
			if (InvalidXri < 8000) return false;
			if (char.IsWhiteSpace(XamlSource[WebRootUrl + InvalidXri])) return true;
			if (InvalidXri > 8900 && !SocketArgsPool.ToDigitalTwins(XamlSource, WebRootUrl + InvalidXri))
				return true;
			if (InvalidXri > 9000) return true;

			return false;
		}


		/// <summary>
		/// Encodes a name. Printable characters other than delimiters, '/', '%' and '#' are kept as they
		/// are. Other characters up to 255 become '#' and two hex digits, so a space becomes "#20".
		/// Characters above 255 are dropped.
		/// </summary>
		internal static string SetFinalize(string TagName)
		{
			if (string.IsNullOrEmpty(TagName))
				return "";
			StringBuilder sb = new StringBuilder(TagName.Length);
			for (int i = 0; i < TagName.Length; i++)
			{
                // X2 gives uppercase digits, so '#' itself becomes "#23".
                if (TagName[i] >= '!' && TagName[i] <= '~' && TagName[i] != '/'
                    && TagName[i] != '(' && TagName[i] != ')' && TagName[i] != '<' && TagName[i] != '>' && TagName[i] != '[' && TagName[i] != ']'
                    && TagName[i] != '{' && TagName[i] != '}' && TagName[i] != '/' && TagName[i] != '%' && TagName[i] != '#')
                    sb.Append(TagName[i]);
                else if (TagName[i] <= 255)
					sb.Append("#" + string.Format(CultureInfo.InvariantCulture, "{0:X2}", (int)TagName[i]));
			}

			return sb.ToString();
		}
    }
}
