/*
 * Produces PDF content-stream text. RemapToken escapes raw bytes into a literal string.
 * CreateTemplate encodes a name with #XX escapes. ResolveFile walks a character range and cuts it
 * into runs that share one font block, switching the block for each run. QueryStructure writes
 * each run as string-show operations, using a kerning array when offsets change. The ref doubles
 * passed between these methods carry the running text position and offsets from one run to the
 * next.
 */
#region Using Directives

using System;
using System.IO;
using FlexCel.Core;

#endregion



namespace FlexCel.Pdf
{
	static internal class ConsoleRunner
	{
        #region Static Methods
        /// <summary>
        /// Escapes the whole array without adding the opening and closing delimiters.
        /// </summary>
        public static byte[] EndOfWord7(byte[] Secure)
        {
            return ShowUsing(Secure, false);
        }
        #endregion

        #region Internal Static Methods
        /// <summary>
        /// FakeEvents decides whether the escaped bytes are wrapped in the string delimiters.
        /// </summary>
        public static byte[] ShowUsing(byte[] MeetingLink, bool FakeEvents)
        {
			return RemapToken(MeetingLink, FakeEvents, 0, MeetingLink.Length);
		}

		/// <summary>
		/// Escapes only the bytes from Mapped3 up to Mapped3 + PrivateWrite - 1. The stream starts
		/// at 1.2 times the whole array's length and grows if escapes need more. For example, bytes
		/// "a" and 10 with AdditionalKeys set give: open delimiter, a, escape, n, close delimiter.
		/// </summary>
		public static byte[] RemapToken(byte[] YieldToken, bool AdditionalKeys, int Mapped3, int PrivateWrite)
		{
			using MemoryStream poolErrorHandler = new MemoryStream((int)(YieldToken.Length * 1.2));

			// Only the first character of each token is used, cast to a byte.
			byte openBracket = (byte)TPdfToken.OpenString.ParseUnicode()[0];
			byte closeBracket = (byte)TPdfToken.CloseString.ParseUnicode()[0];
			byte escapeChar = (byte)TPdfToken.EscapeString.ParseUnicode()[0];

			if(AdditionalKeys) poolErrorHandler.WriteByte(openBracket);

			for(int i = Mapped3; i < Mapped3 + PrivateWrite; i++)
			{
				byte b = YieldToken[i];
				switch(b)
				{
					case 10: //new line
						poolErrorHandler.WriteByte(escapeChar);
						poolErrorHandler.WriteByte((byte)'n');
						break;
					case 12: //form feed
						poolErrorHandler.WriteByte(escapeChar);
						poolErrorHandler.WriteByte((byte)'f');
						break;
					case 13: //carriage return
						poolErrorHandler.WriteByte(escapeChar);
						poolErrorHandler.WriteByte((byte)'r');
						break;
					case 9: //tab
						poolErrorHandler.WriteByte(escapeChar);
						poolErrorHandler.WriteByte((byte)'t');
						break;
					default:
						// Delimiter and escape bytes get an escape prefix so they cannot end the
						// string early.
						if (b == openBracket || b == closeBracket || b == escapeChar) poolErrorHandler.WriteByte(escapeChar);
						poolErrorHandler.WriteByte(b);
						break;
				}
			}
			if(AdditionalKeys) poolErrorHandler.WriteByte(closeBracket);

			return poolErrorHandler.ToArray();
		}
		#endregion
		#region Private methods
		/// <summary>
		/// Writes one run of characters in a single block, using the layout items that LongDateTest
		/// returns. An item needing a vertical move, or any item when CollectNodes is true, ends
		/// the current show and moves the text position. An item whose horizontal offset differs
		/// opens a kerning array. Every item is then written as a delimited string. The ref doubles
		/// keep the position and the running offsets across calls.
		/// </summary>
		private static void QueryStructure(MD5Wrapper TableMappings, AdHocHandler FriendlyName, int ChildRules, int Facebook, IdMap0 WhereKeyword, double ThreadPoolSize, bool HasFields,
			ref double UseV1MD5, ref double Values4, ref double DefaultMessage, ref double BodyOnly, ref double Int64Null, ref double IsUnique, ref double LoginValidator)
		{
			// A null text or a non-positive length writes nothing.
			if (FriendlyName.SuperClassMap == null || Facebook <= 0) return;

			SubItem lineSubstitution = WhereKeyword.LongDateTest(FriendlyName, ChildRules, Facebook, HasFields);
			// An empty layout writes nothing; this also keeps the last-item lookup below from
			// indexing an empty list.
			if(lineSubstitution.FubuFacility.Count == 0) return;

			bool AddClip = false;

			for(int i = 0; i < lineSubstitution.FubuFacility.Count; i++)
			{
				var item = lineSubstitution.FubuFacility[i];
				if (WhereKeyword.CollectNodes() || BoolFromYaml(item.BuilderField, BodyOnly, LoginValidator))
				{
					// The open show is closed before moving. At i = 0 nothing is open yet.
					if (i > 0) AllText(TableMappings, AddClip);
					AddClip = false;

					TestBsonNull(TableMappings, item.TrialsCount, item.BuilderField, IsUnique, LoginValidator, DefaultMessage, BodyOnly,
						ref UseV1MD5, ref Values4, 0.001 * ThreadPoolSize, WhereKeyword);
					// The accumulated offsets restart from the new position.
					DefaultMessage = 0;
					BodyOnly = 0;
					Int64Null = item.TrialsCount;
					IsUnique = item.TrialsCount;
					LoginValidator = item.BuilderField;
				}
				else if (TestSeconds(lineSubstitution, i, Int64Null))
				{
					// The array is opened once per stretch of adjusted items.
					if (!AddClip)
					{
						if (i > 0) AllText(TableMappings, AddClip);
						AddClip = true;
						HttpBootstrap.PersistCommit(TableMappings, TPdfToken.OpenArray.ParseUnicode());
					}
				}
				else if (i > 0 && !AddClip) AllText(TableMappings, AddClip);

				if (AddClip)
				{
					double lastNorm = item.TrialsCount;
					// For example, TrialsCount 10, previous SendAs 2 and Int64Null 15 give
					// lastNorm 12. The number written is then -(12 - 15) = 3.
					if (i > 0) lastNorm += lineSubstitution.FubuFacility[i - 1].SendAs;

					HttpBootstrap.PersistCommit(TableMappings, (-(lastNorm - Int64Null)).AtomHat1());
					Int64Null = item.TrialsCount;
				}

				HttpBootstrap.PersistCommit(TableMappings, TPdfToken.OpenString.ParseUnicode());
				TableMappings.ConvertInvoke(item.LineInput);
				HttpBootstrap.PersistCommit(TableMappings, TPdfToken.CloseString.ParseUnicode());
				DefaultMessage += item.AllowNullItems;
				BodyOnly += item.CallMethod;
			}
			AllText(TableMappings, AddClip);

			var lastItem = lineSubstitution.FubuFacility[lineSubstitution.FubuFacility.Count - 1];
			// This move places the position past the last item, so the next run starts after it.
			if (lastItem.KeyValueRegex > 0 || lastItem.SendAs > 0) //last character not added
			{
				TestBsonNull(TableMappings, lastItem.TrialsCount, lastItem.BuilderField, IsUnique, LoginValidator, DefaultMessage, BodyOnly,
					ref UseV1MD5, ref Values4, 0.001 * ThreadPoolSize, WhereKeyword);
			}
		}

