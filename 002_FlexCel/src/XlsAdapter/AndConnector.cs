/*
 * Keeps ranges of positions 0..PointerType as a list sorted by start (LeaseIdMissing), each ending
 * at HandlePackage, with no overlaps. ElementAt binary-searches the starts to find the range
 * covering a position, and each edit starts from it. IndexOfAny writes a range, cutting what it
 * covers and fusing touching neighbours when InsertComments allows. Scavenge clears a span, and
 * KillOperation and DoExecuteAsGet delete or insert positions and shift later ranges.
 * NoFormatting, PercentEncode and NormalMode2 are built on IndexOfAny and Scavenge.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Represents ranges of values as a list. Contains methods to split ranges and know what range a value is on.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    internal class AndConnector<T>
        where T: MyIdSerializer, new()
    {
        /// <summary>
        /// Sorted by start and disjoint, which the binary search in StaticMethod relies on.
        /// </summary>
        private List<T> TextConvert;
        /// <summary>
        /// Largest valid position; IndexOfAny clamps range ends to it.
        /// </summary>
        private int PointerType;

        public AndConnector(int ItemsInflight)
        {
            PointerType = ItemsInflight;
            TextConvert = new List<T>();
        }

        /// <summary>
        /// Returns the index of the range starting exactly at LayoutProperty, or else the
        /// complement of its insertion point; starts {1,4,17} and value 6 give ~2 = -3.
        /// </summary>
        private int StaticMethod(int LayoutProperty)
        {
            int Counter19 = 0;
            int Counter20 = TextConvert.Count - 1;

            while (Counter19 <= Counter20)
            {
                int Counter25 = (Counter19 + Counter20) >> 1;
                int TimeElapse = TextConvert[Counter25].LeaseIdMissing;

                if (TimeElapse < LayoutProperty)
                    Counter19 = Counter25 + 1;
                else if (TimeElapse > LayoutProperty)
                    Counter20 = Counter25 - 1;
                else
                    return Counter25;
            }
            return ~(Counter19);
        }

        /// <summary>
        /// Returns the range covering Counter7, or default. CloseCount gets that range's index;
        /// when none covers Counter7 it gets the index of the last range starting before Counter7
        /// (-1 if none). Positions outside 0..PointerType give CloseCount 0.
        /// </summary>
        internal T ElementAt(int Counter7, out int CloseCount)
        {

            CloseCount = 0;

            if (Counter7 < 0 || Counter7 > PointerType)
                return default(T);

            CloseCount = StaticMethod(Counter7);
            if (CloseCount >= 0) return TextConvert[CloseCount];

            // With {1,2},{4,9} and 6 the search gives -3, so the index is 1 and {4,9} covers 6;
            // with 3 the index is 0 but {1,2} ends at 2, so default is returned.
            CloseCount = ~CloseCount - 1;
            if (CloseCount >= 0 && CloseCount < TextConvert.Count
                && TextConvert[CloseCount].LeaseIdMissing <= Counter7
                && TextConvert[CloseCount].HandlePackage >= Counter7)
                return TextConvert[CloseCount];

            return default(T);
        }

        /// <summary>
        /// Writes IsAssembly over its span. For {0,3},{5,8} plus a {2,6} that fuses with neither,
        /// {0,3} is cut to {0,1}, {2,6} is inserted and {5,8} is trimmed to {7,8}.
        /// </summary>
        internal void IndexOfAny(T IsAssembly)
        {
            if (IsAssembly.LeaseIdMissing < 0) IsAssembly.LeaseIdMissing = 0;
            if (IsAssembly.HandlePackage > PointerType) IsAssembly.HandlePackage = PointerType;

            int ActiveString3;
            T pr = ElementAt(IsAssembly.LeaseIdMissing, out ActiveString3);

            //pr is the LAST value before where the new Value will go (equal or less than lastOfGroup)
            /*First check for fusions. We need to remove all regions that are completely covered by the new value,
              and check if the previous and next value can be fused with the new value*/

            /*This will happen if we have something like: {1,2},{4,9},{17,21} Valye={6,10}. We will get a pr = {4,9}
            and nextGroup = {17,21}. As {4,9} is not fully covered by {6,10} it won't be removed, and we will have lostGroups 
            = 0, so we must take care of this case*/
            if (ActiveString3 >= 0 && TextConvert[ActiveString3].HandlePackage == IsAssembly.LeaseIdMissing - 1)
            {
                T pr1 = TextConvert[ActiveString3];
                if (pr1.InsertComments(IsAssembly))
                    pr = TextConvert[ActiveString3]; //pr has changed
            }
            // When pr contains the start, its predecessor may end just before it; if that one
            // fuses, work continues from its index.
            if (ActiveString3 >= 1 && TextConvert[ActiveString3 - 1].HandlePackage == IsAssembly.LeaseIdMissing - 1)
            {
                T pr2 = TextConvert[ActiveString3 - 1];
                if (pr2.InsertComments(IsAssembly))
                {
                    ActiveString3--;
                    pr = TextConvert[ActiveString3]; //pr has changed
                }
            }

            // Fusable: that range takes the larger end and stands in for the new value in the loop
            // below.
            if (IsAssembly.InsertComments(pr))
            {
                pr.HandlePackage = Math.Max(pr.HandlePackage, IsAssembly.HandlePackage);
                IsAssembly = pr;
            }
            else
            {
                // AddAction leaves ActiveString3 at the last range ending before the start, so the
                // insert lands right after it, between the two halves if pr was split.
                if (pr != null)
                    AddAction(pr, ref ActiveString3, IsAssembly.LeaseIdMissing, IsAssembly.HandlePackage);
                ActiveString3++;
                TextConvert.Insert(ActiveString3, IsAssembly);				
            }
            // Drop following ranges that end inside the new one, then handle at most one that
            // overlaps or touches its end: fuse it, or trim its start and drop it if that leaves
            // it empty.
            int ActiveString1 = ActiveString3 + 1;
            while (ActiveString1 < TextConvert.Count)
            {
                if (TextConvert[ActiveString1].HandlePackage <= IsAssembly.HandlePackage)
                {
                    TextConvert.RemoveAt(ActiveString1);
                    continue;
                }

                if (TextConvert[ActiveString1].LeaseIdMissing > IsAssembly.HandlePackage + 1)
                    break;

                T pr0 = TextConvert[ActiveString1];
                if (pr0.InsertComments(IsAssembly))
                {
                    IsAssembly.HandlePackage = TextConvert[ActiveString1].HandlePackage;
                    TextConvert.RemoveAt(ActiveString1);
                    break;
                }
                else
                {
                    TextConvert[ActiveString1].LeaseIdMissing = IsAssembly.HandlePackage + 1;
                    if (TextConvert[ActiveString1].HandlePackage >= TextConvert[ActiveString1].LeaseIdMissing)
                        break;
                    TextConvert.RemoveAt(ActiveString1);
                    break;
                }
            }
        }

        internal T IncludeModule(int ReturnToUrl)
        {
            int ActiveString2;
            return ElementAt(ReturnToUrl, out ActiveString2);
        }

        internal T DoAsPostAsync(int IsRootClass)
        {
            return TextConvert[IsRootClass];
        }

        internal void ParseExternal()
        {
            TextConvert.Clear();
        }

        /// <summary>
        /// Deletes IncludeLength positions from OperationId. For {2,9} with 3 positions deleted at
        /// 4, AddAction leaves {2,3} and a copy {7,9}, which shifts to {4,6}, and the two fuse into
        /// {2,6} if InsertComments permits.
        /// </summary>
        internal void KillOperation(int OperationId, int IncludeLength)
        {
            int CloseValue = OperationId + IncludeLength - 1;


            int ActiveString0;
            T pr = ElementAt(OperationId, out ActiveString0);

            if (pr != null)
                AddAction(pr, ref ActiveString0, OperationId, CloseValue);


            //Remove group entirely					
            int MonitorModel = 0;
            // Ranges ending in the deleted span are contiguous right after ActiveString0, so one
            // RemoveRange takes them all.
            for (int ActiveString1 = ActiveString0 + 1; ActiveString1 < TextConvert.Count; ActiveString1++)
            {

                if (TextConvert[ActiveString1].HandlePackage <= CloseValue)
                {
                    MonitorModel++;
                }
                else
                {
                    // Shift down, clamping a start that falls before OperationId; ends at
                    // PointerType - 1 or more stay where they are.
                    if (TextConvert[ActiveString1].LeaseIdMissing <= PointerType)
                        ((MyIdSerializer)TextConvert[ActiveString1]).LeaseIdMissing -= IncludeLength;
                    if (TextConvert[ActiveString1].LeaseIdMissing < OperationId)
                        TextConvert[ActiveString1].LeaseIdMissing = OperationId;
                    if (TextConvert[ActiveString1].HandlePackage < PointerType - 1)
                        ((MyIdSerializer)TextConvert[ActiveString1]).HandlePackage -= IncludeLength;
                }
            }

            if (MonitorModel > 0)
            {
                TextConvert.RemoveRange(ActiveString0 + 1, MonitorModel);
            }

            // Fuse the two ranges that now meet at the cut.
            if (ActiveString0 >= 0 && ActiveString0 + 1 < TextConvert.Count
                && TextConvert[ActiveString0].HandlePackage + 1 == TextConvert[ActiveString0 + 1].LeaseIdMissing)
            {
                T pr0 = TextConvert[ActiveString0];
                if (pr0.InsertComments(TextConvert[ActiveString0 + 1]))
                {
                    TextConvert[ActiveString0].HandlePackage = TextConvert[ActiveString0 + 1].HandlePackage;
                    TextConvert.RemoveAt(ActiveString0 + 1);
                }
            }
        }

        /// <summary>
        /// Inserts Folders positions at IsNotId: a range straddling it is split, and everything
        /// from IsNotId on moves up, so {2,9} with 3 inserted at 5 becomes {2,4},{8,12}.
        /// </summary>
        internal void DoExecuteAsGet(int IsNotId, int Folders)
        {
            int ActiveString1;
            T pr = ElementAt(IsNotId, out ActiveString1);

            if (pr != null)
            {
                if (pr.LeaseIdMissing < IsNotId)
                {
                    T NewElement = (T)pr.MatchArguments();
                    NewElement.LeaseIdMissing = IsNotId;

                    TextConvert.Insert(ActiveString1 + 1, NewElement);
                    pr.HandlePackage = IsNotId - 1;
                }
                else
                    ActiveString1--;
            }
            // Shifts every range after ActiveString1, which includes the split copy or a range
            // starting exactly at IsNotId.
            for (int ActiveString2 = TextConvert.Count - 1; ActiveString2 > ActiveString1; ActiveString2--)
            {
                TextConvert[ActiveString2].LeaseIdMissing += Folders;
                TextConvert[ActiveString2].HandlePackage += Folders;
            }
        }

        internal int QueryCompleted
        {
            get { return TextConvert.Count; }
        }

        /// <summary>
        /// Appends copies without merging or sorting, so the order holds only if this list is empty
        /// or ends before LineTotal begins.
        /// </summary>
        internal void ConvertTypeIs(AndConnector<T> LineTotal)
        {
            for (int Counter31 = 0; Counter31 < LineTotal.QueryCompleted; Counter31++)
            {
                TextConvert.Add((T)LineTotal.DoAsPostAsync(Counter31).MatchArguments());
            }
        }

        /// <summary>
        /// Applies WrappedNode across PostComments..ExampleUrl piece by piece. Existing ranges are
        /// copied and clipped, and gaps get a value from IndentXml(from, to), where a null leaves
        /// the gap empty. Each piece is then written with IndexOfAny. With {5,8} and 3..10 the
        /// pieces are 3..4, 5..8 and 9..10.
        /// </summary>
        internal void NoFormatting(int PostComments, int ExampleUrl, Action<T> WrappedNode, Func<int, int, T> IndentXml)
        {

            //We need this to merge adyacent nodes.
            int ActiveString1;
            T pr = ElementAt(PostComments, out ActiveString1);
            //We will iterate until we have been through all the values between PostComments & ExampleUrl. We can add nodes, and try to combine them
            int Counter31 = PostComments;
            while (Counter31 <= ExampleUrl)
            {
                int Connection6, Component3;
                T DevPath9;
                if (pr == null) //No value on the range for our PostComments value, but maybe we need in in the ExampleUrl.
                {
                    // The gap ends just before the next range or at ExampleUrl, whichever comes
                    // first.
                    if (ActiveString1 + 1 < QueryCompleted)
                        Connection6 = Math.Min(TextConvert[ActiveString1 + 1].LeaseIdMissing - 1, ExampleUrl);
                    else
                        Connection6 = ExampleUrl;

                    DevPath9 = IndentXml(Counter31, Connection6); //New value
                }
                else //We already have a range there.
                {
                    Connection6 = Math.Min(pr.HandlePackage, ExampleUrl); //we make the new value up to what the old had.
                    DevPath9 = (T)pr.MatchArguments();
                    DevPath9.LeaseIdMissing = Counter31;
                    DevPath9.HandlePackage = Connection6;
                }

                if (DevPath9 != null)
                {
                    WrappedNode(DevPath9);
                    // IndexOfAny can insert, remove or fuse ranges, so the index is found again as
                    // the last range starting at or before Counter31.
                    IndexOfAny(DevPath9);
                    //We may have existing values that will merge with the one we just added. We have the insertion point, so we can
                    //start comparing from that point.
                    if (ActiveString1 >= TextConvert.Count) ActiveString1 = TextConvert.Count - 1;
                    while (ActiveString1 > 0 && TextConvert[ActiveString1].LeaseIdMissing > Counter31) ActiveString1--;
                    while (ActiveString1 + 1 < TextConvert.Count && TextConvert[ActiveString1 + 1].LeaseIdMissing <= Counter31) ActiveString1++;
                }
                Counter31 = Connection6 + 1;

                // An existing range is the next piece only if it starts right at Counter31.
                if (ActiveString1 + 1 >= TextConvert.Count || Counter31 < TextConvert[ActiveString1 + 1].LeaseIdMissing)
                    pr = null;
                else
                {
                    ActiveString1++;
                    pr = TextConvert[ActiveString1];
                }

            }
        }

        /// <summary>
        /// Clears BestFriend..IsAmbiguous: cuts the covering range, removes ranges ending inside
        /// the span, and moves the next range's start past IsAmbiguous.
        /// </summary>
        internal void Scavenge(int BestFriend, int IsAmbiguous)
        {
            int ActiveString1;
            T pr = ElementAt(BestFriend, out ActiveString1);
            if (pr != null)
            {
                AddAction(pr, ref ActiveString1, BestFriend, IsAmbiguous);
            }


            //Remove group entirely					
            ActiveString1++;
            int MonitorModel = 0;
            for (int ActiveString2 = ActiveString1; ActiveString2 < TextConvert.Count; ActiveString2++)
            {
                if (TextConvert[ActiveString2].HandlePackage > IsAmbiguous) break;
                MonitorModel++;
            }
            if (MonitorModel > 0)
                TextConvert.RemoveRange(ActiveString1, MonitorModel);

            if (ActiveString1 >= TextConvert.Count) return;
            pr = TextConvert[ActiveString1];
            if (pr.LeaseIdMissing < IsAmbiguous + 1)
                pr.LeaseIdMissing = IsAmbiguous + 1;
        }

        /// <summary>
        /// Cuts HasChanged..CurrentPalette out of NewListName at index DefaultRadius. A range
        /// starting before the cut keeps its head, plus a copy holding the tail if it runs past the
        /// cut ({1,9} cut 3..5 gives {1,2},{6,9}). A range starting inside the cut loses its head
        /// or is removed, and DefaultRadius steps back. DefaultRadius ends at the last range before
        /// HasChanged.
        /// </summary>
        private void AddAction(T NewListName, ref int DefaultRadius, int HasChanged, int CurrentPalette)
        {
            if (NewListName.LeaseIdMissing < HasChanged) //it needs to be cut
            {
                if (NewListName.HandlePackage > CurrentPalette) //1  - 3  need to split.
                {
                    T NewElement = (T)NewListName.MatchArguments();
                    NewElement.LeaseIdMissing = CurrentPalette + 1;
                    TextConvert.Insert(DefaultRadius + 1, NewElement);
                }

                NewListName.HandlePackage = HasChanged - 1;
                return;
            }

            //NewListName.LeaseIdMissing >= HasChanged
            if (NewListName.HandlePackage > CurrentPalette) //1-5, 3-4 need to merge.
                NewListName.LeaseIdMissing = CurrentPalette + 1;
            else
                TextConvert.RemoveAt(DefaultRadius);

            DefaultRadius--;
        }

        /// <summary>
        /// Moves the value at Greeting to ValueAsInt, clearing the target if Greeting is empty, and
        /// then clears Greeting. An out-of-range target is skipped, but Greeting is still cleared.
        /// </summary>
        internal void PercentEncode(int Greeting, int ValueAsInt)
        {
            T pr = IncludeModule(Greeting);
            if (ValueAsInt >= 0 && ValueAsInt <= PointerType)
            {
                if (pr == null)
                {
                    Scavenge(ValueAsInt, ValueAsInt);
                }
                else
                {
                    T NewElement = (T)pr.MatchArguments();
                    NewElement.LeaseIdMissing = ValueAsInt;
                    NewElement.HandlePackage = ValueAsInt;

                    IndexOfAny(NewElement);
                }
            }
            Scavenge(Greeting, Greeting);
        }


        /// <summary>
        /// Copies the value at MyChild to NormalMode, or clears NormalMode if MyChild is empty; an
        /// out-of-range target changes nothing.
        /// </summary>
        internal void NormalMode2(int MyChild, int NormalMode)
        {
            T pr = IncludeModule(MyChild);
            if (NormalMode < 0 || NormalMode > PointerType)
                return;

            if (pr != null)
            {
                T NewElement = (T)pr.MatchArguments();

                NewElement.LeaseIdMissing = NormalMode;
                NewElement.HandlePackage = NormalMode;

                IndexOfAny(NewElement);
            }
            else
            {
                Scavenge(NormalMode, NormalMode);
            }
        }

    }
}
