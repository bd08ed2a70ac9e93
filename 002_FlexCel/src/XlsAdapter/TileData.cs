/*
 * Keeps a list of entries with a write limit of DefaultCodecs, sorted lazily and written as one
 * record. Mapping tells whether the list is sorted: setting an entry clears it, and MaybeBox sorts
 * first when needed. PutLCID and WriteToken write or measure the whole list or, through
 * CutToSecond, a cell range.
 */
using System;
using FlexCel.Core;
using System.Collections.Generic;


namespace FlexCel.XlsAdapter
{
	#region XlsoCache
	internal abstract class TileData<T>: MemberRefTable where T : AssignHash
	{
		protected int DefaultCodecs;
        protected int Register;

		protected bool Mapping;
		protected List<T> Assertion;

		public abstract void IndexerSetter(int InvalidDSig, int AllMemberMaps, int PairwiseUnique, bool AssignmentsId);

        protected T ObjectCache = default(T);
		internal TileData(int ItemLayouts)
		{

			DefaultCodecs = ItemLayouts;
			Mapping = false;
			Assertion = new List<T>();
		}

		protected void AddKeyToIndex(T AcceptChanges, int RegisterValue)
		{
			Assertion[RegisterValue] =  AcceptChanges;
			Mapping = false;
		}

		internal T this[int SourceFile]
		{
			get
			{
				return Assertion[SourceFile];
			}
			set
			{
				AddKeyToIndex(value, SourceFile);
			}
		}

		public AssignHash BuildPath(int NameSuffix)
		{
			return (AssignHash)Assertion[NameSuffix];
		}

		public int AsString()
		{
			return Assertion.Count;
		}

		public int GetValue()
		{
			if (Assertion.Count >= DefaultCodecs) return DefaultCodecs;

			return Assertion.Count;
		}

		public bool FindPort()
		{
			return Assertion.Count > DefaultCodecs;
		}

		internal void PrePost()
		{
			Assertion.Clear();
		}
				

		internal void IsEntryPoint()
		{
			Assertion.Sort();
			Mapping = true;
		}

		/// <summary>
		/// ObjectCache serves as the search key. On a miss, BeginRegexType becomes the insertion
		/// point, so a key sorting between the first two entries returns false with index 1.
		/// </summary>
		internal bool MaybeBox(int RequestId, ref int BeginRegexType)
		{
			if (!Mapping) IsEntryPoint();

			ObjectCache.AsBsonArray = RequestId;

			BeginRegexType = Assertion.BinarySearch(0, Assertion.Count, ObjectCache, null);

			bool Result = BeginRegexType >= 0;

			if (BeginRegexType < 0) BeginRegexType = ~BeginRegexType;

			return Result;
		}

		/// <summary>
		/// Sorts, then writes TextBrush entries starting at LineTerminator. The length passed is 2
		/// for the count plus IsReuseSlot bytes per entry, and a count of 0 writes nothing.
		/// </summary>
		private void TestUsername(SomeSettings Mapped, ContinueType FaultedMessage, int LineTerminator, int TextBrush)
		{
			if (TextBrush > 0)
			{
				IsEntryPoint();
			
				int toWriteCount = TextBrush;
				Mapped.DeleteToken((ushort)(Register),
                    (ushort)(sizeof(short) + TextBrush * AssignHash.IsReuseSlot));
				Mapped.TestMax((ushort)toWriteCount);

				for (int i = LineTerminator; i < LineTerminator + TextBrush; i++)
				{
				    Mapped.CheckModifiers(Assertion[i].CommandMode1(), AssignHash.IsReuseSlot);
				}
			}
		}

		/// <summary>
		/// The base version finds nothing in any range, so range writes output no record.
		/// </summary>
		protected virtual void CutToSecond(TXlsCellRange ReorderEvents, ref int FindBy, ref int QuotedValue)
		{
			IsEntryPoint();
			FindBy = -1;
		}

		/// <summary>
		/// 0 when empty; otherwise 6 + n × IsReuseSlot, which is 4 more than the length
		/// TestUsername passes.
		/// </summary>
		internal static long TestZero(int TokenValidator)
		{
			if (TokenValidator == 0) return 0;

			return 6 + TokenValidator * AssignHash.IsReuseSlot;
		}


		internal void PutLCID(SomeSettings SmtpServer, ContinueType QueueEndpoint, TXlsCellRange IndentCaseBody)
		{
			if (IndentCaseBody == null)
			{
				Decorated(SmtpServer, QueueEndpoint);
			}
			else
			{
                MoveCaretDown2(SmtpServer, QueueEndpoint, IndentCaseBody);
			}
			return;
		}


		/// <summary>
		/// Over the limit with MinCount set, EndRemoval reports ErrTooManyPageBreaks. Otherwise
		/// only the first DefaultCodecs sorted entries are written.
		/// </summary>
		internal void Decorated(SomeSettings IsHideBySig, ContinueType TypeNames)
		{
            if (AsString() > DefaultCodecs)
            {
                if (TypeNames.MinCount)
                {
                    LATextReader.EndRemoval(XlsErr.ErrTooManyPageBreaks);
                }

                if (FlexCelTrace.Enabled)
                {
                    FlexCelTrace.WriteNull(new TXlsTooManyPageBreaksError(LATextReader.StartSearch(XlsErr.ErrTooManyPageBreaks), IsHideBySig.AllEndpoints));
                }
            }

			TestUsername(IsHideBySig, TypeNames, 0, GetValue());
		}

        /// <summary>
        /// With MinCount unset, the range count is cut to DefaultCodecs.
        /// </summary>
        internal void MoveCaretDown2(SomeSettings SmtpServer, ContinueType QueueEndpoint, TXlsCellRange IndentCaseBody)
        {
            int lineTerminator = 0;
            int textBrush = 0;

            CutToSecond(IndentCaseBody, ref lineTerminator, ref textBrush);

            if (textBrush > DefaultCodecs)
            {
                if (QueueEndpoint.MinCount)
                {
                    LATextReader.EndRemoval(XlsErr.ErrTooManyPageBreaks);
                }
                else textBrush = DefaultCodecs;

                if (FlexCelTrace.Enabled)
                {
                    FlexCelTrace.WriteNull(new TXlsTooManyPageBreaksError(LATextReader.StartSearch(XlsErr.ErrTooManyPageBreaks), SmtpServer.AllEndpoints));
                }
            }

            TestUsername(SmtpServer, QueueEndpoint, lineTerminator, textBrush);
        }

        /// <summary>
        /// The size counterpart of PutLCID, capping the count in the same way.
        /// </summary>
        internal long WriteToken(TXlsCellRange SchedulerType)
		{
			if (SchedulerType == null) return WriteTableHeap();

		    return Colours(SchedulerType);
		}

        internal long WriteTableHeap()
        {
            return TestZero(GetValue());
        }

        internal long Colours(TXlsCellRange BackgroundFill)
        {
            int index = 0;
            int count = 0;


            CutToSecond(BackgroundFill, ref index, ref count);

            if (count > DefaultCodecs) count = DefaultCodecs;

            return TestZero(count);
        }
    }
	#endregion
}