		/// <summary>
		/// The flag must match how the last show was opened. True closes the array and writes the
		/// kerning show operator; false writes the plain show operator.
		/// </summary>
		private static void AllText(MD5Wrapper HeaderFontSize, bool AlwaysVisible)
		{
			if (AlwaysVisible)
				HttpBootstrap.ToTimeSpan(HeaderFontSize, TPdfToken.CloseArray.ParseUnicode() + TPdfToken.CommandTextKerningWrite.ParseUnicode());
			else
				HttpBootstrap.ToTimeSpan(HeaderFontSize, TPdfToken.CommandTextWrite.ParseUnicode());
		}

		/// <summary>
		/// True when IsClosed plus DeleteAllTasks differs from CollectionName. For example, 5 + 1
		/// against 6 gives false, so no move is needed.
		/// </summary>
		private static bool BoolFromYaml(double IsClosed, double DeleteAllTasks, double CollectionName)
		{
            return IsClosed + DeleteAllTasks - CollectionName != 0;
		}

		/// <summary>
		/// Compares the item's TrialsCount, plus the previous item's SendAs, against the last
		/// written offset.
		/// </summary>
		private static bool TestSeconds(SubItem AddToDo, int CurrentHeader, double MaxLevel)
		{
			double next = AddToDo.FubuFacility[CurrentHeader].TrialsCount;
			if (CurrentHeader > 0) next += AddToDo.FubuFacility[CurrentHeader -1].SendAs;
            return next - MaxLevel != 0;
        }

