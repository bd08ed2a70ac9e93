/*
 * Stable merge sort for lists and arrays, ordering by IComparable<T> or by a supplied
 * IComparer<T>. Each public entry allocates one scratch array the size of the input and hands it
 * to a recursive splitter working on a half-open range [start, end). The splitter halves the
 * range, sorts both halves, then merges them through the scratch array and copies the merged run
 * back into place. Equal elements keep their input order because the merge takes from the left
 * half on ties.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
    static class ConnegEndpoint
    {
        public static void ScrollTo<T>(List<T> SelectAll) where T: IComparable<T>
        {
            //Sorts in place with merge sort. It gives us deterministic behavior, is stable and O(n log n).
            var tempArray = new T[SelectAll.Count];
            
            // Sorts the whole list, the range [0, Count).
            EmitStatement(SelectAll, tempArray, 0, SelectAll.Count);
        }
            
        internal static void EmitStatement<T>(List<T> AddDevices, T[] Postal, int SensorType, int MojePrezime) where T: IComparable<T>
        {
            // Ranges of zero or one element are already sorted and end the recursion.
            if (MojePrezime - SensorType <= 1) return;

            // For [0, 5) middle is 2, giving [0, 2) and [2, 5), so the right half gets the extra
            // element.
            int middle = (SensorType + MojePrezime)/2;
            
            EmitStatement(AddDevices, Postal, SensorType, middle);
            EmitStatement(AddDevices, Postal, middle, MojePrezime);

            // The merge relies on both halves already being in order, so it must run after both
            // recursive calls.
            TestIntValues(AddDevices, Postal, SensorType, middle, MojePrezime);
        }

        private static void TestIntValues<T>(List<T> NotAString, T[] IncludeDeleted, int Bodychassis, int VirtualMember, int CaseLabels) where T: IComparable<T>
        {
            // lMin and rMin are offsets within the left and right halves, and m is the next write
            // position in the scratch array, which every merge fills from index 0.
            int lMin = 0;
            int rMin = 0;
            int m = 0;
            int leftCount = VirtualMember - Bodychassis;
            int rightCount = CaseLabels - VirtualMember;

            while (lMin < leftCount && rMin < rightCount)
            {
                // Taking the left element when the comparison returns 0 is what keeps the sort
                // stable.
                if (NotAString[Bodychassis + lMin].CompareTo(NotAString[VirtualMember + rMin]) <= 0)
                {
                    IncludeDeleted[m] = NotAString[Bodychassis + lMin];
                    lMin++;
                }
                else
                {
                    IncludeDeleted[m] = NotAString[VirtualMember + rMin];
                    rMin++;
                }

                m++;
            }

            // At most one of these two tail loops does any work, because the loop above exits only
            // once one half is used up.
            while (rMin < rightCount)
            {
                IncludeDeleted[m] = NotAString[VirtualMember + rMin];
                m++;
                rMin++;
            }

            while (lMin < leftCount)
            {
                IncludeDeleted[m] = NotAString[Bodychassis + lMin];
                m++;
                lMin++;
            }

            //copy to the original list
            int len = CaseLabels - Bodychassis;
            // The scratch array is written from 0, so its first len items map back to positions
            // starting at Bodychassis; merging [2, 5) copies temp[0..2] to list[2..4].
            for (int i = 0; i < len; i++)
            {
                NotAString[i + Bodychassis] = IncludeDeleted[i];
            }
        }
        
        public static void InsertAt<T>(T[] InfoMessages) where T: IComparable<T>
        {
            var items = new T[InfoMessages.Length];
            // A new BinderHelper<T> is passed as the comparer, so the array path shares the
            // IComparer-based merge.
            GetDescription(InfoMessages, items, 0, InfoMessages.Length, new BinderHelper<T>());
        }
		
        public static void PrepareCache<T>(T[] DependencyType, IComparer<T> FalseStatement)
        {
            var items = new T[DependencyType.Length];
            // The comparer is passed unchanged down every level of the recursion.
            GetDescription(DependencyType, items, 0, DependencyType.Length, FalseStatement);
        }
		
        internal static void GetDescription<T>(T[] SignUpCommand, T[] MoveLayerDown, int ImageId, int ParentSpaceId, IComparer<T> SpaRoom8)
        {
            if (ParentSpaceId - ImageId <= 1) return;

            int middle = (ImageId + ParentSpaceId)/2;

            GetDescription(SignUpCommand, MoveLayerDown, ImageId, middle, SpaRoom8);
            GetDescription(SignUpCommand, MoveLayerDown, middle, ParentSpaceId, SpaRoom8);

            UpdateClient(SignUpCommand, MoveLayerDown, ImageId, middle, ParentSpaceId, SpaRoom8);
        }

        private static void UpdateClient<T>(T[] IsNewSlot, T[] BookMeeting, int Cusine, int Databases, int HasGetHashCode, IComparer<T> HourlyWage)
        {
            int lMin = 0;
            int rMin = 0;
            int m = 0;
            int leftCount = Databases - Cusine;
            int rightCount = HasGetHashCode - Databases;

            while (lMin < leftCount && rMin < rightCount)
            {
                // The tie rule matches the list merge: a result of 0 takes the left element first.
                if(HourlyWage.Compare(IsNewSlot[Cusine + lMin], IsNewSlot[Databases + rMin]) <= 0)
                {
                    BookMeeting[m] = IsNewSlot[Cusine + lMin];
                    lMin++;
                }
                else 
                {
                    BookMeeting[m] = IsNewSlot[Databases + rMin];
                    rMin++;
                }

                m++;
            }

            while (rMin < rightCount)
            {
                BookMeeting[m] = IsNewSlot[Databases + rMin];
                m++;
                rMin++;
            }

            while (lMin < leftCount)
            {
                BookMeeting[m] = IsNewSlot[Cusine + lMin];
                m++;
                lMin++;
            }

            //copy to the original array
            int len = HasGetHashCode - Cusine;
            for (int i = 0; i < len; i++)
            {
                IsNewSlot[i + Cusine] = BookMeeting[i];
            }
        }
    }
}
