using System;
using System.Collections.Generic;
using FlexCel.Core;
#if !(FRAMEWORK30 || COMPACTFRAMEWORK)
using System.Linq;
#endif

namespace FlexCel.XlsAdapter
{
	#region Internal Classes

	#region Sentinel

	internal class Sentinel
	{
		//If I could use a TXlsCellRange as the key this class would be much simpler, but I think is not good because it may pin mem.
		Dictionary<MemberBookmark, MvxSetup> TableSize;

		public Sentinel()
		{
			TableSize = new Dictionary<MemberBookmark, MvxSetup>();
		}

		public void ReadLineInfo(TXlsCellRange GridFS, MvxSetup Representation)
		{
			for (int row = GridFS.Top; row <= GridFS.Bottom; row++)
				for (int col = GridFS.Left; col <= GridFS.Right; col++)
				{
					if (row == GridFS.Top && col == GridFS.Left) continue; //the representation starts here.
					TableSize.Add(new MemberBookmark(row, col), Representation);
				}
		}

		public MvxSetup VariadicArgs3d(int row, int col)
		{
			MvxSetup Ret;
			if (!TableSize.TryGetValue(new MemberBookmark(row, col), out Ret)) return null;
			return Ret;
		}

		internal void UnwrapPackage()
		{
			TableSize.Clear();
		}
	}
	#endregion

	#region Chunks

	internal class TryStatement<T> where T: ArrayChunk, new()
	{
		private List<T> MaxFlushDelay;
		private int TextBottom;

		public TryStatement(int ChunksCount)
		{
			TextBottom = ChunksCount;
			MaxFlushDelay = new List<T>();
		}

		private int PutExpires (int Elem)
		{
			int Left=0;
			int Right=MaxFlushDelay.Count-1;
			while (Left<=Right)
			{
				int index = (Left+Right) / 2;
				int Actual = MaxFlushDelay[index].Misuse;
				if (Actual < Elem) Left=index+1;
				else if (Actual > Elem) Right=index-1;
				else return index;
			}
			return  -(Left + 1);  //From List<>.BinarySearch
		}

		internal T SetReadRole(int Elem, out int Ret)
		{
			Ret = 0;
			if (Elem < 0 || Elem > TextBottom) return null;
			Ret = PutExpires(Elem);
			if (Ret >= 0) return MaxFlushDelay[Ret];

			Ret = ~Ret - 1;
			if (Ret >= 0 && Ret < MaxFlushDelay.Count && MaxFlushDelay[Ret].Misuse <= Elem && MaxFlushDelay[Ret].WasSelected >= Elem ) return MaxFlushDelay[Ret];
			return null;
		}

		internal void EndReply(T NewChunk)
		{
			if (NewChunk.Misuse< 0) NewChunk.Misuse=0;
			if (NewChunk.WasSelected>TextBottom) NewChunk.WasSelected=TextBottom;

			int PreviousLocation;
			T ConflictingChunk= SetReadRole(NewChunk.Misuse, out PreviousLocation); 

			if (PreviousLocation>=0 && MaxFlushDelay[PreviousLocation].WasSelected==NewChunk.Misuse-1)
			{
				T Tmp=MaxFlushDelay[PreviousLocation];
				if (Tmp.GetReport(NewChunk)) ConflictingChunk = MaxFlushDelay[PreviousLocation];
			}

			if (PreviousLocation>=1 && MaxFlushDelay[PreviousLocation-1].WasSelected==NewChunk.Misuse-1)
			{
				T Tmp=MaxFlushDelay[PreviousLocation-1];
				if (Tmp.GetReport(NewChunk))
				{
					PreviousLocation--;
					ConflictingChunk=MaxFlushDelay[PreviousLocation];
				}
			}

			if (NewChunk.GetReport(ConflictingChunk))
			{
				ConflictingChunk.WasSelected=Math.Max(ConflictingChunk.WasSelected, NewChunk.WasSelected);
				NewChunk=ConflictingChunk;
			}
			else
			{
				if (ConflictingChunk!=null) GetSessions(ConflictingChunk, ref PreviousLocation, NewChunk.Misuse, NewChunk.WasSelected);
				PreviousLocation++;
				MaxFlushDelay.Insert(PreviousLocation, NewChunk);
			}

			int Act=PreviousLocation+1;
			while (Act < MaxFlushDelay.Count)
			{
				if (MaxFlushDelay[Act].WasSelected <= NewChunk.WasSelected ) MaxFlushDelay.RemoveAt(Act); //Has been completely destroyed by the CurrentHeader.
				else if (MaxFlushDelay[Act].Misuse > NewChunk.WasSelected + 1) break;
				else
				{
					T ActChunk=MaxFlushDelay[Act];
					if (ActChunk.GetReport(NewChunk) ) //Join Chunks
					{
						NewChunk.WasSelected=MaxFlushDelay[Act].WasSelected;
						MaxFlushDelay.RemoveAt(Act);
						return;
					}
					else //the Act Chunk starts where or CurrentHeader ends
					{
						MaxFlushDelay[Act].Misuse=NewChunk.WasSelected + 1;
						if (MaxFlushDelay[Act].WasSelected < MaxFlushDelay[Act].Misuse) { MaxFlushDelay.RemoveAt(Act); return;}
						break;
					}
				}
			}
		}