		/// <summary>
		/// Scales both deltas by SpecialFolders, which callers pass as 0.001 times the size. It
		/// hands ParseValuePair the new and old positions, then advances the stored position. For
		/// example, 500 + 100 - 0 at 0.012 gives xNorm 7.2.
		/// </summary>
		private static void TestBsonNull(MD5Wrapper Descendants, double InnerSteps, double BlobStorage, double EmptyGuid,
			double Prototype, double SpaRoom2, double MaxDistance, ref double DbAccessor, ref double Languages, double SpecialFolders, IdMap0 VersionMinor)
		{
			double xNorm = (InnerSteps + SpaRoom2 - EmptyGuid) * SpecialFolders;
			double yNorm = (BlobStorage + MaxDistance - Prototype) * SpecialFolders;

			VersionMinor.ParseValuePair(Descendants, DbAccessor + xNorm, Languages + yNorm, DbAccessor, Languages);

			DbAccessor += xNorm;
			Languages += yNorm;
		}

		#endregion
		#region Protected Static

		/// <summary>
		/// The loop runs one step past the range: at i == CssClass the block stays null, which
		/// forces the last run to be flushed. A run is flushed when the block changes, at a format
		/// character, or when UpdateTypes finds it too long. After a flush, a non-null block is
		/// made current through GetActualType, and DataTypeId receives the converted value.
		/// </summary>
		public static void ResolveFile(MD5Wrapper JumpOrigins, AdHocHandler FauxPrefixPath, int Favicon, int CssClass, double LibraryVersion, IdMap0 BatchSize, ref BindingContext Lexeme,
			SparkleUI CurrentExtents, bool ResultPaths, ref double Finallyblock, ref double LockTime, bool Entities, TUIPen IsSecondary, TUIBrush IsDouble, Action<TUIPen, TUIBrush, double> DataTypeId)
		{
			IdMap0 prevBlock = null;
			int prevStart = Favicon;
			double m11 = 0, m21 = 0, dx1 = 0, m12 = 0, m22 = 0;
			for (int i = 0; i <= CssClass; i++)
			{
				IdMap0 block = null;
				bool isNumeric = false;
				if (i < CssClass)
				{
					// Format characters and tab are not given a block; they end the current run.
					isNumeric = IsNumeric(FauxPrefixPath.SuperClassMap[i + Favicon]);
					if (!isNumeric)
					{
						// CustomMarshal1 lets the character reuse the previous block. Otherwise a
						// block is looked up, falling back to BatchSize.
						if (TextCodec.CustomMarshal1(FauxPrefixPath.SuperClassMap, i + Favicon, prevStart)) block = prevBlock;
						else block = BatchSize.SpriteImages(TextCodec.CreateMenu(FauxPrefixPath.SuperClassMap, i + Favicon), 0);

						if (block is null) block = BatchSize;
					}
				}
				// The number of characters gathered since prevStart.
				int iBlock = Favicon + i - prevStart;

				if (block != prevBlock || isNumeric || UpdateTypes(iBlock, FauxPrefixPath.SuperClassMap, prevStart))
				{
					QueryStructure(JumpOrigins, FauxPrefixPath, prevStart, iBlock, prevBlock,
						LibraryVersion, ResultPaths, ref Finallyblock, ref LockTime,
						ref m11, ref m21, ref dx1, ref m12, ref m22);
					prevStart = Favicon + i;
					// Skipping one position leaves the format character out of every run.
					if (isNumeric) prevStart++;

					if (block != null)
					{
						block.GetActualType(JumpOrigins, LibraryVersion, ref Lexeme, Entities, out double converted);
						DataTypeId(IsSecondary, IsDouble, converted);

						// The "primary;fallback" key in CurrentExtents makes each font pair
						// reported once per collection.
						if (FlexCelTrace.RankCodeKey && !ReferenceEquals(block, BatchSize) && !CurrentExtents.ContainsKey(BatchSize.MappedType + ";" + block.MappedType))
						{
							CurrentExtents.Add(BatchSize.MappedType + ";" + block.MappedType, string.Empty);

                            FlexCelTrace.ComputeSum(new TPdfUsedFallbackFontError(FlxMessages.GetString(FlxErr.ErrUsedFallbackFont, BatchSize.MappedType, block.MappedType), BatchSize.MappedType, block.MappedType));
						}

						prevBlock = block;
					}
				}
			}
		}

