/*
 * Tags sheet content for PDF structure output and rewrites Khmer text from logical order into
 * display order. MemberType gathers tagged items and table cells. Its LoadMenu emits their content
 * tags through IPdfPageTagger and records each run of ids on a Filenative. Filenative.TestMonOnly
 * then adds the sheet's structure tag, with those runs and its DestType's ids as children.
 * DataStrategy.OnFocusItem cuts text into syllables with a state table, reorders each syllable's
 * code points, and returns two feature lists. PathPrepender pairs a ushort code with an
 * MvxCommand.
 */
#pragma warning disable 1591
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf
{

	internal class DocumentType
	{
		#region Public Methods
		/// <summary>
		/// Maps HexInteger to the role "Chart" and every other value to "Figure"; StoreColor uses
		/// it to name each item's tag.
		/// </summary>
		public static string ReadBlob(RecordedEvent StructType)
		{
			switch (StructType)
			{
				case RecordedEvent.HexInteger:
					return "Chart";
                    
				default:
					return "Figure";
			}
		}
		#endregion

		/// <summary>
		/// AnsiClass becomes the third argument of AddContentTag in LoadMenu, and HeaderNames
		/// becomes the last one.
		/// </summary>
		public readonly int AnsiClass;
		public readonly string HeaderNames;
		public readonly RecordedEvent EndObject;
		public DocumentType(int StructAnsiClass, string Lang, RecordedEvent StructType)
		{
			AnsiClass = StructAnsiClass;
			HeaderNames = Lang;
			EndObject = StructType;
		}

		/// <summary>
		/// Computed from EndObject on every read, not cached.
		/// </summary>
		public string StoreColor
		{
			get
			{
				return ReadBlob(EndObject);
			}
		}
	}

    internal class MemberType
	{

		#region Private Members
		/// <summary>
		/// Items are tagged by LoadMenu in the order FindImpl added them, with consecutive ids.
		/// </summary>
		private List<DocumentType> GetByOID = new List<DocumentType>();
		/// <summary>
		/// FoundIssues and NoBuffering hold the row and column of the first recorded cell; they
		/// stay -1 until ReOpenDb first runs.
		/// </summary>
		private int FoundIssues = -1;
		private int NoBuffering = -1;
		/// <summary>
		/// ViewedSegment counts recorded cells; HeaderAlign counts cells per row, indexed by row
		/// minus FoundIssues.
		/// </summary>
		private int ViewedSegment;
		private List<int> HeaderAlign = new List<int>();
        #endregion

        #region Internal Methods
        internal void FindImpl(int StructAnsiClass, string Lang, RecordedEvent EndObject)
        {
            GetByOID.Add(new DocumentType(StructAnsiClass, Lang, EndObject));
        }

		/// <summary>
		/// The first call anchors the row and column. Each later call must give a column equal to
		/// the anchor plus the cells already recorded, so columns are consecutive in call order,
		/// and its row may not be above the anchor row. Example: calls (Row 5, Col 10) then (Row 7,
		/// Col 11) leave HeaderAlign as [1, 0, 1].
		/// </summary>
		internal void ReOpenDb(int Row, int InRow, int Col)
		{
			if (ViewedSegment == 0)
			{
				NoBuffering = Col;
				FoundIssues = Row;
			}
			else
			{
				if (NoBuffering + ViewedSegment != Col) 
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
				if (Row < FoundIssues) 
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
			}

			ViewedSegment++;
			// Pads with zeros so the index Row - FoundIssues exists; skipped rows keep a count of
			// 0.
			for (int i = HeaderAlign.Count; i <= Row - FoundIssues; i++) HeaderAlign.Add(0);
			HeaderAlign[Row - FoundIssues]++;
		}

        /// <summary>
        /// Table cells are tagged only when the Filenative has a DestType. Cells take ids from a
        /// run of ViewedSegment ids, walked row by row. RowCount runs across all rows, so cell ids
        /// and columns stay consecutive in recording order. The item tags follow, and their id run
        /// is stored as an AttachCommand for TestMonOnly to list.
        /// </summary>
        internal void LoadMenu(Filenative TestResult, IPdfPageTagger AutoDetect)
        {
            if (TestResult.IsMethodOwned)
            {
                int RowGroupId = AutoDetect.GetObjectIds(ViewedSegment);

                int RowCount = 0;
                for (int i = 0; i < HeaderAlign.Count; i++)
                {
                    // HtmlEncode forwards only rows whose count is nonzero.
                    TestResult.HtmlEncode(RowGroupId + RowCount, FoundIssues + i, HeaderAlign[i]);

                    for (int j = 0; j < HeaderAlign[i]; j++)
                    {
                        AutoDetect.AddContentTag(RowGroupId + RowCount, TestResult.WriteObjectID() + FoundIssues - 1 + i, NoBuffering + RowCount, "TD", null);
                        RowCount++;
                    }
                }
            }

            // With no items this reserves zero ids and still adds an AttachCommand of length 0,
            // which yields no children.
            int StartId = AutoDetect.GetObjectIds(GetByOID.Count);
            for (int i = 0; i < GetByOID.Count; i++)
                AutoDetect.AddContentTag(StartId + i, TestResult.OnCompleted, GetByOID[i].AnsiClass, GetByOID[i].StoreColor, GetByOID[i].HeaderNames);

            TestResult.AddPlugin(new AttachCommand(StartId, GetByOID.Count));
        }
        #endregion
    }

    internal class Filenative
	{
		#region Private Members
        private DestType DeltaLineEnd;
        private TSheetType SearchInfo;
        #endregion

		#region Public Members
		public readonly int OnCompleted;
		public System.Collections.Generic.List<AttachCommand> NewCredentials = new System.Collections.Generic.List<AttachCommand>();
		#endregion

		#region Internal Methods
		/// <summary>
		/// A DestType exists only when CompController is positive. Without it IsMethodOwned is
		/// false and LoadMenu skips the table cells, so it never reaches WriteObjectID.
		/// </summary>
		internal Filenative(int AnswerContext, int CompController, int NotMapped2, int DBNames, int InternalHandle, bool DebugTest, TSheetType ImageHost)
		{
			OnCompleted = AnswerContext;
            SearchInfo = ImageHost;
			if (CompController > 0) DeltaLineEnd = new DestType(CompController, NotMapped2, DBNames, InternalHandle, DebugTest);
		}
        internal void AddPlugin(AttachCommand JsCommand)
        {
            NewCredentials.Add(JsCommand);
        }

        internal void TestMonOnly(int Parent, IPdfTagger MojePrezime)
		{
			// The DestType is handled before the structure tag is added under Parent, with
			// OnCompleted as the tag's own id.
			if (DeltaLineEnd != null) DeltaLineEnd.SetAsIncoming(OnCompleted, MojePrezime);
			MojePrezime.AddStructTag(OnCompleted, Parent, TestEditBlue(), GetDefaultWeb(), null);
		}

		/// <summary>
		/// Maps the sheet type to the role name of the tag; any other type gives "Worksheet".
		/// </summary>
		private string GetDefaultWeb()
		{
			switch (SearchInfo)
			{
				case TSheetType.Chart:
                        return "Chartsheet";

				case TSheetType.Dialog:
						return "Dialogsheet";

				case TSheetType.Macro:
						return "Macrosheet";

				default:
						return "Worksheet";

			}
		}

		/// <summary>
		/// Lazily yields child ids: first IsIndexer ids counting up from ColorDict, then each
		/// AttachCommand's run in the order added. A run with FirstLeft 40 and LastFrameSize 3
		/// yields 40, 41, 42.
		/// </summary>
		private System.Collections.Generic.IEnumerable<int> TestEditBlue()
		{
			if (DeltaLineEnd != null) for (int i = 0; i < DeltaLineEnd.IsIndexer; i++) yield return DeltaLineEnd.ColorDict + i;

			for (int i = 0; i < NewCredentials.Count; i++)
				for (int k = 0; k < NewCredentials[i].LastFrameSize; k++)
					yield return NewCredentials[i].FirstLeft + k;
		}

		internal int WriteObjectID()
		{
			return DeltaLineEnd.IsStruct;
		}

		/// <summary>
		/// Rows with no cells are not passed on, nor is anything when there is no DestType.
		/// </summary>
		internal void HtmlEncode(int ObjectId, int PageNumber, int ImageCount)
		{
			if (ImageCount != 0 && DeltaLineEnd != null) DeltaLineEnd.BlobSeekTest(ObjectId, PageNumber, ImageCount);
		}
		#endregion

		#region Public Properties
		public bool IsMethodOwned
		{
			get 
			{
				return DeltaLineEnd != null;
			}
		}
		#endregion
	}

    internal class DataStrategy
	{
		#region Tables
		#region Coding Table
		/// <summary>
		/// Holds one property value per code point from 0x1780 to 0x17DF, indexed by the character
		/// minus 0x1780. Callers test flag bits in it and take the state-table column from
		/// ClassMask.
		/// </summary>
		private static readonly MethodFactory[] Flash = new MethodFactory[]
		{
			MethodFactory.CurPos, MethodFactory.CurPos, MethodFactory.CurPos, MethodFactory.SizeOrders, MethodFactory.CurPos, 
			MethodFactory.CurPos, MethodFactory.CurPos, MethodFactory.CurPos, MethodFactory.SizeOrders, MethodFactory.CurPos,  
			MethodFactory.CurPos, MethodFactory.CurPos, MethodFactory.CurPos, MethodFactory.SizeOrders, MethodFactory.CurPos, 
			MethodFactory.CurPos, MethodFactory.CurPos, MethodFactory.CurPos, MethodFactory.CurPos, MethodFactory.CurPos, 
			MethodFactory.SizeOrders, MethodFactory.CurPos, MethodFactory.CurPos,	MethodFactory.CurPos, MethodFactory.CurPos, 			
			MethodFactory.SizeOrders, MethodFactory.DockablePane, MethodFactory.CurPos, MethodFactory.CurPos, MethodFactory.CurPos, 
			MethodFactory.SizeOrders, MethodFactory.SizeOrders, MethodFactory.CurPos, MethodFactory.SizeOrders,	MethodFactory.CurPos, 			
			MethodFactory.CurPos, MethodFactory.CurPos, MethodFactory.CurPos, MethodFactory.CurPos, MethodFactory.CurPos,
			MethodFactory.CurPos, MethodFactory.CurPos, MethodFactory.CurPos, MethodFactory.CurPos, MethodFactory.CurPos, 
			MethodFactory.CurPos, MethodFactory.CurPos, MethodFactory.CurPos, MethodFactory.CurPos, MethodFactory.CurPos,
			MethodFactory.CurPos, MethodFactory.CurPos, MethodFactory.DesaturateOp, MethodFactory.DesaturateOp, MethodFactory.DesaturateOp, 
			MethodFactory.Flattener, MethodFactory.Flattener, MethodFactory.Flattener, MethodFactory.Flattener, MethodFactory.Argument, 
			MethodFactory.Argument, MethodFactory.Argument, MethodFactory.Deflate, MethodFactory.EndOfArray, MethodFactory.EndOfArray,
			MethodFactory.MaxChars, MethodFactory.MaxChars, MethodFactory.MaxChars, MethodFactory.EndOfArray, MethodFactory.EndOfArray,		
			MethodFactory.Reordering, MethodFactory.MaxRetries, MethodFactory.MaxRetries, MethodFactory.Accept, MethodFactory.Accept, 				
			MethodFactory.Reordering, MethodFactory.TypeInference2, MethodFactory.Reordering, MethodFactory.Reordering, MethodFactory.Reordering,
			MethodFactory.Reordering, MethodFactory.Reordering, MethodFactory.BoolObjN, MethodFactory.Reordering, MethodFactory.UsingScope,
			MethodFactory.UsingScope, MethodFactory.UsingScope, MethodFactory.UsingScope, MethodFactory.UsingScope, MethodFactory.UsingScope,	
			MethodFactory.UsingScope, MethodFactory.UsingScope, MethodFactory.UsingScope, MethodFactory.Reordering, MethodFactory.UsingScope, MethodFactory.UsingScope
		};
        #endregion

        #region Shaping Table
        /// <summary>
        /// Transition table for syllable splitting. The row is the current state, starting at 0,
        /// and the column is the class from ClassMask. A value of -1 ends the syllable before the
        /// current character. Row 0 holds no -1, so every syllable takes at least one character.
        /// </summary>
        private static readonly sbyte[][] SutProvider = new sbyte[][]
		{
			new sbyte[]      {  1,  2,  2,  2,  1,  1,  1,  6,  1,  1,  1,  2 },
			new sbyte[]      { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 },
			new sbyte[]      { -1, -1, -1, -1,  3,  4,  5,  6, 16, 17,  1, -1 },
			new sbyte[]      { -1, -1, -1, -1, -1,  4, -1, -1, 16, -1, -1, -1 },
			new sbyte[]      { -1, -1, -1, -1, 15, -1, -1,  6, 16, 17,  1, 14 },
			new sbyte[]      { -1, -1, -1, -1, -1, -1, -1, -1, 20, -1,  1, -1 },
			new sbyte[]      { -1,  7,  8,  9, -1, -1, -1, -1, -1, -1, -1, -1 },
			new sbyte[]      { -1, -1, -1, -1, 12, 13, -1, 10, 16, 17,  1, 14 },
			new sbyte[]      { -1, -1, -1, -1, 12, 13, -1, 10, 16, 17,  1, 14 },
			new sbyte[]      { -1, -1, -1, -1, 12, 13, -1, 10, 16, 17,  1, 14 },
			new sbyte[]      { -1, 11, 11, 11, -1, -1, -1, -1, -1, -1, -1, -1 },
			new sbyte[]      { -1, -1, -1, -1, 15, -1, -1, -1, 16, 17,  1, 14 },
			new sbyte[]      { -1, -1, -1, -1, -1, 13, -1, -1, 16, -1, -1, -1 },
			new sbyte[]      { -1, -1, -1, -1, 15, -1, -1, -1, 16, 17,  1, 14 },
			new sbyte[]      { -1, -1, -1, -1, -1, -1, -1, -1, 16, -1, -1, -1 },
			new sbyte[]      { -1, -1, -1, -1, -1, -1, -1, -1, 16, -1, -1, -1 },
			new sbyte[]      { -1, -1, -1, -1, -1, -1, -1, -1, -1, 17,  1, 18 },
			new sbyte[]      { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1,  1, 18 },
			new sbyte[]      { -1, -1, -1, -1, -1, -1, -1, 19, -1, -1, -1, -1 },
			new sbyte[]      { -1,  1, -1,  1, -1, -1, -1, -1, -1, -1, -1, -1 },
			new sbyte[]      { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1,  1, -1 }
		};

		#endregion
		#endregion

		#region Private Methods
		/// <summary>
		/// Both joiner marks are special-cased, and characters outside the table range get
		/// UsingScope.
		/// </summary>
		private static MethodFactory TestTwoMaxKeys(char pChar)
		{
			if (pChar == 0x200D)
			{
				return MethodFactory.ZeroWidthJoinMark;
			}
			else if (pChar == 0x200C)
			{
				return MethodFactory.ZeroWidthNonJoinMark;
			}
			else
			{
				if (pChar < 0x1780 || pChar > 0x17DF)
					return MethodFactory.UsingScope; //nothing else defined in khmer unicode table. 

				return Flash[pChar - 0x1780];
			}
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Runs the state table from index rotation and returns the index just past the syllable,
		/// or nRotation if the text ends first. Example: from state 0, class 8 moves to state 1,
		/// whose row is all -1. So a class-8 character forms a one-character syllable and the
		/// result is rotation + 1. pbHasCoeng is set from the first character only.
		/// </summary>
		private static int CreateForTest(string pageImpressions, int rotation, int nRotation, out bool pbHasCoeng)
		{
			int read = rotation;
			int state = 0;
			int first = rotation;
			pbHasCoeng = false;

			for (; first < nRotation; first++)
			{
				MethodFactory charProps = TestTwoMaxKeys(pageImpressions[read]);
				
				if (first == rotation)
				{
					pbHasCoeng = charProps > 0 && (charProps & MethodFactory.ConsonantFlag) == 0; 
				}

				state = SutProvider[state][(int)(charProps & MethodFactory.ClassMask)];
				if (state < 0)
					break;

				read++;
			}

			return first;
		}

		/// <summary>
		/// Rebuilds one syllable in display order and appends it to FdAssembly. The first loop
		/// stops at the first split or pre-base vowel and emits it up front, a split vowel as
		/// 0x17C1. It also notes a coeng followed by a Consonant2-class character, as seen before
		/// that stop. That pair goes out next, then the dotted circle if the syllable's first
		/// character needs one. The rest follows in logical order.
		/// </summary>
		private static bool GetLines5(ref TabTextElement t)
		{
			int nCodes = 0;
			int lastSafe = t.Delete3.ReadQuery + t.Delete3.BinFolder;
			ushort[] codes = new ushort[16]; //the longer conjuncts have a max of 13 characters
            byte[] ligature = new byte[16];

			// The 13-character cap leaves room in the 16-entry buffers for the extra codes this
			// method adds, such as the dotted circle.
			if (t.Delete3.BinFolder > 13) throw new System.Exception("Invalid length in Khmer text");
			int beforeLastSafe = -1;
			for (int i = t.Delete3.ReadQuery; i < lastSafe; i++)
			{
				MethodFactory charProps = TestTwoMaxKeys(t.HasWarned[i]);
				if ((charProps & MethodFactory.SplitVowel) != 0)
				{
					codes[nCodes] = 0x17C1;
					ligature[nCodes] = 2;
					nCodes++;
					break;

				}
				else if ((charProps & MethodFactory.PosBefore) != 0)
				{
					codes[nCodes] = t.HasWarned[i];
					ligature[nCodes] = 2;
					nCodes++;
					break;

				}
				else if ((charProps & MethodFactory.Coeng) != 0 && i + 1 < lastSafe && (TestTwoMaxKeys(t.HasWarned[i+1]) & MethodFactory.ClassMask) == MethodFactory.Consonant2)
				{
					beforeLastSafe = i;
				}
			}

			if (beforeLastSafe > -1)
			{
				codes[nCodes] = 0x17D2; //Coeng
				ligature[nCodes] = 2;
				nCodes++;

				codes[nCodes] = 0x179A; //Ro
				ligature[nCodes] = 2;
				nCodes++;

			}

			if ((TestTwoMaxKeys(t.HasWarned[t.Delete3.ReadQuery]) & MethodFactory.DottedCircle) != 0)
			{
				//Add dotted circle codepoint
				const ushort circle = 0x25CC;
				codes[nCodes] = circle;
				nCodes++;
			}

			for (int i = t.Delete3.ReadQuery; i < lastSafe; i++)
			{
				char ch = t.HasWarned[i];
				MethodFactory charProps = TestTwoMaxKeys(ch);
				if ((charProps & MethodFactory.PosBefore) == 0)
				{
					// The loop's own increment plus this i++ skip both the coeng and the consonant
					// already emitted before the base.
					if (i == beforeLastSafe){ i++; continue; } // skip coeng ro

					switch (charProps & MethodFactory.PosMask)
					{
						case MethodFactory.PosAbove:
							codes[nCodes] = ch;
							ligature[nCodes] = 1;
							nCodes++;
							break;

						case MethodFactory.PosAfter:
							codes[nCodes] = ch;
							ligature[nCodes] = 4;
							nCodes++;
							break;

						case MethodFactory.PosBelow:
							codes[nCodes] = ch;
							ligature[nCodes] = 8;
							nCodes++;
							break;

						default:
							Concat(t, ref nCodes, lastSafe, codes, ligature, 4, 8, ref i, ch, charProps);
							break;
					}
				}
			}
			// Only the code points are appended; ligature keeps a position value per code without
			// being written out.
			for (int i = 0; i < nCodes; i++)
				t.FdAssembly.Append((char)codes[i]);

			return true;
		}

        /// <summary>
        /// Emits a default-position character through the shared buffers. A coeng with a following
        /// character goes out as a pair with one ligature value: IfElif if the next character is
        /// Consonant3 class, otherwise defaultLigature. The pair moves i past the consonant. In the
        /// shifter branches ch is emitted once either way; they differ only in whether a ligature
        /// value is set. The last shifter branch and the default branch leave it at the array's
        /// zero.
        /// </summary>
        private static void Concat(TabTextElement t, ref int nCodes, int lastSafe, ushort[] codes, byte[] ligature, byte IfElif, byte defaultLigature, ref int i, char ch, MethodFactory charProps)
        {
            if ((charProps & MethodFactory.Coeng) != 0 && i + 1 < lastSafe)
            {
                byte thisLigature = (TestTwoMaxKeys(t.HasWarned[i + 1]) & MethodFactory.ClassMask) == MethodFactory.Consonant3 ? IfElif : defaultLigature;

                codes[nCodes] = ch;
                ligature[nCodes] = thisLigature;
                nCodes++;

                // i is passed by ref, so the caller's loop resumes after the consonant just
                // consumed.
                i++; ch = t.HasWarned[i];

                codes[nCodes] = ch;
                ligature[nCodes] = thisLigature;
                nCodes++;
            }
            else
            if ((charProps & MethodFactory.Shifter) != 0 && i + 1 < lastSafe)
            {
                if ((TestTwoMaxKeys(t.HasWarned[i + 1]) & MethodFactory.AboveVowel) != 0)
                {
                    codes[nCodes] = ch;
                    ligature[nCodes] = defaultLigature;
                    nCodes++;
                }
                else if (i + 2 < lastSafe && t.HasWarned[i + 1] == 0x17B6 && t.HasWarned[i + 2] == 0x17C6)
                {
                    codes[nCodes] = ch;
                    ligature[nCodes] = defaultLigature;
                    nCodes++;
                }
                else
                    if (i + 3 < lastSafe && (TestTwoMaxKeys(t.HasWarned[i + 3]) & MethodFactory.AboveVowel) != 0)
                    {
                        codes[nCodes] = ch;
                        ligature[nCodes] = defaultLigature;
                        nCodes++;
                    }
                    else if (i + 4 < lastSafe && t.HasWarned[i + 3] == 0x17B6 && t.HasWarned[i + 4] == 0x17C6)
                    {
                        codes[nCodes] = ch;
                        ligature[nCodes] = defaultLigature;
                        nCodes++;
                    }

                    else
                    {
                        codes[nCodes] = ch;
                        nCodes++;
                    }

            }
            else
            {
                //Default.
                codes[nCodes] = ch;
                nCodes++;
            }
        }

        /// <summary>
        /// The end index is fixed before the loop, so setting ti.Delete3 for each syllable does not
        /// move the bounds of the scan. For syllables at indices 0–2 and 3–4, GetLines5 is called
        /// with (ReadQuery 0, BinFolder 3), then (3, 2).
        /// </summary>
        private static bool AppendVDir(TabTextElement t)
		{
			TabTextElement ti = t; //takes a copy

			int read = t.Delete3.ReadQuery;
			{
				int nRotation = read + t.Delete3.BinFolder;
				for (; read < nRotation; )
				{
					bool includesCoeng;
					int first = CreateForTest(t.HasWarned, read, nRotation, out includesCoeng);

					ti.Delete3.ReadQuery = read;
					ti.Delete3.BinFolder = first - read;

					// GetLines5 throws rather than returning false when a syllable is longer than
					// 13 characters; the exception passes through to the caller.
					if (!GetLines5(ref ti)) 
                        return false;
					
                    read = first;
				}
			}
			return true;
		}
		#endregion

		#region Features
		/// <summary>
		/// Each call builds a new array, so callers can keep or change the result without affecting
		/// later calls.
		/// </summary>
		private static SocketArgsPool[] FormatCommas()
		{
			return new SocketArgsPool[]{SocketArgsPool.JavaScript, SocketArgsPool.LastPaletteDir, SocketArgsPool.EndOfLine, 
										SocketArgsPool.AdditionalArgs, SocketArgsPool.DecimalFloat, SocketArgsPool.Mta2sta,
										SocketArgsPool.Factor, SocketArgsPool.FlagStatic, SocketArgsPool.OpenIdLogin1, 
										SocketArgsPool.BracketRegex, SocketArgsPool.AllowNull, SocketArgsPool.OuterTryCount, 
										SocketArgsPool.Categories, SocketArgsPool.MethodPtr, SocketArgsPool.DeleteFile, SocketArgsPool.ReturnValues
            };
        }

		private static SocketArgsPool[] OverloadName()
		{
			return new SocketArgsPool[]{SocketArgsPool.MinPageSize, SocketArgsPool.StatePaused, SocketArgsPool.UMINUS, 
										SocketArgsPool.Ellipsized, SocketArgsPool.RegisterSingle, SocketArgsPool.IconRect, 
										SocketArgsPool.ImageHeight
            };
        }

        #endregion

        #region Public Methods
		/// <summary>
		/// Both out arrays stay null unless reshaping succeeds. BinFolder covers the whole string,
		/// and ReadQuery keeps the value a new TabTextElement gives it.
		/// </summary>
		internal static string OnFocusItem(string pageImpressions, out SocketArgsPool[] paDestructiveCases, out SocketArgsPool[] paFSegm)
		{
			paDestructiveCases = null;
			paFSegm = null;

			TabTextElement t = new TabTextElement();
			t.HasWarned = pageImpressions;
			t.FdAssembly = new StringBuilder(pageImpressions.Length);
			t.Delete3.BinFolder = pageImpressions.Length;

			if (!AppendVDir(t)) return pageImpressions; //error

			paFSegm = FormatCommas();
			paDestructiveCases = OverloadName();
			return t.FdAssembly.ToString();
		}

		/// <summary>
		/// Covers the same range that has entries in the property table, so true means the
		/// character has a specific entry there.
		/// </summary>
		public static bool ErrorInImport2(char cChar)
		{
			if (cChar >= 0x1780 && cChar <= 0x17DF)
				return true;
			else 
                return false;
		}
		#endregion
    }

    internal struct PathPrepender
	{
		public ushort Writing;
        public MvxCommand PreActions;

		/// <summary>
		/// This overload wraps the int in a new MvxCommand; the other stores the given MvxCommand
		/// as is.
		/// </summary>
		public PathPrepender(ushort sqlCode, int okAdd)
		{
			Writing = sqlCode;
            PreActions = new MvxCommand(okAdd);
		}

		public PathPrepender(ushort sqlCode, MvxCommand okAdd)
		{
			Writing = sqlCode;
			PreActions = okAdd;
		}

	}
}
#pragma warning restore 1591
