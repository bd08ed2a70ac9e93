using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Keeps a sorted list of Scanbeam elements whose inclusive ranges, References to Spinner, do
    /// not overlap and lie within 0..LeafFlag. A lookup returns the element that covers a position.
    /// Forward4 inserts an element and merges it with neighbours when ReadCallSite allows it. Other
    /// methods insert or delete positions and shift the later ranges, clear a range, copy or move
    /// one position, or fill a span. SetTop, SetFields and InvokeGcm are shared helpers. Each of
    /// them relies on the list staying sorted by References.
    /// </summary>
    internal class IntIComparer<T> where T: Scanbeam, new()
    {
		private readonly List<T> BtnDock;
		private readonly int LeafFlag;
		

		public IntIComparer(int EncodedMacKey)
		{
			LeafFlag = EncodedMacKey;
			BtnDock = new List<T>();
		}

		/// <summary>
		/// This is a binary search on References. It returns the index of an exact start match, or
		/// the bitwise complement of the index where that start would be inserted.
		/// </summary>
		private int SetTop(int WhereKeyword)
		{
			int a = 0;
			int b = BtnDock.Count - 1;

			while (a <= b)
			{
				int c = (a + b) >> 1;

				int d = BtnDock[c].References;
				if (d < WhereKeyword)
				{
					a = c + 1;
				}
				else if (d > WhereKeyword)
				{
					b = c - 1;
				}
				else
				{
					return c;
				}
			}
			return ~a;
		}

		/// <summary>
		/// ExceptionText is set to the index of the covering element, or else to the index of the
		/// last element that starts before the position, or -1. For example, with ranges [0-4] and
		/// [10-20], the position 12 gives ~2 from SetTop, so ExceptionText is 1 and [10-20] is
		/// returned. The position 7 gives 0 and null.
		/// </summary>
		internal T SetFields(int UseConfigLocal, out int ExceptionText)
		{
			ExceptionText = 0;

			if (UseConfigLocal < 0 || UseConfigLocal > LeafFlag )
			{
				return default(T);
			}

			ExceptionText = SetTop(UseConfigLocal);
			if (ExceptionText >= 0) 
			{
				return BtnDock[ExceptionText];
			}
			
			ExceptionText = ~ExceptionText - 1;

			if (ExceptionText >= 0 && ExceptionText < BtnDock.Count && BtnDock[ExceptionText].References <= UseConfigLocal && BtnDock[ExceptionText].Spinner >= UseConfigLocal)
				return BtnDock[ExceptionText];
		
			return default(T);
		}

		/// <summary>
		/// The new range is first clamped to 0..LeafFlag. If it can join the element ending just
		/// before it or the element that covers its start, that element is widened. Otherwise the
		/// covered part of the existing element is cut out and the new element is inserted after
		/// it. The loop then removes the later elements that are fully covered, and merges or trims
		/// the first element that overlaps or touches.
		/// </summary>
		internal void Forward4(T UncheckedToken)
		{
			if (UncheckedToken.References < 0 ) UncheckedToken.References = 0;
			if (UncheckedToken.Spinner > LeafFlag) UncheckedToken.Spinner = LeafFlag;

			int i;
			T min = SetFields(UncheckedToken.References, out i);

			if (i >= 0 && BtnDock[i].Spinner == UncheckedToken.References - 1 && BtnDock[i].ReadCallSite(UncheckedToken))
				min = BtnDock[i];

			if (i >= 1 && BtnDock[i - 1].Spinner == UncheckedToken.References - 1 && BtnDock[i - 1].ReadCallSite(UncheckedToken))
			{
				i--;
				min = BtnDock[i];
			}

			if (UncheckedToken.ReadCallSite(min)) {min.Spinner = Math.Max(min.Spinner, UncheckedToken.Spinner); UncheckedToken = min;}
			else
			{
				if (min != null)
				{
					InvokeGcm(min, ref i, UncheckedToken.References, UncheckedToken.Spinner);
				}
					
				i++;
				BtnDock.Insert(i, UncheckedToken);
			}

			int j = i + 1;
			while(j < BtnDock.Count)
			{
				if (BtnDock[j].Spinner <= UncheckedToken.Spinner) BtnDock.RemoveAt(j);			
				else
				{
					if(BtnDock[j].References > UncheckedToken.Spinner + 1) break;
					if (BtnDock[j].ReadCallSite(UncheckedToken))
					{
						UncheckedToken.Spinner = BtnDock[j].Spinner;
						BtnDock.RemoveAt(j);
						return;
					}
					else
					{
						BtnDock[j].References = UncheckedToken.Spinner + 1;
						if (BtnDock[j].Spinner >= BtnDock[j].References) break;
						BtnDock.RemoveAt(j);
						return;
					}
				}
			}
		}

		internal T Substitute8(int DeltaSinceLast)
		{
			int i; 			
			return SetFields(DeltaSinceLast, out i);
		}
		
		internal T GetCorlib(int CreditText)
		{
			return BtnDock[CreditText];			
		}

		internal void GetTcpStats()
		{
			BtnDock.Clear();
		}

		/// <summary>
		/// This deletes Extends positions starting at Classification. Ranges inside the deleted
		/// span are removed, and later ranges move down by Extends but never start before
		/// Classification. For example, with [0-2] and [6-9], Directives(3,2) gives [0-2] and
		/// [4-7]. Finally, the neighbours on either side of the gap are merged when ReadCallSite
		/// allows it.
		/// </summary>
		internal void Directives(int Classification, int Extends)
		{
			int BottomToken = Classification + Extends - 1;

			int i;
			T min = SetFields(Classification, out i);
			if (min != null) InvokeGcm(min, ref i, Classification, BottomToken);

			//Delete 
			int cntRem = 0;
			for(int j = i + 1; j < BtnDock.Count; j++)
			{
				if (BtnDock[j].Spinner<= BottomToken) cntRem = cntRem + 1;
				else
				{
					if (BtnDock[j].References <= LeafFlag)
						BtnDock[j].References = BtnDock[j].References - Extends;
					if (BtnDock[j].References < Classification) BtnDock[j].References = Classification;
					if (BtnDock[j].Spinner < LeafFlag-1)
						BtnDock[j].Spinner = BtnDock[j].Spinner - Extends;
				}
			}
			if (cntRem > 0)
				BtnDock.RemoveRange(i + 1, cntRem);

			if (i >= 0 && i + 1 < BtnDock.Count && BtnDock[i].Spinner + 1 == BtnDock[i + 1].References && 
				BtnDock[i].ReadCallSite(BtnDock[i + 1]))
			{
				BtnDock[i].Spinner = BtnDock[i + 1].Spinner;
				BtnDock.RemoveAt(i + 1);
			}
		}

		/// <summary>
		/// This opens HttpSource positions at GrandChild. An element that covers GrandChild is
		/// split, and its clone takes the part from GrandChild on. Every element after it is then
		/// shifted up, with no clamp to LeafFlag.
		/// </summary>
		internal void CreateModel(int GrandChild, int HttpSource)
		{
			int i;
			T min = SetFields(GrandChild, out i);

			//We need to split this one
			if (min != null)
			{
				if (min.References < GrandChild)
				{
					T newMin = (T)min.SortArray();
					newMin.References = GrandChild;
					BtnDock.Insert(i + 1, newMin);
					min.Spinner = GrandChild -1;
				}
				else
					i--;
			}

			for (int j = BtnDock.Count - 1; j > i; j--)
			{
				BtnDock[j].References += HttpSource;
				BtnDock[j].Spinner += HttpSource;
			}
		}

		internal int Employer
		{
			get
			{
				return BtnDock.Count;
			}
		}

		internal void GivenBundle(IntIComparer<T> UserAgent)
		{
			for (int i = 0; i < UserAgent.Employer; i++)
			{
				BtnDock.Add((T)UserAgent.GetCorlib(i).SortArray());
			}
		}

		/// <summary>
		/// This walks DuplicateLayer to IsExpando in segments. A gap is filled by GenericList,
		/// which may return null to leave it empty. An existing element is cloned and clipped to
		/// the span. Each new element is passed to IsPrimaryBlob before Forward4 inserts it.
		/// Because Forward4 can merge or remove entries, i is found again by position afterwards.
		/// </summary>
		internal void IsSassOrScss(int DuplicateLayer, int IsExpando, Action<T> IsPrimaryBlob, Func<int, int, T> GenericList)
		{
			int i;
            T currCstBind = SetFields(DuplicateLayer, out i);
			int iNewCstBind = DuplicateLayer;
			T newCstBind;

			while (iNewCstBind <= IsExpando)
			{
				int iEnd;
				if (currCstBind == null)
				{
					if (i + 1 < Employer)
						iEnd = Math.Min(BtnDock[i + 1].References - 1, IsExpando);
					else
						iEnd = IsExpando;

                    newCstBind = GenericList(iNewCstBind, iEnd);
				}
				else
				{
					iEnd = Math.Min(currCstBind.Spinner, IsExpando);
					newCstBind = (T)currCstBind.SortArray();
					newCstBind.References = iNewCstBind; newCstBind.Spinner = iEnd;
				}

				if (newCstBind != null)
				{
					IsPrimaryBlob(newCstBind);
					Forward4(newCstBind);
				
					if (i >= BtnDock.Count) i = BtnDock.Count - 1;
					while(i > 0 && BtnDock[i].References > iNewCstBind) 
						i--;
					while (i + 1 < BtnDock.Count && BtnDock[i + 1].References <= iNewCstBind)
						i++;
				}
				
				iNewCstBind = iEnd + 1; 
				if (i + 1 >= BtnDock.Count || iNewCstBind < BtnDock[i + 1].References)
					currCstBind = default(T);
				else
				{
					i++;
					currCstBind = BtnDock[i];
				}
			}
		}

		/// <summary>
		/// This clears BaseMarkTask..DisposeCalled. The element that covers the start is trimmed or
		/// split, the elements that end inside the span are removed, and the next element is made
		/// to start after the span.
		/// </summary>
		internal void AsSingleton(int BaseMarkTask, int DisposeCalled)
		{
			int i;
			T min = SetFields(BaseMarkTask, out i);
			if (min != null) InvokeGcm(min, ref i, BaseMarkTask, DisposeCalled);

			//Delete
			i++;
			int cntRem = 0;
			for (int j = i; j < BtnDock.Count; j ++)
			{
				if (BtnDock[j].Spinner > DisposeCalled) break;
				cntRem = cntRem + 1;
			}

			if (cntRem > 0)
				BtnDock.RemoveRange(i, cntRem);

			if (i >= BtnDock.Count) return;
			min = BtnDock[i];
			
			if (min.References < DisposeCalled + 1) min.References = DisposeCalled + 1;
		}

		/// <summary>
		/// This carves IsTopLevel..CorModule out of the element at index Supported. If the element
		/// starts before the span, it is cut short, and a clone keeps any tail past the span.
		/// Otherwise its start moves past the span or it is removed, and Supported is lowered by
		/// one, so it still points before the span.
		/// </summary>
		private void InvokeGcm(T ForumId, ref int Supported, int IsTopLevel, int CorModule)
		{
			if (ForumId.References < IsTopLevel)
			{
				if (ForumId.Spinner > CorModule)
				{
					T newMin = (T)ForumId.SortArray();
					newMin.References = CorModule + 1;
					BtnDock.Insert(Supported + 1, newMin); 
				}
				ForumId.Spinner = IsTopLevel - 1;
			}
			else
			{
				if (ForumId.Spinner > CorModule) ForumId.References = CorModule + 1;
				else
					BtnDock.RemoveAt(Supported);
				Supported = Supported - 1;
			}
		}

		/// <summary>
		/// This copies the element at TokensList to the single position MessageOrdinal, or clears
		/// that position when nothing is there. Then it clears TokensList, which moves the element.
		/// CreateUser does the same but leaves the source in place.
		/// </summary>
		internal void CheckedResolve(int TokensList, int MessageOrdinal)
		{
			T currCstBind = Substitute8(TokensList);

			if (MessageOrdinal >= 0 && MessageOrdinal <= LeafFlag)
			{
				if (currCstBind == null) AsSingleton(MessageOrdinal, MessageOrdinal);

				else
				{
					T newCstBind = (T)currCstBind.SortArray();
						
					newCstBind.References = MessageOrdinal; newCstBind.Spinner = MessageOrdinal;
					Forward4(newCstBind);
				}
			}

			AsSingleton(TokensList, TokensList);

		}

		internal void CreateUser(int Nullreal, int BackgroundFill)
		{
			T currCstBind = Substitute8(Nullreal);

			if (BackgroundFill >= 0 && BackgroundFill <= LeafFlag)
			{
				if (currCstBind != null)
				{
					T newCstBind = (T)currCstBind.SortArray();
						
					newCstBind.References = BackgroundFill; newCstBind.Spinner = BackgroundFill;
					Forward4(newCstBind);
				}
				else
					AsSingleton(BackgroundFill, BackgroundFill);
			}
		}
	}
}