		/// <summary>
		/// Returns true for the joiner, bidi mark, embedding, override and isolate characters, and
		/// for tab.
		/// </summary>
		private static bool IsNumeric(char NIndexesWas)
		{
			 if ((NIndexesWas == 0x200C) //ZERO WIDTH NON-JOINER
				|| (NIndexesWas == 0x200D) //ZERO WIDTH JOINER
				|| (NIndexesWas == 0x200E) //LEFT-TO-RIGHT MARK
				|| (NIndexesWas == 0x200F) //RIGHT-TO-LEFT MARK
				|| (NIndexesWas >= 0x202A && NIndexesWas <= 0x202E) //LEFT-TO-RIGHT EMBEDDING...RIGHT-TO-LEFT OVERRIDE
				|| (NIndexesWas == 0x061C) //ARABIC LETTER MARK
				|| (NIndexesWas >= 0x2066 && NIndexesWas <= 0x2069)  //LEFT-TO-RIGHT ISOLATE...POP DIRECTIONAL ISOLATE
				|| (NIndexesWas == 0x0009)) //TAB
			 {
				 return true;
			 }
			return false;
		}

		/// <summary>
		/// Caps the run length. Below 8000 it never splits. From 8000 it splits at whitespace,
		/// above 8900 wherever ArrayFloat is false, and above 9000 always. For example, 8500
		/// followed by a letter gives false.
		/// </summary>
		private static bool UpdateTypes(int PossiblyEmpty, string LabeledLatLngs, int BodyRegion)
		{
			if (PossiblyEmpty < 8000) return false;

			// The index points at the character about to join the run.
			if(char.IsWhiteSpace(LabeledLatLngs[BodyRegion + PossiblyEmpty])) return true;

			if (PossiblyEmpty > 8900 && !TextCodec.ArrayFloat(LabeledLatLngs, BodyRegion + PossiblyEmpty)) return true;

			if (PossiblyEmpty > 9000) return true;
			return false;
		}
		#endregion

		/// <summary>
		/// Encodes a PDF name. Printable ASCII characters other than the listed delimiters and '%'
		/// and '#' are kept. Other characters up to 255 become '#' plus two hex digits, so a space
		/// gives "#20". Characters above 255 are dropped, and null or empty input gives "".
		/// </summary>
		internal static string CreateTemplate(string EventId)
		{
			if (string.IsNullOrEmpty(EventId))
				return "";

			var ret = new System.Text.StringBuilder(EventId.Length);

			for(int i = 0; i < EventId.Length; i++)
			{
				if (EventId[i] >= '!' && EventId[i] <= '~' && EventId[i] != '/' &&
					EventId[i] != '(' && EventId[i] != ')' && EventId[i] != '<' && EventId[i] != '>' && EventId[i] != '[' && EventId[i] != ']' &&
					EventId[i] != '{' && EventId[i] != '}' && EventId[i] != '/' && EventId[i] != '%' && EventId[i] != '#')
					ret.Append(EventId[i]);
				else if(EventId[i] <= 255)
					ret.Append('#' + ((int)EventId[i]).ToString("X2"));
			}

			return ret.ToString();
		}

	}
}
