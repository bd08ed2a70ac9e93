using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
        /// <summary>
        /// Shares identical border formats: the list holds each entry at its index, the dictionary
        /// maps a format to an index, and ImplValues counts how many users each index has.
        /// </summary>
        class AccessorFn
        {
            #region Private Members
            private readonly ActionCall ImplValues;            //the list bellow give us the usage count of an entry.
            private readonly List<TFlxBorders> FLdrs;               //We will use the position to reference the Count array. So, if FList[1] has the xf for IndentedRed, the Count[1] gives the count usage of that element.
            private readonly Dictionary<TFlxBorders, int> OutOfOrder;    //We could use a sorted list or a dictionary to find the elements in the previous list. We use a dictionary to make it faster, and the memory penalty is not big really.
            #endregion

            #region Constructor
            internal AccessorFn()
            {
                FLdrs = new List<TFlxBorders>();
                OutOfOrder = new Dictionary<TFlxBorders, int>();
                ImplValues = new ActionCall();
            }

            /// <summary>
            /// Replaces the format at IdmHandle in place when at most one user holds it; otherwise
            /// it finds or adds a shared entry and drops one use from the old index.
            /// </summary>
            internal int Prefers(int IdmHandle, TFlxBorders IgnoreMirror)
            {
                if (ImplValues[IdmHandle] <= 1)
                {
                    // The dictionary is repointed only if it still maps the old format to this
                    // index, since a duplicate may map it to another index.
                    int Existing;
                    if (OutOfOrder.TryGetValue(FLdrs[IdmHandle], out Existing) && Existing == IdmHandle)
                    {
                        OutOfOrder.Remove(FLdrs[IdmHandle]);
                        OutOfOrder[IgnoreMirror] = IdmHandle;
                    }
                    FLdrs[IdmHandle] = IgnoreMirror;
                    ImplValues[IdmHandle] = 1;
                    return IdmHandle;
                }			        
                int RetVal = RecoverJobs(IgnoreMirror);
                // If the new format lands back on the same index, RecoverJobs already added a use,
                // so no decrement is needed.
                if (RetVal != IdmHandle) ImplValues[IdmHandle]--;
                return RetVal;
            }


            #endregion

            #region Methods

            internal TFlxBorders this[int Index]
            {
                get
                {
                    return FLdrs[Index];
                }
            }

            /// <summary>
            /// Returns the number of distinct custom cell formats in this file.
            /// </summary>
            public int AssertUser
            {
                get {return FLdrs.Count;}
            }

            /// <summary>
            /// Adds a cell format to the xf builder.
            /// </summary>
            /// <param name="ImageSource">An internal XF</param>
            public void InitMainMenu(TFlxBorders ImageSource )
            {
                // Index 0 always holds an empty default format, so the first call ignores its
                // argument.
                if (FLdrs.Count == 0)
                {
                    TFlxBorders Dummy = new TFlxBorders();
                    FLdrs.Add(Dummy);
                    OutOfOrder[Dummy] = FLdrs.Count - 1;
                }
                else
                {
                    FLdrs.Add(ImageSource);
                    OutOfOrder[ImageSource] = FLdrs.Count - 1;
                }
                ImplValues.Add(1);
            }

            /// <summary>
            /// Ads an xf to the xf builder, if it is not already there, and returns the index.
            /// </summary>
            /// <param name="ListItemText">The xf to be added</param>
            /// <returns>The index of the added xf.</returns>
            public int RecoverJobs(TFlxBorders ListItemText)
            {                 
                int Res;
                if (OutOfOrder.TryGetValue(ListItemText, out Res))
                {
                    ImplValues[Res]++;
                    return Res;                    
                }
                // A clone is stored so later changes to the caller's object cannot alter the
                // dictionary key.
                TFlxBorders Cloned = (TFlxBorders)ListItemText.Clone();

                FLdrs.Add(Cloned);
                OutOfOrder[Cloned] = FLdrs.Count - 1;
                ImplValues.Add(1);
                return FLdrs.Count - 1;
            }

            /// <summary>
            /// Maps an index to the first index holding an equal format, moving one use across; 0
            /// and negatives are returned as they are.
            /// </summary>
            internal int TestContrast(int Idx)
            {
                if (Idx <= 0) return Idx; //Normal

                int New;
                if (OutOfOrder.TryGetValue(FLdrs[Idx], out New))
                {
                    if (New == Idx) return Idx;
                    if (ImplValues[Idx] > 0) ImplValues[Idx]--;
                    ImplValues[New]++;
                    return New;
                }

                return Idx;
            }
            #endregion
        }

}
