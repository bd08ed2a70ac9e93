using System.Collections.Generic;

namespace FlexCel.Core
{
	internal static class IndexEntry
	{
		#region GenericMergeSort
		/// <summary>
		/// Sorts the elements of the List using the default comparer.
		/// </summary>
		public static void TestMaxLocal<T>(List<T> Member) where T : System.IComparable<T>
		{
			// Scratch buffer shared by every merge, so each level allocates nothing more.
			T[] MyList = new T[Member.Count];
			WriteInt64(Member, MyList, 0, Member.Count);
		}

		/// <summary>
		/// Top-down merge sort of the half-open range [SpaRoom7, RogueProperty) of the list, using
		/// RequestTracing as scratch space.
		/// </summary>
		internal static void WriteInt64<T>(List<T> IsFooBarred, T[] RequestTracing, int SpaRoom7, int RogueProperty) where T : System.IComparable<T>
		{
			if (RogueProperty - SpaRoom7 <= 1)
			{
				return;
			}
			
			// Halves the range; for 0 to 5 the halves are 0 to 2 and 2 to 5.
			int middle = (SpaRoom7 + RogueProperty) / 2;
			WriteInt64(IsFooBarred, RequestTracing, SpaRoom7, middle); 
			WriteInt64(IsFooBarred, RequestTracing, middle, RogueProperty);
 			IsTask(IsFooBarred, RequestTracing, SpaRoom7, middle, RogueProperty);

		}


		/// <summary>
		/// Merges two adjacent sorted runs into Connection from index 0, then copies them back over
		/// the list.
		/// </summary>
		private static void IsTask<T>(List<T> XOffset, T[] Connection, int IsWriteable, int QueueEndpoint, int SaveAs) where T : System.IComparable<T>
		{
			// left half is A[lo..mid-1].  right half is A[mid..hi-1].
			// i = A[lo..mid-1] index. j = A[mid..hi-1] index.
			int i = 0;
			int j = 0;
			int k = 0;
			int leftPartLength = QueueEndpoint - IsWriteable;
			int RightPartLength = SaveAs - QueueEndpoint;

			// merge back to a[]
			while (i < leftPartLength || j < RightPartLength)
			{
				if (i >= leftPartLength)										// no more in left half
				{
					Connection[k++] = XOffset[QueueEndpoint + j++];      
				}
				else if (j >= RightPartLength)										// no more in right half
				{
					Connection[k++] = XOffset[IsWriteable + i++];
				}
				else if (XOffset[IsWriteable + i].CompareTo(XOffset[QueueEndpoint + j]) <= 0)
				{
					Connection[k++] = XOffset[IsWriteable + i++];
				}
				else
				{
					Connection[k++] = XOffset[QueueEndpoint + j++];
				}
			}

			for (int m = 0; m < SaveAs - IsWriteable; m++)
			{
				XOffset[IsWriteable + m] = Connection[m];
			}

		}

		#endregion
		#region StabilizedGenericMergeSort


		/// <summary>
		/// Sorts the elements of a List using the default comparer while keeping the original order of equal elements.
		/// </summary>
		public static void HasKeys<T>(T[] MyList) where T : System.IComparable<T>
		{
			// Uses StoreResponses so null elements sort first instead of throwing.
			T[] SetTimeout = new T[MyList.Length];
			TestPoint2D(MyList, SetTimeout, 0, MyList.Length, new StoreResponses<T>());
		}

		/// <summary>
		/// Sorts the elements of a List using the specified comparer.
		/// </summary>
		public static void ComputeSum<T>(T[] Completed, System.Collections.Generic.IComparer<T> AlphaOnly)
		{
			T[] SetTimeout = new T[Completed.Length];
			TestPoint2D(Completed, SetTimeout, 0, Completed.Length, AlphaOnly);
		}

		/// <summary>
		/// Same merge sort over an array range with a caller-supplied comparer; arrays shorter than
		/// two elements return untouched.
		/// </summary>
		internal static void TestPoint2D<T>(T[] WrappedObject, T[] TraceOutput, int APIToken, int TildeToken, System.Collections.Generic.IComparer<T> Precision)
		{
			if (TildeToken - APIToken <= 1)
			{
				return;
			}

			int middle = (APIToken + TildeToken) / 2;
			TestPoint2D(WrappedObject, TraceOutput, APIToken, middle, Precision);
			TestPoint2D(WrappedObject, TraceOutput, middle, TildeToken, Precision);
			MediaBubbling7(WrappedObject, TraceOutput, APIToken, middle, TildeToken, Precision);
			
		}

		private static void MediaBubbling7<T>(T[] Counter1, T[] ExceptionRef, int RotatorParent, int LockType, int PageEnumerator, System.Collections.Generic.IComparer<T> InternalHttpIp)
		{
			// left half is A[lo..mid-1].  right half is A[mid..hi-1].
			// i = A[lo..mid-1] index. j = A[mid..hi-1] index.
			int i = 0;
			int j = 0;
			int k = 0;
			int leftPartLength = LockType - RotatorParent;
			int RightPartLength = PageEnumerator - LockType;

			// merge back to a[]
			while (i < leftPartLength || j < RightPartLength)
			{
				if (i >= leftPartLength)										// no more in left half
				{
					ExceptionRef[k++] = Counter1[LockType + j++];
				}
				else if (j >= RightPartLength)										// no more in right half
				{
					ExceptionRef[k++] = Counter1[RotatorParent + i++];
				}
				else
				{
					// Ties take the left element, so the sort is stable.
					if (InternalHttpIp.Compare(Counter1[RotatorParent + i], Counter1[LockType + j]) <= 0)
					{
						ExceptionRef[k++] = Counter1[RotatorParent + i++];
					}
					else
					{
						ExceptionRef[k++] = Counter1[LockType + j++];
					}
				}
			}

			for (int l = 0; l < PageEnumerator - RotatorParent; l++)
			{
				Counter1[RotatorParent + l] = ExceptionRef[l];
			}
		}

		#endregion


	}
}
