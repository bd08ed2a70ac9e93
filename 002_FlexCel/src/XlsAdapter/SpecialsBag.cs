/*
 * Maps positions 0..InnerRule to items through a list of ranges, each running from CommentParser
 * to NativeMD5Hash inclusive, sorted by start and never overlapping. TestSafeMode stores a range,
 * trimming or splitting whatever it covers and merging with neighbours that GetPinvokeMap accepts.
 * The other methods build on it and on GetValue, which cuts a span out of one range, to clear,
 * delete, insert, copy and move positions. Items are duplicated through TestRename whenever part
 * of a range must change on its own.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A sorted list of non overlapping ranges of values, from 0 up to a maximum.<br/>
	/// Values not covered by any range have no item assigned.
	/// </summary>
	internal class SpecialsBag<T> where T : OpenIdChannel, new()
	{
		private List<T> ThisName;
		/// <summary>
		/// Highest position; TestSafeMode clips new ranges to it.
		/// </summary>
		private int InnerRule;

		/// <summary>
		/// Creates a new empty list.
		/// </summary>
		public SpecialsBag(int StringB)
		{
			InnerRule = StringB;
			ThisName = new List<T>();
		}

		/// <summary>
		/// Binary search on range starts: returns the index of a range starting exactly at the
		/// value, or the complement of the position where such a range would go.
		/// </summary>
		private int AssertionInfo(int SkipFrames)
		{
			//Binary search
			int Min = 0;
			int Max = ThisName.Count - 1;
            while (Min <= Max)
            {
                int Middle = (Min + Max) >> 1;
                int MiddleValue = ThisName[Middle].CommentParser;

                if (MiddleValue < SkipFrames)
                {
                    Min = Middle + 1;
                }
                else if (MiddleValue > SkipFrames)
                {
                    Max = Middle - 1;
                }
                else
                {
                    return Middle;
                }
            }

            return ~Min;
		}

        //Returns the range that contains the value, or null. Headliner gets the index of that range, or of the range before the value.
        internal T CreateTestCase(int NoWildcardUri, out int Headliner)
        {
            Headliner = 0;
            if (NoWildcardUri < 0 || NoWildcardUri > InnerRule) return default(T);

            Headliner = AssertionInfo(NoWildcardUri);
            if (Headliner >= 0) return ThisName[Headliner];
            // No range starts at the value, so the candidate is the last range starting before it.
            // With ranges 2..5 and 9..12, value 7 gives index 0 and null, and value 1 gives index
            // -1.
            Headliner = ~Headliner - 1;

            if (Headliner >= 0 && Headliner < ThisName.Count && ThisName[Headliner].CommentParser <= NoWildcardUri && 
								   ThisName[Headliner].NativeMD5Hash >= NoWildcardUri) return ThisName[Headliner];

            return default(T);
        }

        #region Set Item
        /// <summary>
        /// Sets a range of values in the array.<br />
        /// </summary>
        /// <param name="KindName">The vaule to set in the array.</param>
        internal void TestSafeMode(T KindName)
        {
            #region Validations
            if (KindName.CommentParser < 0) KindName.CommentParser = 0;
            if (KindName.NativeMD5Hash > InnerRule) KindName.NativeMD5Hash = InnerRule;
            #endregion

            int Index;
            T Where = CreateTestCase(KindName.CommentParser, out Index);

	        // Looks back for a range ending right before the new start that GetPinvokeMap accepts,
	        // so the two can be joined instead of stored side by side.
	        if (Index >= 0 && ThisName[Index].NativeMD5Hash == KindName.CommentParser - 1 && ThisName[Index].GetPinvokeMap(KindName))
    	        Where = ThisName[Index];
        	
    	    if (Index >= 1 && ThisName[Index - 1].NativeMD5Hash == KindName.CommentParser - 1 && ThisName[Index - 1].GetPinvokeMap(KindName))
        	{
                Index--;
                Where = ThisName[Index];
			}

            // Joining keeps the existing object and only moves its end; otherwise the covered part
            // of the found range is cut out and the new range is inserted after what is left of
            // it.
            if (KindName.GetPinvokeMap(Where))
            {
                Where.NativeMD5Hash = Math.Max(Where.NativeMD5Hash, KindName.NativeMD5Hash);
                KindName = Where;
            }
            else
            {
                if (Where != null) GetValue(Where, ref Index, KindName.CommentParser, KindName.NativeMD5Hash);
                Index++;
                ThisName.Insert(Index, KindName);
            }

            // Ranges after the stored one are removed when fully covered, merged when accepted and
            // touching, or have their start moved past the new end; the first range out of reach
            // ends the loop.
            int Key = Index + 1;
            //Now remove any overlapping ranges.
            while (Key < ThisName.Count)
            {
                if (ThisName[Key].NativeMD5Hash <= KindName.NativeMD5Hash) ThisName.RemoveAt(Key);
                else
                {
                    if (ThisName[Key].CommentParser > KindName.NativeMD5Hash + 1) break;

                    if (ThisName[Key].GetPinvokeMap(KindName))
                    {
                        KindName.NativeMD5Hash = ThisName[Key].NativeMD5Hash;
                        ThisName.RemoveAt(Key);
                        break;
                    }

                    ThisName[Key].CommentParser = KindName.NativeMD5Hash + 1;
                    if (ThisName[Key].NativeMD5Hash < ThisName[Key].CommentParser) ThisName.RemoveAt(Key);
                    break;
                }

            }
        }
        #endregion

        #region GetItem

        internal T MarkErrorLines(int OPIdentifier)
		{
			int Index;
			return CreateTestCase(OPIdentifier, out Index);
		}

        internal T TestAddressOf(int ArrowVisible)
        {
            return ThisName[ArrowVisible];
        }
        #endregion
	
		/// <summary>
		/// Removes all the ranges.
		/// </summary>

		internal void ImportType()
		{
			ThisName.Clear();
		}

        internal void OnDragEnter(int OptionIndex, int IsPublic)
        {
            // Deletes IsPublic positions starting at OptionIndex, so the last deleted position is
            // OptionIndex + IsPublic - 1.
            OnDragEnter2(OptionIndex, OptionIndex + IsPublic - 1);
        }

	    private void OnDragEnter2(int OptionIndex, int ShowPlus)
        {
            int Index;
            T Where = CreateTestCase(OptionIndex, out Index);

            if (Where != null) GetValue(Where, ref Index, OptionIndex, ShowPlus);

            // Ranges ending inside the deleted block are counted here and, being sorted, removed
            // together after the loop; later ranges shift left by the block length, clamped so
            // none starts before OptionIndex. Starts above InnerRule and ends at or above
            // InnerRule - 1 are not shifted.
            int D = 0;
            for (int i = Index + 1; i < ThisName.Count; i++)
            {
                if (ThisName[i].NativeMD5Hash <= ShowPlus) D++;
                else
                {

                    if (ThisName[i].CommentParser <= InnerRule)
                        ThisName[i].CommentParser -= ShowPlus - OptionIndex + 1;
                    if (ThisName[i].CommentParser < OptionIndex) ThisName[i].CommentParser = OptionIndex;

                    if (ThisName[i].NativeMD5Hash < InnerRule - 1) ThisName[i].NativeMD5Hash -= ShowPlus - OptionIndex + 1;

                }
            }

            if (D > 0) ThisName.RemoveRange(Index + 1, D);

            // Joins the ranges on both sides of the deleted block when they now touch: with 2..10
            // and positions 4..6 deleted, GetValue leaves 2..3 and 7..10, the shift makes 4..7,
            // and an accepted join gives 2..7.
            if (Index >= 0 && Index + 1 < ThisName.Count &&
                ThisName[Index].NativeMD5Hash + 1 == ThisName[Index + 1].CommentParser &&
                ThisName[Index].GetPinvokeMap(ThisName[Index + 1]))
            {
                ThisName[Index].NativeMD5Hash = ThisName[Index + 1].NativeMD5Hash;
                ThisName.RemoveAt(Index + 1);
            }
        }

        /// <summary>
        /// Opens PathExample empty positions at ExternToken: a range spanning it is split so its
        /// upper part moves, and every later range shifts up. With 2..10 and 3 positions opened at
        /// 5, the result is 2..4 and 8..13.
        /// </summary>
        internal void AssertRegister(int ExternToken, int PathExample)
        {
            int Index;
            T Where = CreateTestCase(ExternToken, out Index);

            if (Where != null)
            {
                if (Where.CommentParser < ExternToken)
                {
                    T New = (T)Where.TestRename();
                    New.CommentParser = ExternToken;
                    ThisName.Insert(Index + 1, New);
                    Where.NativeMD5Hash = ExternToken - 1;
                }
                else
                    Index--;
            }

            for (int i = ThisName.Count - 1; i > Index; i--)
            {
                ThisName[i].CommentParser += PathExample;
                ThisName[i].NativeMD5Hash += PathExample;
            }
        }


    	#region ConstIterator
    	internal int IListProperty
    	{
    		get
    		{
    			return ThisName.Count;
    		}
    	}

        //Appends copies of all the ranges in the other list.
        internal void ThunkName(SpecialsBag<T> Counter8)
        {
            // Ranges are appended as given, so the list stays sorted only when it is empty or the
            // copies all lie after its last range.
            for (int x = 0; x < Counter8.IListProperty; x++)
            {
                ThisName.Add(( T )Counter8.TestAddressOf(x).TestRename());
            }

        }
    	#endregion

    	#region Search

		//This will go through the entire range, and call the appropiate delegate for each item.
		[SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification="It is a real pain to use Action<TRange<T>, T> or Func instead of delegate definitions.")]
		internal void ReadTableHeap(int RotateCCW, int CounterName, Action<T> ReceivedEvents, Func<int, int, T> IsTypeBuilder)
		{
            // Walks RotateCCW..CounterName in blocks that are either gaps between ranges or pieces
            // of existing ranges clipped to the walk; gaps get an item from IsTypeBuilder, which
            // may return null to leave them empty, and pieces get copies. Each item is passed to
            // ReceivedEvents and then stored.
            int Index;
            T Where = CreateTestCase(RotateCCW, out Index);
			int MinBlock = RotateCCW;
			while (MinBlock <= CounterName)
			{
				int MaxBlock;
				T CurrentTRange;
				if (Where == null)
				{
					if (Index + 1 < IListProperty)
						MaxBlock = Math.Min(ThisName[Index + 1].CommentParser - 1, CounterName); 
					else
						MaxBlock = CounterName;

					CurrentTRange = IsTypeBuilder(MinBlock, MaxBlock);
				}
				else
				{
					MaxBlock = Math.Min(Where.NativeMD5Hash, CounterName);
					CurrentTRange = (T)Where.TestRename();
                    CurrentTRange.CommentParser = MinBlock;
                    CurrentTRange.NativeMD5Hash = MaxBlock;
				}

				if (CurrentTRange != null)
				{
					ReceivedEvents(CurrentTRange);				
					TestSafeMode(CurrentTRange); //This will create the range.

					// Storing may merge or insert ranges, so Index is moved onto the last range
					// starting at or before MinBlock before the walk advances.
					if (Index >= ThisName.Count) Index = ThisName.Count - 1;
					while (Index > 0 && ThisName[Index].CommentParser > MinBlock) Index--;
					while (Index + 1 < ThisName.Count && ThisName[Index + 1].CommentParser <= MinBlock) Index++;
				}
				
				MinBlock = MaxBlock + 1;

				// The next block is a gap unless the following range starts exactly where the walk
				// continues.
				if (Index + 1 >= ThisName.Count || MinBlock < ThisName[Index + 1].CommentParser)
					Where = default(T);
				else
				{
					Index++;
					Where = ThisName[Index];				
				}
			}

		}
	
        /// <summary>
        /// Clears positions CorAppDomain2..ByStreams, leaving them without an item.
        /// </summary>
        internal void ComputeAlpha(int CorAppDomain2, int ByStreams)
        {
            int Index;
            T Where = CreateTestCase(CorAppDomain2, out Index);

            //Step 1 - Copy End if needed.
            if (Where != null) GetValue(Where, ref Index, CorAppDomain2, ByStreams);

            //Step2 - Delete the ranges that end inside the cleared block.
            Index++;
            int D = 0;
            for (int i = Index; i < ThisName.Count; i++)
            {
                if (ThisName[i].NativeMD5Hash > ByStreams) break;
                D++;
            }
            if (D > 0) ThisName.RemoveRange(Index, D);

            //Step3 - Move the start of the next range after the cleared block.
            if (Index >= ThisName.Count) return;

            Where = ThisName[Index];
            if (Where.CommentParser < ByStreams + 1)
                Where.CommentParser = ByStreams + 1;
        }

        /// <summary>
        /// Cuts ExternalTcpIp..CopyMerged out of the range at ObjectId. If the range starts before
        /// the cut, it is trimmed to end before it, a copy keeps any tail, and ObjectId stays on
        /// the trimmed part; otherwise the range loses its head or is removed, and ObjectId steps
        /// back. Either way, new ranges belong at ObjectId + 1. With 2..10 and a cut of 4..6, the
        /// result is 2..3 and 7..10.
        /// </summary>
        private void GetValue(T LogOutput, ref int ObjectId, int ExternalTcpIp, int CopyMerged)
        {
            if (LogOutput.CommentParser < ExternalTcpIp)
            {
                if (LogOutput.NativeMD5Hash > CopyMerged)
                {
                    T New = (T)LogOutput.TestRename();
                    New.CommentParser = CopyMerged + 1;
                    ThisName.Insert(ObjectId + 1, New);
                }
                LogOutput.NativeMD5Hash = ExternalTcpIp - 1;
                return;
            }

            if (LogOutput.NativeMD5Hash > CopyMerged) LogOutput.CommentParser = CopyMerged + 1;
            else
                ThisName.RemoveAt(ObjectId);
            ObjectId--;
        }
	#endregion

	#region Count Based
        /// <summary>
        /// Moves the item at Jobname to HandlerDef as a one-position range, or clears HandlerDef
        /// when Jobname has none, then clears Jobname; a HandlerDef outside 0..InnerRule only
        /// clears the source.
        /// </summary>
        internal void GlobalIsAlias(int Jobname, int HandlerDef)
        {
			T OldInterval= MarkErrorLines(Jobname);
            if (HandlerDef >= 0 && HandlerDef <= InnerRule)
            {
                if (OldInterval==null)
                    ComputeAlpha(HandlerDef, HandlerDef);
                else
                {
    				T ch= (T)OldInterval.TestRename();
                    ch.CommentParser = HandlerDef;
                    ch.NativeMD5Hash = HandlerDef;
                    TestSafeMode(ch);
                }
            }
            ComputeAlpha(Jobname, Jobname);
        }

		/// <summary>
		/// Works like GlobalIsAlias but leaves the source position untouched.
		/// </summary>
		internal void GetMappings(int Claims, int DoubleProperty)
        {
			T OldInterval= MarkErrorLines(Claims);

			if (DoubleProperty >= 0 && DoubleProperty <= InnerRule)
            {
	            if (OldInterval!=null)
				{
					T ch= (T)OldInterval.TestRename();
					ch.CommentParser = DoubleProperty;
					ch.NativeMD5Hash = DoubleProperty;
					TestSafeMode(ch);
				}
				else
					ComputeAlpha(DoubleProperty, DoubleProperty);
            }
        }
	#endregion

	}
}
