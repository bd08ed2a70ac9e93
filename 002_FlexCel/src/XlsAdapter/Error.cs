/*
 * Keeps a list of T entries with a cap on how many are written, and writes them through a
 * JReMatcher. ErrorViewModel specialises it for DockItemStatus entries placed by ImageSep. Lookups
 * go through RemoveHistory, which sorts the list when it may be out of order and then
 * binary-searches with the reusable LockErr probe. Writing runs MainTeardown, then VisitTypeIs or
 * CreateTagSpans, then FixHoleLinkage. Overflow past the cap raises ErrTooManyPageBreaks when
 * IsGenericType is set, and is otherwise only traced and clamped. UpdateValue computes the
 * matching size with the same capping.
 */
using System.Collections.Generic;
using System;
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.XlsAdapter
{
    internal abstract class ExceptionData<T>: SharpTreeView where T: DestinationBar
    {
        protected int Geography;
        protected int AllowMutiple;
        /// <summary>
        /// True only after MarkAsInvalid has sorted the list. TryAddRule and Casting clear it, so
        /// the next search sorts again.
        /// </summary>
        protected bool InvalidMillis = false;

        /// <summary>
        /// ShowError is overwritten by every RemoveHistory call, so it holds nothing meaningful
        /// between searches.
        /// </summary>
        protected T LockErr; //Just to avoid allocations
        protected List<T> MetaReadRoles;
        
        public abstract void Casting(int CurrentSchemas, int UserStateId, int CultureNames, bool SmtpServer);
        internal ExceptionData(int PrefixString)
        {
            Geography = PrefixString;
            MetaReadRoles = new List<T>();
        }

        /// <summary>
        /// The new value may be out of order, so the sorted flag is cleared.
        /// </summary>
        protected void TryAddRule(T IsDocumentType, int TaskIndexes)  
        {
            MetaReadRoles[TaskIndexes] = IsDocumentType;
            InvalidMillis = false;
        }

		internal T this[int OhlohProject] 
        {   
			get { return MetaReadRoles[OhlohProject]; }    
			set { TryAddRule(value, OhlohProject); }  
		}

        public DestinationBar WriteSingle(int ReadOnlyProxy)
        {
            return MetaReadRoles[ReadOnlyProxy];
        }

        public int RemoveLeft(){ return MetaReadRoles.Count;}

        /// <summary>
        /// Count that will actually be written: the list size capped at Geography. Example: with
        /// Geography 1023 and 1500 entries it returns 1023.
        /// </summary>
        public int GetVirtualPath()
        {
            if (MetaReadRoles.Count >= Geography) return Geography;
            return MetaReadRoles.Count;
        }

        public bool InSearch3()
        {
            return MetaReadRoles.Count > Geography;
        }

        internal void HandleAwait()
        {
            MetaReadRoles.Clear();
        }

        internal void MarkAsInvalid()
        {
            MetaReadRoles.Sort();
            InvalidMillis = true;
        }

        /// <summary>
        /// Returns whether the key was found. MinimumValue holds its index, or, when the key is
        /// absent, the bitwise complement of BinarySearch's result, which is the insertion point
        /// that keeps the list ordered. Example: a search that returns ~2 gives position 2.
        /// </summary>
        internal bool RemoveHistory(int SpaRoom3, out int MinimumValue)
        {
            if (!InvalidMillis) MarkAsInvalid();
            LockErr.ShowError = SpaRoom3;
            MinimumValue = MetaReadRoles.BinarySearch(0, MetaReadRoles.Count, LockErr, null);
            bool result = MinimumValue >= 0;
            if (MinimumValue < 0)
            {
                MinimumValue = ~MinimumValue;
            }
            return result;
        }

        /// <summary>
        /// Writes Metrics entries starting at MessageFactory, and writes nothing for zero entries.
        /// The header carries AllowMutiple and a length of 2 + Metrics × CompletionTime, followed
        /// by the count and each entry's bytes.
        /// </summary>
        private void FixHoleLinkage(JReMatcher SystemFlags, CompletionData IsWin32, int MessageFactory, int Metrics)
        {
            if (Metrics > 0)
            {
                MarkAsInvalid();

                int col = Metrics;
                
                SystemFlags.DeserializeId((System.UInt16)AllowMutiple, (System.UInt16)(2 + Metrics * DestinationBar.CompletionTime));
                SystemFlags.TestSQLite10((System.UInt16)col);

                for (int i = MessageFactory; i < MessageFactory + Metrics; i++)
                {
                    SystemFlags.GenericMethod(MetaReadRoles[i].AddPolicy(), DestinationBar.CompletionTime);
                }

            }
        }


        /// <summary>
        /// The base version only sorts and sets the start to -1. Subclasses scan the sorted list to
        /// set a real start and count.
        /// </summary>
        protected virtual void AppendTo(TXlsCellRange AllValues, ref int Subtotal, ref int CreationTime)
        {
            MarkAsInvalid();
            Subtotal = -1;
            return;
        }

        /// <summary>
        /// Returns 0 for no entries, otherwise 6 bytes plus CompletionTime per entry.
        /// </summary>
        internal static long AssertValid(int MINUTES)
        {
            if (MINUTES == 0) return 0;
            return 6 + MINUTES * DestinationBar.CompletionTime;
        }

        internal void MainTeardown(JReMatcher CanSet, CompletionData ParsedName, TXlsCellRange TestMember)
        {
            if (TestMember == null)
                VisitTypeIs(CanSet, ParsedName);
            else
                CreateTagSpans(CanSet, ParsedName, TestMember);
        }

        internal void VisitTypeIs(JReMatcher PaddingLeft, CompletionData HasFiles)
        {
            if (RemoveLeft() > Geography) 
            {
                if (HasFiles.IsGenericType)
                    XlsMessages.ThrowException(XlsErr.ErrTooManyPageBreaks);

				if (FlexCelTrace.Enabled)
				{
                    FlexCelTrace.Write(new TXlsTooManyPageBreaksError(XlsMessages.GetString(XlsErr.ErrTooManyPageBreaks), PaddingLeft.InvalidDSig));
				}
            }

            FixHoleLinkage(PaddingLeft, HasFiles, 0, GetVirtualPath());
        }

        /// <summary>
        /// Unlike VisitTypeIs, the count is clamped here explicitly, because the count from
        /// AppendTo is not capped.
        /// </summary>
        internal void CreateTagSpans(JReMatcher StartYear, CompletionData ContinueToken, TXlsCellRange TestClient)
		{
			int c = 0;
			int r = 0;
			AppendTo(TestClient, ref c, ref r);
			if (r > Geography)
			{
				if (ContinueToken.IsGenericType) XlsMessages.ThrowException(XlsErr.ErrTooManyPageBreaks);
				else r = Geography;

				if (FlexCelTrace.Enabled)
				{
					FlexCelTrace.Write(new TXlsTooManyPageBreaksError(XlsMessages.GetString(XlsErr.ErrTooManyPageBreaks), StartYear.InvalidDSig));
				}
			}

            FixHoleLinkage(StartYear, ContinueToken, c, r);
		}

        /// <summary>
        /// Must match the output of MainTeardown for the same range, so the two methods have to
        /// change together.
        /// </summary>
        internal long UpdateValue(TXlsCellRange CanTransform)
        {
            if (CanTransform == null) return Constantify();
            return GetOuterLeft(CanTransform);
        }

        internal long Constantify()
        {
            return AssertValid(GetVirtualPath());
        }

        internal long GetOuterLeft(TXlsCellRange FormatMessage)
		{
			int c = 0;
			int r = 0;
			AppendTo(FormatMessage, ref c, ref r);
            if (r > Geography) r = Geography;
            return AssertValid(r);
        }
    }

    #region Classes

    internal class ErrorViewModel: ExceptionData<DockItemStatus>
    {
        internal ErrorViewModel()
            : base(1023) 
        {
            AllowMutiple = 27;
            LockErr = new DockItemStatus(0, 0, 0, false, false);
        }

        /// <summary>
        /// Selects the run of entries whose ImageSep lies within Top..Bottom, scanning only the
        /// first GetVirtualPath entries. Example: rows 3, 8 and 12 with Top 5 and Bottom 12 give
        /// start 1 and count 2. A range with no matching entries yields 0 and 0.
        /// </summary>
        protected override void AppendTo(TXlsCellRange NewEventStatus, ref int IsCharSetAuto, ref int DeclaredKeys)
        {
            base.AppendTo(NewEventStatus, ref IsCharSetAuto, ref DeclaredKeys);
            int last = -1;
            for (int i = 0; i < GetVirtualPath(); i++)
            {
                if (IsCharSetAuto < 0)               
                    if (MetaReadRoles[i].ImageSep >= NewEventStatus.Top)                        
                        IsCharSetAuto = i;

                if (MetaReadRoles[i].ImageSep <= NewEventStatus.Bottom)
                    last = i;
            }
            if (IsCharSetAuto >= 0 && last >= 0 && IsCharSetAuto <= last)
            {
                DeclaredKeys = last - IsCharSetAuto + 1;
                return;
            }

            IsCharSetAuto = 0; DeclaredKeys = 0;
        }

        /// <summary>
        /// Inserts each key not already present at its binary-search position, which keeps the
        /// order without another sort.
        /// </summary>
        internal void ParseAsset(TVirtualCellReader SUCCEEDED)
        {
            {
                int idx;
                for (int i = 0; i < SUCCEEDED.HasGet; i++)
                {
                    if (!RemoveHistory(SUCCEEDED.GetEndOfDay(i), out idx))
                        MetaReadRoles.Insert(idx, SUCCEEDED.InitSocket(i));
                }
            }
        }

		internal void SetCursor(int IsAbsoluteUrl, bool DBHost)
        {
            int idx;
            if (!RemoveHistory(IsAbsoluteUrl, out idx))
                MetaReadRoles.Insert(idx, new DockItemStatus(IsAbsoluteUrl, 0, FlxConsts.Max_Columns, false, DBHost));
        }

        public override void Casting(int ThreadId, int SignReturnTo, int IsReadonly, bool TokenStoreData)
        {
            InvalidMillis = false;
            MetaReadRoles.Add(new DockItemStatus(ThreadId, SignReturnTo, IsReadonly, false, TokenStoreData));  
        }

		internal void CheckFindArgs(int SqlFilter)
        {
            int idx;
            if (RemoveHistory(SqlFilter, out idx))
                MetaReadRoles.RemoveAt(idx);
        }

        /// <summary>
        /// An instance that shares this list raises ErrInternal, because adding to the list while
        /// counting it would never end.
        /// </summary>
        internal void EditableTail(ErrorViewModel MenuCategory)
        {
            if (MenuCategory == null) return;
            if (MenuCategory.MetaReadRoles == MetaReadRoles) XlsMessages.ThrowException(XlsErr.ErrInternal);
            for (int i = 0; i < MenuCategory.RemoveLeft(); i++)
            {
                MetaReadRoles.Add(MenuCategory[i].AppendDigit());
            }

        }

        /// <summary>
        /// Shifts ImageSep by PageRanges for every entry from the key's position onward, checked
        /// against FlxConsts.Max_Rows. An entry exactly at the key with SearchMessages set is
        /// skipped.
        /// </summary>
        internal void GetNextSegment(int PageBytes, int PageRanges)
        {
            int ResetEmail;
            RemoveHistory(PageBytes, out ResetEmail);
            if (ResetEmail < RemoveLeft() && ResetEmail >= 0 && MetaReadRoles[ResetEmail].SearchMessages && MetaReadRoles[ResetEmail].ImageSep == PageBytes) ResetEmail++;
            for (int i = ResetEmail; i < RemoveLeft(); i++) 
            {
                BaseEntity.Create2(ref MetaReadRoles[i].ImageSep, PageRanges, FlxConsts.Max_Rows, XlsErr.ErrTooManyRows);
            }  
        }

        /// <summary>
        /// Removes entries whose ImageSep is below TheTextBox + ImportAction from the key's
        /// position on, and moves the rest back by ImportAction. The loop runs backwards so
        /// RemoveAt does not shift unvisited indices. Example: with ImportAction 3, an entry at
        /// TheTextBox + 1 goes, and one at TheTextBox + 5 becomes TheTextBox + 2.
        /// </summary>
        internal void GetNodeSeq(int TheTextBox, int ImportAction)
        {
            int ResetEmail;
            RemoveHistory(TheTextBox, out ResetEmail);
            if (ResetEmail < RemoveLeft() && ResetEmail >= 0  && MetaReadRoles[ResetEmail].SearchMessages && MetaReadRoles[ResetEmail].ImageSep == TheTextBox) ResetEmail++;
            for (int i = RemoveLeft() - 1; i >= ResetEmail; i--)
            {
                if (MetaReadRoles[i].ImageSep < TheTextBox + ImportAction)
                {
                    MetaReadRoles.RemoveAt(i);
                }
                else
                {
                    DockItemStatus e = MetaReadRoles[i];
                    e.ImageSep = e.ImageSep - ImportAction; 
                }
            }
        }

        internal bool FindLoops(int Maximumspeed)
        {
            int r;
            return RemoveHistory(Maximumspeed, out r);
        }
    }
    #endregion
}
