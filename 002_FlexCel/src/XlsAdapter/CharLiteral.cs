/*
 * Keeps an ordered list of TreeTraversal entries, each holding an array of MouseHover conditions,
 * and works out which conditions format a given cell. Edits to the list, such as adding, removing,
 * replacing or shifting ranges, only set dirty flags. FilterMessages does the deferred work on its
 * next call: it renumbers priorities, rebuilds the SimpleVariable graph of ranges and drops its
 * cached lookup. It then fetches the conditions covering the request, sorts them by AuthProvider
 * and hands them to Typical, which evaluates and merges them into a format.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Collections;
using System.Resources;

#pragma warning disable 1591

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// List of condition expressions.
	/// </summary>
	internal class CharLiteral
	{
		/// <summary>
		/// Entries in the order they were added or inserted. The indexes passed to DoTest,
		/// OnRestore, ParseNew and ValidateHex are positions in this list, and a removal shifts
		/// every later entry down by one.
		/// </summary>
		private readonly List<TreeTraversal> Queue = new List<TreeTraversal>();

		/// <summary>
		/// The ranges of the conditional formats need to be rebuilt before applying them.
		/// </summary>
		private bool ListName = true;

		///<summary>
		/// The priorities of the conditions need to be renumbered.
		///</summary>
		private bool AppendLink = false;

		/// <summary>
		/// The conditions need to be reevaluated without rebuilding the ranges.
		/// </summary>
		private bool AvailWorkers = true;

		public int CurrentField
		{
			get {return Queue.Count;}
		}

		/// <summary>
		/// AppendLink is not set here, so the remaining priorities are kept as they are even if a
		/// gap appears.
		/// </summary>
		internal void DoTest(int Mention)
		{
			Queue.RemoveAt(Mention);
			ListName = true;
		}

		internal void BindToType()
		{
			Queue.Clear();
			AppendLink = false;
			ListName = true;
			//Don't alter AvailWorkers.
		}




		/// <summary>
		/// A new entry can bring priorities that clash with existing ones, so both the renumbering
		/// and the range rebuild are requested.
		/// </summary>
		internal void CreateMono(TreeTraversal TextProvider)
		{
			Queue.Add(TextProvider);
			AppendLink = true;
			ListName = true;
		}

		public TreeTraversal this[int IsAccepted]
		{
			get
			{return Queue[IsAccepted];}
			
		}

		/// <summary>
		/// Scans the entries from last to first and stops at the first one whose conditions report
		/// true. An empty list gives false.
		/// </summary>
		internal bool Benefits()
		{
			for (int EndIndex = Queue.Count - 1; EndIndex >= 0; EndIndex--)
			{
                if (OnRestore(EndIndex)) return true;
			}

			return false;
		}

		internal bool OnRestore(int CurrentFrame)
		{
			TreeTraversal C = Queue[CurrentFrame];
            for (int i = 0; i < C.CalendarBase.Length; i++)
			{
                if (C.CalendarBase[i].LocateCommand()) return true;
			}

			return false;
		}

		/// <summary>
		/// Does the same scan as OnRestore on one entry, but calls ImportField with NewIntent on
		/// each condition.
		/// </summary>
		internal bool ParseNew(int HttpOnly, bool NewIntent)
		{
			TreeTraversal Changes = Queue[HttpOnly];
            for (int i = 0; i < Changes.CalendarBase.Length; i++)
            {
                if (Changes.CalendarBase[i].ImportField(NewIntent)) return true;
            }

			return false;
		}

        /// <summary>
        /// Conditions registered by OnInlineNone, keyed by RefFinder with case ignored. The field
        /// is null until the first non-empty key arrives and again after JoinTest. If a key is
        /// repeated, the later condition wins.
        /// </summary>
        private Dictionary<string, MouseHover> NSpinOrbitals;
        internal void OnInlineNone(List<MouseHover> HandlerFactory)
        {
            for (int i = 0; i < HandlerFactory.Count; i++)
            {
                String r = HandlerFactory[i].RefFinder;
                if (!string.IsNullOrEmpty(r))
                {
                    if (NSpinOrbitals == null) NSpinOrbitals = new Dictionary<string, MouseHover>(StringComparer.OrdinalIgnoreCase);
                    NSpinOrbitals[r] = HandlerFactory[i];
                }
            }
        }
	
		/// <summary>
		/// Create a conditional format from a list of conditions.
		/// </summary>
		/// <param name="OptionalList">List of conditions.</param>
		internal void Substitute6(bool FieldCount, List<MouseHover> OptionalList, ReadEventsBody InputFile)
		{
			CreateMono(new TreeTraversal(FieldCount, OptionalList.ToArray(), InputFile));
		}
	
		internal void JoinTest()
		{
			NSpinOrbitals = null;
		}

		/// <summary>
		/// A condition whose RefFinder matches a registered one updates that condition through
		/// SetUpdated. The rest, including those with no key, are gathered in order and added to
		/// DefaultToken as one new entry. Example: keys "A", "" and "B", with only "a" registered,
		/// update one condition and create an entry holding the other two.
		/// </summary>
		internal void FixSemicolon(CharLiteral DefaultToken, bool ReqStream, ReadEventsBody Schema, List<MouseHover> TrimWhiteSpace)
		{
			List<MouseHover> ListOfFormats = null;
			for (int i = 0; i < TrimWhiteSpace.Count; i++)
			{
				MouseHover cond = TrimWhiteSpace[i];
                String r = cond.RefFinder;
                if (!string.IsNullOrEmpty(r))
                {
                    MouseHover c;
                    if (NSpinOrbitals != null && NSpinOrbitals.TryGetValue(r, out c)) 
                    {
                        c.SetUpdated(cond);
                    }
                    else
                    {
                        if (ListOfFormats == null) ListOfFormats = new List<MouseHover>(TrimWhiteSpace.Count);
                        ListOfFormats.Add(cond);
                    }
                    continue;
                }

                if (ListOfFormats == null) ListOfFormats = new List<MouseHover>(TrimWhiteSpace.Count);
                ListOfFormats.Add(cond);
			}
			if (ListOfFormats != null) DefaultToken.Substitute6(ReqStream, ListOfFormats, Schema);
		}

		/// <summary>
		/// Adds all ranges from conditions to the end of this collection.
		/// </summary>
		internal void AddPropertyKey(CharLiteral BusinessPhones, CoreTick SetType)
		{
			// Appending this list to itself would never end, because CreateMono grows Queue while
			// the loop rereads CurrentField on every pass.
			if (BusinessPhones == this) XlsMessages.ThrowException(XlsErr.ErrInternal);

			for (int i = 0; i < BusinessPhones.CurrentField; i++)
			{
				CreateMono(BusinessPhones[i].SetNormalColor(SetType));
			}

			// The source's renumber flag overwrites the one CreateMono just set, so appending a
			// list that needs no renumbering clears it.
			AppendLink = BusinessPhones.AppendLink;
			ListName = true;
		}

		/// <summary>
		/// Gives the conditions of all entries strictly increasing AuthProvider values, starting at
		/// 1 or more, in the order left by ProcSym32.MiDarkGreen. Example: priorities 0, 3, 3, 2
		/// become 1, 3, 4, 5. The first value is raised to 1, and each later value is raised to one
		/// more than its predecessor unless it is already larger.
		/// </summary>
		internal void CreateExpando()
		{
			if (!AppendLink) return;

			AppendLink = false;
            List<MouseHover> MatchValue = new List<MouseHover>(Queue.Count);

			for (int i = 0; i < Queue.Count; i++)
			{
                MouseHover[] Cond = Queue[i].CalendarBase;

				if (Cond != null)
				{
					for (int j = 0; j < Cond.Length; j++)
					{
					    MatchValue.Add(Cond[j]);
					}
				}
			}

			ProcSym32.MiDarkGreen(MatchValue);

            if (MatchValue.Count == 0) return;
			if (MatchValue.Count > 0 && MatchValue[0].AuthProvider <= 0) MatchValue[0].AuthProvider = 1;
	
			for (int i = 1; i < MatchValue.Count; i++)
			{
				if (MatchValue[i-1].AuthProvider >= MatchValue[i].AuthProvider) MatchValue[i].AuthProvider = MatchValue[i-1].AuthProvider + 1;
			}
		}

		/// <summary>
		/// Replacing an entry keeps the priority order, so only the range rebuild is requested.
		/// </summary>
		internal void ValidateHex(int CalculatedSize, TreeTraversal ClosingBracket)
		{
            Queue[CalculatedSize] = ClosingBracket;
		    ListName = true;
		}


		internal void ResolveTypeOf(SwitchElement IsFreeOfCharge)
		{
			int NewCondCount = Queue.Count;
			for (int i = 0; i < NewCondCount; i++)
			{
				Queue[i].TestRange(IsFreeOfCharge);
			}
		}

		/// <summary>
		/// Moves every entry through FindMethodNode. For an entry that passes Keypad1 and
		/// RangeChanged while the copy mode is not None, AddPoint decides the path. If the point
		/// lies outside the range, the entry moves with copy mode None. A copy made by
		/// SetNormalColor and MakeParameter is then inserted before it, but only if the copy still
		/// has ranges.
		/// </summary>
		internal void UnpackTask(TXlsCellRange MessageCount, int IsRoot, int DBHost, int AFloat, int DnsSafeHost, TRangeCopyMode Opener, TFlxInsertMode TextLines, CoreTick BaseUri)
		{
			ListName = true;
			
			for (int i = 0; i < CurrentField; i++)
			{
                if (Queue[i].Keypad1() && Opener != TRangeCopyMode.None && Queue[i].RangeChanged(MessageCount))
				{
                    if (AddPoint(MessageCount, IsRoot, DBHost, TextLines))
					{
                        Queue[i].FindMethodNode(MessageCount, IsRoot, DBHost, AFloat, DnsSafeHost, TRangeCopyMode.None, TextLines, BaseUri);
						TreeTraversal CopyCFFormat = Queue[i].SetNormalColor(BaseUri);
                        CopyCFFormat.MakeParameter(MessageCount, IsRoot, DBHost, AFloat, DnsSafeHost);

                        if (CopyCFFormat.AnIEnumerable.Replacement > 0)
                        {
                            // The copy takes index i and pushes the original to i + 1. The
                            // increment skips the original so it is not processed twice.
                            this.Queue.Insert(i, CopyCFFormat);
                            i++;
                            this.AppendLink = true; //Only if we have duplicated a deleted inner format.
                        }
					}
					else
					{
						this.Queue[i].FindMethodNode(MessageCount, IsRoot, DBHost, AFloat, DnsSafeHost, Opener, TextLines, BaseUri);
					}
				}
				else
				{
                    this.Queue[i].FindMethodNode(MessageCount, IsRoot, DBHost, AFloat, DnsSafeHost, Opener, TextLines, BaseUri);
				}
			}
		}

		/// <summary>
		/// Returns false when the point (SpaManiPedi, EmailContent) lies inside TagName, leaving
		/// out the first row for downward shifts and the first column for rightward shifts.
		/// Example: with rows 5 to 10, columns 1 to 3, ShiftRangeDown and the point at row 5,
		/// column 2, the test 5 + 1 &lt;= 5 fails, so the result is true. At row 6 the result is
		/// false.
		/// </summary>
		private bool AddPoint(TXlsCellRange TagName, int SpaManiPedi, int EmailContent, TFlxInsertMode IsElevated)
		{
			int rowOffset = (IsElevated == TFlxInsertMode.ShiftRangeDown || IsElevated == TFlxInsertMode.ShiftRowDown)? 1:0;
			int colOffset = (IsElevated == TFlxInsertMode.ShiftRangeRight || IsElevated == TFlxInsertMode.ShiftColRight)? 1:0;

            if (TagName.Top + rowOffset <= SpaManiPedi && TagName.Bottom >= SpaManiPedi &&
                TagName.Left + colOffset <= EmailContent && TagName.Right >= EmailContent)
				return false;
			else
				return true;

		}

		/// <summary>
		/// Each entry updates itself through Hashed. Entries reported as deleted are dropped, and i
		/// does not advance after a drop because DoTest shifts the next entry into slot i.
		/// </summary>
		internal void GitXdgConfig(TXlsCellRange RequestDate, int ParentFolder, int AsBsonSymbol, CoreTick MaxHistory)
		{
			ListName = true;
			int ConditionalCount = this.CurrentField;
			int i = 0;
			while (i < ConditionalCount)
			{
				bool IsDeleted;
				Queue[i].Hashed(RequestDate, ParentFolder, AsBsonSymbol, MaxHistory, out IsDeleted);
				if (IsDeleted)
				{
					this.DoTest(i);
                    ConditionalCount--;
				}
				else i++;
			}
		}

		internal void ToUInt(TXlsCellRange CreatedDate, int IsInNativeCode, int GroupName, CoreTick IsDocumentType)
		{
			ListName = true;
			for (int i = 0; i < CurrentField; i++)
			{
				this.Queue[i].VisitNewArray(CreatedDate, IsInNativeCode, GroupName, IsDocumentType);
			}
		}
	
		/// <summary>
		/// Only requests reevaluation. FilterMessages acts on it at its next call when no full
		/// rebuild is pending.
		/// </summary>
		internal void Open16()
		{
			AvailWorkers = true;
		}
	
		/// <summary>
		/// Graph from ranges to conditions, built by MatchMethod and queried by FilterMessages
		/// through GetFileContent.
		/// </summary>
		private readonly SimpleVariable<GradientTool> TreeView = new SimpleVariable<GradientTool>();
		/// <summary>
		/// Rebuilds TreeView from scratch. After OnInlineMethod refreshes an entry, each range in
		/// its AnIEnumerable becomes a GradientTool edge that carries the entry's whole condition
		/// array.
		/// </summary>
		internal void MatchMethod(ExcelFile VisualElement, int Effects)
		{
			TreeView.KeywordCompare();
			for (int i = 0; i < Queue.Count; i++)
			{
                Queue[i].OnInlineMethod(VisualElement, Effects);
                for (int j = 0; j < Queue[i].AnIEnumerable.Replacement; j++)
                {
                    ProcessOutput n = Queue[i].AnIEnumerable[j];
                    TreeView.ReadOperand(new GradientTool(n.OldGossip, n.HasNull, n.CreatedMocks, n.ConfigItems, Queue[i].CalendarBase));
                }
			}

		}

		/// <summary>
		/// Reevaluates without rebuilding: only OnInlineMethod runs, and TreeView is left as it is.
		/// </summary>
		private void LastLine(ExcelFile EndpointFilter, int TypeProperty)
		{
			for (int i = 0; i < Queue.Count; i++)
			{
                Queue[i].OnInlineMethod(EndpointFilter, TypeProperty);
			}
		} 
		
		/// <summary>
		/// Evaluates the conditions and returns the format for the first one that applies.
		/// If none applies, returns null.
		/// </summary>
		/// <param name="MediaBlocks">A format with the values that would have been applied if no conditional formats where applied.</param>
		/// <param name="MetricsLevel">Receives the fill format (databar, iconset) if any.</param>
		/// <returns>A format with the values to be applied for the cell, or null if no condition applies.</returns>
		internal TFlxFormat FilterMessages(ExcelFile HasFiles, OpenIdLogin ConcreteType, int IsSuccess, TFlxFormat MediaBlocks, int Existing, int IsPublicAPI, out TDrawingConditionalFormat MetricsLevel)
		{
			MetricsLevel = null;

			if (Queue.Count == 0) return null;
			// A full rebuild also covers reevaluation, so both flags are cleared. The cache is
			// dropped because the graph it came from has been replaced.
			if (ListName)
			{
                HasFiles.RedirectUri = new SimpleNames();
                HasFiles.ZoneNumeric.EscapeTest();
				CreateExpando();
				MatchMethod(HasFiles, IsSuccess);
				PackagingWrite = null;
				StructuredData = null;

				ListName = false;
				AvailWorkers = false;
			} 
			else
			{
				if (AvailWorkers)
				{
                    HasFiles.RedirectUri = new SimpleNames();
                    HasFiles.ZoneNumeric.EscapeTest();
					LastLine(HasFiles, IsSuccess);
				}
				AvailWorkers = false;
			}

			// The cached candidates are reused while the area PackagingWrite from the last lookup
			// still accepts the request. Otherwise the graph is queried again.
			if (PackagingWrite == null || !PackagingWrite.TrueAndFalse(Existing, IsPublicAPI))
			{
				StructuredData = null;
				List<GradientTool> OperationContext = TreeView.GetFileContent(Existing, IsPublicAPI, out PackagingWrite);
				if (PackagingWrite == null) return null;
				if (OperationContext == null) return null;
				StructuredData = ToJson(OperationContext);
            }

            if (StructuredData == null) return null;
			return Typical(ConcreteType, MediaBlocks, HasFiles, IsSuccess, Existing, IsPublicAPI, out MetricsLevel);
		}

		/// <summary>
		/// Sorted candidate conditions for the area in PackagingWrite. The field is null when the
		/// cache is stale or when the last lookup found nothing.
		/// </summary>
		private List<EditActions> StructuredData;
		private ProcessOutput PackagingWrite = null;

		/// <summary>
		/// Creates one EditActions per condition of each GradientTool that PackagingWrite accepts
		/// through TestEq1. The list is then sorted by the condition's AuthProvider, through
		/// EditActions.CompareTo, so lower numbers come first.
		/// </summary>
		private List<EditActions> ToJson(List<GradientTool> TabsToSpaces)
		{
			List<EditActions> VerCounter = new List<EditActions>();
			for (int i = 0; i < TabsToSpaces.Count; i++)
			{
				if (TabsToSpaces[i] != null && TabsToSpaces[i].TextTop != null)
				{
					for (int j = 0; j < TabsToSpaces[i].TextTop.Length; j++)
					{
						if (PackagingWrite.TestEq1(TabsToSpaces[i])) VerCounter.Add(new EditActions(TabsToSpaces[i].OldGossip, TabsToSpaces[i].HasNull, TabsToSpaces[i].CreatedMocks, TabsToSpaces[i].ConfigItems, TabsToSpaces[i].TextTop[j]));
					}
				}
			}

			VerCounter.Sort();
			return VerCounter;
		}
		
		/// <summary>
		/// Evaluates the conditions that were found for the current cell and returns the resulting format.
		/// If none applies, returns null.
		/// </summary>
		/// <param name="QueryOperators">A format with the values that would have been applied if no conditional formats where applied.</param>
		/// <param name="CommitID">Receives the DataBar or IconSet that applies.</param>
		/// <returns>A format with the values to be applied for the cell, or null if no condition applies.</returns>
		internal TFlxFormat Typical(OpenIdLogin Counter6, TFlxFormat QueryOperators, ExcelFile NuSpec, int SmallInteger, int UserErrorIcon, int RequestFormat, out TDrawingConditionalFormat CommitID)
		{
			CommitID = null;

			TFlxFormat Result = null;
			MouseHover[] Applied = new MouseHover[StructuredData.Count];
			int AppliedCount = 0;

			for (int i = 0; i < StructuredData.Count; i++)
			{
				MouseHover cond = StructuredData[i].Deserializers;
                // Candidates arrive in priority order. A match whose DynamicType is set stops the
                // scan, so lower-priority conditions are not collected.
                if (StructuredData[i].TrueAndFalse(UserErrorIcon, RequestFormat) && cond.Passivate(NuSpec, SmallInteger, UserErrorIcon, RequestFormat))
				{
					Applied[AppliedCount] = cond;
					AppliedCount++;
					if (cond.DynamicType) break;
				}
			}

			
			// Applying from the last match back to the first lets higher-priority conditions
			// overwrite what lower ones set. The base format is cloned once, on first need, so
			// QueryOperators is not altered. When only data bars or icon sets match, the result
			// stays null.
			for (int i = AppliedCount - 1; i >= 0; i--)
			{
                switch (Applied[i].Visible)
                {
                    case TConditionalFormatKind.ColorScale:
                        if (Result == null) Result = (TFlxFormat)QueryOperators.Clone();
						Applied[i].ContainsSingle(NuSpec, SmallInteger, UserErrorIcon, RequestFormat, Result);
						break;

					case TConditionalFormatKind.DataBar:
						// Data bars and icon sets leave Result alone, and each call receives the
						// CommitID produced by the previous one.
						CommitID = Applied[i].KillOperation(NuSpec, SmallInteger, UserErrorIcon, RequestFormat, CommitID);
						break;

					case TConditionalFormatKind.IconSet:
						CommitID = Applied[i].PeekChar(NuSpec, SmallInteger, UserErrorIcon, RequestFormat, CommitID);
						break;

					default:
                        if (Result == null) Result = (TFlxFormat)QueryOperators.Clone();
						Applied[i].IsInside(Counter6, Result);
						break;
				}
			}

			return Result;
		}
	}
}