		internal T DoAutoArchive(int OriginalString)
		{
			int Ret;
			return SetReadRole(OriginalString, out Ret);
		}

		internal T SaveFile(int Ret)
		{
			return MaxFlushDelay[Ret];
		}

		internal void ReadEvent()
		{
			MaxFlushDelay.Clear();
		}

		/// <summary>
		/// Removes a Segment of rows or columns from the array starting at the Offset
		/// </summary>
		/// <param name="Offset">Segment offset</param>
		/// <param name="CanTransform">Segment length</param>
		internal void AsText(int Offset, int CanTransform)
		{
			int LastElem=Offset + CanTransform - 1;

			int PreviousLocation;
			T CurrentHeader=SetReadRole(Offset, out PreviousLocation);
			if (CurrentHeader!=null) GetSessions(CurrentHeader, ref PreviousLocation, Offset, LastElem);

			int RemovingCount=0;
			//Remove all Chunks after this Offset.
			for (int i = PreviousLocation+1; i < MaxFlushDelay.Count; i++)
			{
				if (MaxFlushDelay[i].WasSelected <= LastElem) RemovingCount++; //Has been completely destroyed by the new chunk.
				else
				{
					//move down
					if (MaxFlushDelay[i].Misuse <= TextBottom) MaxFlushDelay[i].Misuse-=CanTransform;
					if (MaxFlushDelay[i].Misuse< Offset) MaxFlushDelay[i].Misuse=Offset;
					if (MaxFlushDelay[i].WasSelected < TextBottom-1) MaxFlushDelay[i].WasSelected-=CanTransform;
				}				
			}

			if (RemovingCount > 0) MaxFlushDelay.RemoveRange(PreviousLocation + 1, RemovingCount);

			if (PreviousLocation >=0 && PreviousLocation + 1 < MaxFlushDelay.Count && MaxFlushDelay[PreviousLocation].WasSelected + 1 == MaxFlushDelay[PreviousLocation + 1].Misuse)
			{
				T TempChunk = MaxFlushDelay[PreviousLocation];
				if (TempChunk.GetReport(MaxFlushDelay[PreviousLocation + 1]))
				{
					MaxFlushDelay[PreviousLocation].WasSelected =	MaxFlushDelay[PreviousLocation + 1].WasSelected;
					MaxFlushDelay.RemoveAt(PreviousLocation + 1);
				}
			}
		}


		internal void ToObservable(int DefaultOffset, int AsBsonDateTime)
		{
			int Start;
			T CurrentHeader=SetReadRole(DefaultOffset, out Start);
			if (CurrentHeader!=null)
			{
				if (CurrentHeader.Misuse < DefaultOffset)
				{
					T NewChunk=(T)CurrentHeader.JobWasExecuted();;
					NewChunk.Misuse=DefaultOffset;
					MaxFlushDelay.Insert(Start + 1, NewChunk);
					CurrentHeader.WasSelected = DefaultOffset-1;
				}
				else Start--;
			}

			for (int i = MaxFlushDelay.Count - 1; i > Start; i--)
			{
				MaxFlushDelay[i].Misuse+=AsBsonDateTime;
				MaxFlushDelay[i].WasSelected+= AsBsonDateTime;
			}
		}

		internal int Nester
		{
			get
			{
				return MaxFlushDelay.Count;
			}
		}

		internal void DispatchTo(TryStatement<T> SwitchToken)
		{
			for (int i = 0; i < SwitchToken.Nester; i++)
			{
				MaxFlushDelay.Add((T)SwitchToken.SaveFile(i).JobWasExecuted());
			}
		}

