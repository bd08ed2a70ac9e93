/*
 * Holds a fixed-length array of TBlipTransform items that callers can read by index but cannot
 * replace. Adding an item goes through Add, which builds a new list and leaves the receiver
 * unchanged. Clone and the cloning constructor copy item by item and keep null slots null, while
 * the non-cloning constructor shares the caller's array. Compare orders lists by whether they are
 * null, then by length, then item by item.
 */
using System;

namespace FlexCel.Core
{
    
        public class TBlipTransformList
        {
            /// <summary>
            /// Slots may be null, and the array's length never changes after construction, so only
            /// a new list can have a different length.
            /// </summary>
            private readonly TBlipTransform[] FItems;

            public TBlipTransformList(int listLength)
            {
                // Every slot starts null, and no public member fills them later.
                FItems = new TBlipTransform[listLength];
            }

            internal TBlipTransformList(TBlipTransform[] aItems, bool aClone)
            {
                if (aItems == null) 
                {
                    // A null input gives an empty array rather than a null field, so Length and
                    // the loops see zero items.
                    FItems = Array.Empty<TBlipTransform>(); 
                    return;
                }

                if (aClone)
                {
                    FItems = new TBlipTransform[aItems.Length];
                    for (int i = 0; i < aItems.Length; i++)
                    {
                        if (aItems[i] != null) FItems[i] = aItems[i].Clone();
                    }
                }
                else
                    FItems = aItems;
            }

            public int Length
            {
                get
                {
                    if (FItems == null) return 0;
                    return FItems.Length;
                }
            }

            public TBlipTransform this[int index]
            {
                get { return FItems[index]; }
            }

            public TBlipTransformList Clone()
            {
                if (FItems == null) return new TBlipTransformList(0);
                TBlipTransformList Result = new TBlipTransformList(FItems.Length);
                for (int i = 0; i < FItems.Length; i++)
                {
                    if (FItems[i] != null) Result.FItems[i] = FItems[i].Clone();
                }
                return Result;
            }

            /// <summary>
            /// A null list sorts first, then the shorter list, then the one with the first smaller
            /// item, where a null item sorts before a non-null one. For example, lists of lengths 2
            /// and 3 return -1 before any item is compared.
            /// </summary>
            public static int Compare(TBlipTransformList aBlipTransforms1, TBlipTransformList aBlipTransforms2)
            {
                if (aBlipTransforms1 != null)
                {
                    if (aBlipTransforms2 == null) return 1;
                    int iCompareLength = aBlipTransforms1.Length.CompareTo(aBlipTransforms2.Length);
                    if (iCompareLength != 0) return iCompareLength;
                    for (int i = 0; i < aBlipTransforms1.Length; i++)
                    {
                        if (aBlipTransforms1[i] == null)
                        {
                            if (aBlipTransforms2[i] != null) return -1;
                            continue;
                        }
                        if (aBlipTransforms2[i] == null) return 1;
                        int iBlipTransformEquals = aBlipTransforms1[i].CompareTo(aBlipTransforms2[i]);
                        if (iBlipTransformEquals != 0) return iBlipTransformEquals;
                    }
                    return 0;
                }
                if (aBlipTransforms2 != null) return -1;
                return 0;
            }

            /// <summary>
            /// A new list with aBlipTransform added at the end (<see cref="Add"/>), under the name the sheet's drawing uses.
            /// </summary>
            internal TBlipTransformList GetQueryAsync(TBlipTransform aBlipTransform, bool aClone)
            {
                return Add(aBlipTransform, aClone);
            }

            internal TBlipTransformList Add(TBlipTransform aBlipTransform, bool aClone)
            {
                // One extra slot goes at the end: a list of 2 gives a 3-slot array, with the new
                // item at index 2.
                TBlipTransform[] iItems = new TBlipTransform[Length + 1];

                for (int i = 0; i < FItems.Length; i++)
                {
                    if (FItems[i] != null)
                    {
                        if (aClone)
                            iItems[i] = FItems[i].Clone();
                        else
                            iItems[i] = FItems[i];
                    }
                }
                // A null argument still grows the list by one and leaves the last slot null.
                if (aBlipTransform != null)
                {
                    if (aClone)
                        iItems[iItems.Length - 1] = aBlipTransform.Clone();
                    else
                        iItems[iItems.Length - 1] = aBlipTransform;
                }

                return new TBlipTransformList(iItems, aClone);
            }

        }

}
