/*
 * Keeps an ordered in-memory list of child objects and reports each position change to two virtual
 * hooks: DeleteBranch after a child takes an index, and GetRedirect before a child leaves one.
 * Append, insert, indexer set, remove, clear and copy all go through these hooks, so subclasses
 * can track where children sit. Slots may hold null, and the hooks, totals and per-child calls
 * skip nulls where they check for them.
 */
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	internal class ChildPrivate<T> : BlobRequest where T: Shortie //This is a contained object with children stored in memory.
	{
		#region Private Members
		protected readonly List<T> MiniWeb;

		internal ChildPrivate()
		{
			MiniWeb = new List<T>();
		}
		#endregion

		#region Public Interface
		internal void TestMapByte(T OpenDocuments)
		{
			MiniWeb.Add(OpenDocuments);
			// After Add the count already includes the new child, so Changing - 1 is its index;
			// with 2 items before, the hook gets 2.
			DeleteBranch(OpenDocuments, Changing - 1);
		}

		internal void BuildBot(int TrimTo, T IsNestedFamily)
		{
			MiniWeb.Insert(TrimTo, IsNestedFamily);
			DeleteBranch(IsNestedFamily, TrimTo);
		}

		/// <summary>
		/// The old child is released at its index before the slot is overwritten, and a null
		/// replacement gets no DeleteBranch call.
		/// </summary>
		protected void GetCookieName(T TravelTime, int LBracketToken)
		{
			if (MiniWeb[LBracketToken] != null)
				GetRedirect(MiniWeb[LBracketToken], LBracketToken);
			MiniWeb[LBracketToken] = TravelTime;
			if (TravelTime != null)
				DeleteBranch(TravelTime, LBracketToken);
		}

		internal T this[int Easting]
		{
			get { return MiniWeb[Easting]; }
			set { GetCookieName(value, Easting); }
		}

		internal virtual void GetScriptState(int TypeFormat)
		{
			// The hook runs before RemoveAt so it still sees the child at its old index.
			GetRedirect(MiniWeb[TypeFormat], TypeFormat);
			MiniWeb.RemoveAt(TypeFormat);
		}

		internal virtual void DeleteBranch(T TimeFormatDays, int Mapped1)
		{
		}

		internal virtual void GetRedirect(T Param1, int WhileToken)
		{
		}

		internal int Changing { get { return MiniWeb.Count; } }

		public virtual void EditColor()
		{
			// Each child is released at its own index, last to first, before the list is emptied.
			for (int I = Changing - 1; I >= 0; I--)
			{
				GetRedirect(MiniWeb[I], I);
			}

			MiniWeb.Clear();
		}

		protected virtual T DoSecondPhase(T TokenValue, MvxImageCache BoolNull)
		{
			return (T)Shortie.GetOperator(TokenValue, BoolNull);
		}

		internal virtual void TypeToString(ChildPrivate<T> Filepath, MvxImageCache MockTaskItems)
		{
			if (Filepath == null)
				return;

			// Copying a list into itself would read items while appending to the same list, so
			// that case throws.
			if (Filepath.MiniWeb == MiniWeb)
				XlsMessages.ThrowException(XlsErr.ErrInternal);

			List<T> myList = MiniWeb;
			// Capacity grows once up front; with 3 items here and 2 in the source, the copies land
			// at indexes 3 and 4.
			myList.Capacity = myList.Capacity + Filepath.Changing;
			for (int I = 0; I < Filepath.Changing; I++)
			{
				T ToAdd = this.DoSecondPhase(Filepath[I], MockTaskItems);
				MiniWeb.Add(ToAdd);
				// Passes the new position in this list.
				DeleteBranch(ToAdd, Changing - 1);
			}
		}

		internal virtual long AddedItems
		{
			get
			{
				// Totals are summed in an int and widened to long on return.
				int GetByExtension = 0;
				for (int I = Changing - 1; I >= 0; I--)
				{
					T OpenWith = MiniWeb[I];
					if (OpenWith != null)
						GetByExtension += OpenWith.WhenLoop();
				}

				return GetByExtension;
			}
		}

		internal virtual long ImageLoader
		{
			get
			{
				int GetByExtension = 0;
				for (int I = Changing - 1; I >= 0; I--)
				{
					T OpenWith = MiniWeb[I];
					if (OpenWith != null)
						GetByExtension += OpenWith.InvokeCompiler();
				}
				return GetByExtension;
			}
		}

		public virtual void GetBitmap(PlainStylizer DocType, ProdTypeB ArchiveEvery, int MyCookie)
		{
			// The count is read once, so the loop covers only the children present when it starts.
			int PDBYES = MiniWeb.Count;
			for (int I = 0; I < PDBYES; I++)
			{
				T OpenWith = MiniWeb[I];
				if (OpenWith != null)
					OpenWith.GetIdAsync(DocType, ArchiveEvery, MyCookie);
			}
		}

		public virtual void LogData(BlobHeapBuffer PathInfo, int LineTrackers, MyArray MinLevel)
		{
			int PDBYES = MiniWeb.Count;
			for (int I = 0; I < PDBYES; I++)
			{
				T OpenWith = MiniWeb[I];
				if (OpenWith != null)
					OpenWith.ResetContext(PathInfo, LineTrackers, MinLevel);
			}
		}
		#endregion
	}
}