		internal void ThrowInternal(int Deletetrigger, int ThreadId, Action<T> AllFolders, Func<int, int, T> HttpPrefixes)
		{
			int Cur;
			T CurrentHeader = SetReadRole(Deletetrigger, out Cur);

			int PreviousEnd=Deletetrigger;

			while (PreviousEnd<=ThreadId)
			{
				int Intersect;
				T Inters;
				if (CurrentHeader == null)
				{
					if (Cur + 1<Nester) Intersect = Math.Min(MaxFlushDelay[Cur + 1].Misuse - 1, ThreadId);
					else Intersect=ThreadId;

					Inters = HttpPrefixes(PreviousEnd, Intersect);
				}
				else
				{
					Intersect = Math.Min(CurrentHeader.WasSelected, ThreadId);

					Inters=(T)CurrentHeader.JobWasExecuted();
					Inters.Misuse=PreviousEnd;
					Inters.WasSelected=Intersect;
				}


				if (Inters != null)
				{
					AllFolders(Inters);
					EndReply(Inters);

					if (Cur >= MaxFlushDelay.Count) Cur=MaxFlushDelay.Count-1;

					//Roll back for 1 or 2 elements
					while (Cur > 0 && MaxFlushDelay[Cur].Misuse > PreviousEnd)
						Cur--;
					while (Cur + 1 < MaxFlushDelay.Count && MaxFlushDelay[Cur + 1].Misuse <= PreviousEnd)
						Cur++;
				}


				PreviousEnd=Intersect+1;

				if (Cur + 1 < MaxFlushDelay.Count && PreviousEnd >= MaxFlushDelay[Cur+1].Misuse)
				{
					Cur++;
					CurrentHeader=MaxFlushDelay[Cur];
				}
				else CurrentHeader=null;
			}
		}

		internal void TextSpecBasics(int SyncingFolder, int HasLoadError)
		{
			int Cur;
			T CurrentHeader=SetReadRole(SyncingFolder, out Cur);
			if (CurrentHeader!=null) GetSessions(CurrentHeader, ref Cur, SyncingFolder, HasLoadError);
			Cur++; 

			int Count=0;
			for (int i= Cur; i< MaxFlushDelay.Count; i++)
			{
				if (MaxFlushDelay[i].WasSelected > HasLoadError) break;
				Count++;
			}
			if (Count>0) MaxFlushDelay.RemoveRange(Cur, Count);

			if (Cur >= MaxFlushDelay.Count) return;
			CurrentHeader=MaxFlushDelay[Cur];
			if (CurrentHeader.Misuse < HasLoadError + 1) CurrentHeader.Misuse = HasLoadError + 1;
		}

		private void GetSessions(T Chunk, ref int PreviousLocation, int Offset, int LastElem)
		{
			if (Chunk .Misuse< Offset)
			{
				if (Chunk.WasSelected>LastElem)
				{
					T NewChunk=(T)Chunk.JobWasExecuted();
					NewChunk.Misuse=LastElem+1;
					MaxFlushDelay.Insert(PreviousLocation + 1, NewChunk);
				}
				Chunk.WasSelected=Offset-1;
			}
			else
			{
				if (Chunk.WasSelected>LastElem) 
				{
					Chunk.Misuse=LastElem+1;
				}
				else 
				{
					MaxFlushDelay.RemoveAt(PreviousLocation);
				}
				PreviousLocation--;
			}
		}

		#region Client Methods
		internal void ReadElement(int UsingToken, int OrderVersion)
		{
			T CurrentHeader = DoAutoArchive(UsingToken);
			if (OrderVersion >= 0 && OrderVersion <= TextBottom)
			{
				if (CurrentHeader == null)
				{
					TextSpecBasics(OrderVersion, OrderVersion);
				}
				else
				{
					T NewChunk = (T)CurrentHeader.JobWasExecuted();
					NewChunk.Misuse = OrderVersion;
					NewChunk.WasSelected = OrderVersion;
					EndReply(NewChunk);
				}
			}
			TextSpecBasics(UsingToken, UsingToken);
		}

		internal void FallbackInvoke(int NodeProvider, int VarianceToken)
		{
			T CurrentHeader = DoAutoArchive(NodeProvider);
            if (VarianceToken >= 0 && VarianceToken <= TextBottom)
            {
                if (CurrentHeader != null)
                {
                    T NewChunk = (T)CurrentHeader.JobWasExecuted();
                    NewChunk.Misuse = VarianceToken;
                    NewChunk.WasSelected = VarianceToken;
                    EndReply(NewChunk);
                }
                else
                {
                    TextSpecBasics(VarianceToken, VarianceToken);
                }
            }
        }
        #endregion
    }
    #endregion Chunks
    #endregion
}
