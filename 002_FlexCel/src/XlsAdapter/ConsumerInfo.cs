using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Same sharing scheme as AccessorFn for fills, but indexes 0 and 1 are reserved for the None
    /// and Gray16 fills.
    /// </summary>
    class ConsumerInfo
    {
        #region Private Members
        private readonly ActionCall TriggerExceed;            //the list bellow give us the usage count of an entry.
        private readonly List<TFlxFillPattern> TaskGroup;               //We will use the position to reference the Count array. So, if FList[1] has the xf for IndentedRed, the Count[1] gives the count usage of that element.
        private readonly Dictionary<TFlxFillPattern, int> Subtotal;    //We could use a sorted list or a dictionary to find the elements in the previous list. We use a dictionary to make it faster, and the memory penalty is not big really.
        #endregion

        #region Constructor
        internal ConsumerInfo()
        {
            TaskGroup = new List<TFlxFillPattern>();
            Subtotal = new Dictionary<TFlxFillPattern, int>();
            TriggerExceed = new ActionCall();
        }

        /// <summary>
        /// Makes sure both reserved fills exist; calling it again adds nothing.
        /// </summary>
        internal void ListBranches()
        {
			if (MemberMaps <= 0) 
			{
				TFlxFillPattern NoF = new TFlxFillPattern();
				NoF.Pattern = TFlxPatternStyle.None;
				PerformHome(NoF);
			}

			if (MemberMaps <= 1) 
			{
				TFlxFillPattern Gray = new TFlxFillPattern();
				Gray.Pattern= TFlxPatternStyle.Gray16;
				PerformHome(Gray);
			}
        }

        internal int ForwardToSkill(int Subtotal4, TFlxFillPattern GetQueues)
        {
			// Index 0 and 1 are never edited in place, even with one user, so the reserved fills
			// stay intact.
			if (TriggerExceed[Subtotal4] <= 1 && Subtotal4 > 1)
			{
				TFlxFillPattern f = TaskGroup[Subtotal4];
				// Removes the old key only if it still points here, since a duplicate fill may own
				// that key.
				int OldIndex;
				if (Subtotal.TryGetValue(f, out OldIndex) && OldIndex == Subtotal4) Subtotal.Remove(f);
				TaskGroup[Subtotal4] = GetQueues;
				Subtotal[GetQueues] = Subtotal4;
				TriggerExceed[Subtotal4] = 1;
				return Subtotal4;
			}
		       
			int RetVal = FromBgra(GetQueues);
			if (RetVal != Subtotal4) TriggerExceed[Subtotal4]--;
			return RetVal;
        }


        #endregion

        #region Methods

        internal TFlxFillPattern this[int Index]
        {
            get
            {
                return TaskGroup[Index];
            }
        }

        /// <summary>
        /// Returns the number of distinct custom cell formats in this file.
        /// </summary>
        public int MemberMaps
        {
            get {return TaskGroup.Count;}
        }

        /// <summary>
        /// Adds a cell format to the xf builder.
        /// </summary>
        /// <param name="InLock">An internal XF</param>
        public void PerformHome(TFlxFillPattern InLock )
        {
            // The first two calls ignore their argument and add the reserved None and Gray16
            // fills.
            if (TaskGroup.Count == 0)
            {
                TFlxFillPattern Dummy = new TFlxFillPattern();
                Dummy.Pattern = TFlxPatternStyle.None;
                TaskGroup.Add(Dummy);
                Subtotal[Dummy] = TaskGroup.Count - 1;
            }
            else if (TaskGroup.Count == 1)
            {
                TFlxFillPattern Gray = new TFlxFillPattern();
                Gray.Pattern= TFlxPatternStyle.Gray16;
                TaskGroup.Add(Gray);
                Subtotal[Gray] = TaskGroup.Count - 1;
            }
			else
            {
                TaskGroup.Add(InLock);
                Subtotal[InLock] = TaskGroup.Count - 1;
            }
            TriggerExceed.Add(1);
        }


        /// <summary>
        /// Ads an xf to the xf builder, if it is not already there, and returns the index.
        /// </summary>
        /// <param name="ThreeSection">The xf to be added</param>
        /// <returns>The index of the added xf.</returns>
        public int FromBgra(TFlxFillPattern ThreeSection)
        {                        
            // A gradient fill must carry its gradient data; one without it is rejected.
            if (ThreeSection.Pattern == TFlxPatternStyle.Gradient && ThreeSection.Gradient == null) XlsMessages.ThrowException(XlsErr.ErrNullGradient);

            int Res;
            if (Subtotal.TryGetValue(ThreeSection, out Res))
            {
                TriggerExceed[Res]++;
                return Res;                    
            }
            // The list stores a clone, but the dictionary key is the caller's object, so changing
            // that object afterwards can break lookups.
            TaskGroup.Add(ThreeSection.Clone());
            Subtotal[ThreeSection] = TaskGroup.Count - 1;
            TriggerExceed.Add(1);
            return TaskGroup.Count - 1;
        }

		internal int SetKeyColumn(int Removed4)
		{
			// Indexes 0 and 1 are the reserved fills and are never remapped.
			if (Removed4 <= 1) return Removed4; //Normal

			int New;
			if (Subtotal.TryGetValue(TaskGroup[Removed4], out New))
			{
				if (New == Removed4) return Removed4;
				if (TriggerExceed[Removed4] > 0) TriggerExceed[Removed4]--;
				TriggerExceed[New]++;
				return New;
			}

			return Removed4;
		}
#endregion
    }
}
