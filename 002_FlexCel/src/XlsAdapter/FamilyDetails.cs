using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A list of objects, ordered by an index.
	/// </summary>
	internal class FamilyDetails: List<NancyContext> //Cell flags are not stored here. Cell positions are stored here because of fragmentation.
	{
		#region Constructor
		/// <summary>
		/// Creates a new Sid with the given capacity.
		/// </summary>
		/// <param name="LastListType"></param>
		public FamilyDetails(int LastListType)
			: base(LastListType)
		{}
		#endregion

		#region Abstract methods and properties

		#region List methods
		/// <summary>
		/// Setting through the indexer goes through TestLength0, so the hash hooks fire and the old
		/// item is released.
		/// </summary>
		new public NancyContext this[int AllowDropOrder]
		{
			get 
			{
				return (NancyContext)base[AllowDropOrder];
			}
			set 
			{
				TestLength0(AllowDropOrder, value);
			}
		}

		/// <summary>
		/// Assigns the hash position of the new Cf at index = position.
		/// 
		/// The implementation of this method is necessary if client code 
		/// is using the hash array to access the Cf directly.
		/// </summary>
		public virtual void HidesByName(NancyContext ListDatabases, int Updated)
		{
		}

		/// <summary>
		/// Clears the hash value corresponding to the Cf at the given index. 
		/// If both the Cf references are the same, calling this method is 
		/// equivalent to ClearHashPosition(index).
		/// 
		/// The implementation of this method is necessary if client code 
		/// is using the hash array accesse Cf directly
		/// </summary>
		public virtual void FindChildren(NancyContext CurrentProcess, int Trigger)
		{
		}
		#endregion

		#endregion

		#region Public Interface

		/// <summary>
		/// Deletes the Cf at position i
		/// </summary>
		/// <param name="IssueDate">item index</param>
		public void Nominate(int IssueDate)
		{
			NancyContext OpenWith = this[IssueDate];
			this.FindChildren(OpenWith, IssueDate);

			// FindChildren runs first so the hook sees the item still at its index; EmitPredefined
			// then releases it before removal.
			OpenWith.EmitPredefined();
			RemoveAt(IssueDate);
		}

		/// <summary>
		/// Adds the given Cf at the given index position.
		/// This will also write the position into the hash array
		/// </summary>
		/// <param name="InheritsType">index to which Cf has to be added</param>
		public void HandleAsync(NancyContext InheritsType)
		{
			int PDBYES;
			// Replaces an item that already has the same column, otherwise inserts at the position
			// the search returned, keeping column order.
			if (FinalizeResult(InheritsType.SecondaryColor, out PDBYES))
				this[PDBYES] = InheritsType;
			else
				GetJobDetail(PDBYES, InheritsType);
		}


		/// <summary>
		/// Adds the given cell at the given position. Does no overwrite checking.
		/// </summary>
		/// <param name="DefaultToken"></param>
		/// <param name="KeyNonceStore"></param>
		public void GetJobDetail(int DefaultToken, NancyContext KeyNonceStore)
		{
			// No check for duplicate columns or order; callers must pass the position from the
			// search.
			base.Insert(DefaultToken, KeyNonceStore);
			HidesByName(KeyNonceStore, DefaultToken);
		}

		/// <summary>
		/// Sets the Cf at the given position. This will first clear the hash position at the given index.
		/// It will then update the hash array for the set Cf and finally set the Cf in the given position.
		/// </summary>
		/// <param name="IsVariadic">The index to which the Cf has to be set</param>
		/// <param name="IsZero">The non null Cf which has to be added at the index</param>
		public void TestLength0(int IsVariadic, NancyContext IsZero)
		{
			NancyContext OpenWith = this[IsVariadic];

			FindChildren(OpenWith, IsVariadic);

			OpenWith.EmitPredefined();
			base[IsVariadic] = IsZero;

			HidesByName(IsZero, IsVariadic);
		}

		/// <summary>
		/// Clears current Sid and resets to new empty Sid.
		/// </summary>
		public void TestMinute()
		{
			// Walks from the end so the index passed to FindChildren matches the item's current
			// position.
			for (int I = Count - 1; I >= 0; I--)
			{
				FindChildren(this[I], I);
			}

			CancelAsync();
			Clear();
		}

		/// <summary>
		/// Unlike Nominate, this removes without calling EmitPredefined on the item.
		/// </summary>
		internal void CreateDeco(int HasGetHashCode)
		{
			NancyContext OpenWith = this[HasGetHashCode];
			FindChildren(OpenWith, HasGetHashCode);

			RemoveAt(HasGetHashCode);
		}
		#endregion

		#region Internal Interface

		internal virtual int XrdElements
		{
			// Per-item value passed to the iterators below; subclasses can override it.
			get{return 1;}
		}
		#region Improvments to List.
		internal virtual long Include
		{
			get
			{
				int GetByExtension = 0;
				for (int I = Count - 1; I >= 0; I--)
				{
					GetByExtension += this[I].ClearDirtyFlag();
				}

				return GetByExtension;
			}
		}


		public int FindNews
		{
			get
			{
				int GetByExtension = 0;
				for (int I = Count - 1; I >= 0; I--)
				{
					GetByExtension += base[I].PreserveTag();
				}

				return GetByExtension;
			}
		}


		internal virtual long InsertAt(TXlsCellRange AllVariables)
		{
			long RetVal = 0;
			int PDBYES = Count;
			for (int I = 0; I < PDBYES; I++)
			{
				NancyContext Xf = this[I];
				int ModuleInfo = Xf.SecondaryColor;
				// Only items whose column lies within Left..Right inclusive are counted.
				if (ModuleInfo >= AllVariables.Left && ModuleInfo <= AllVariables.Right)
					RetVal += Xf.ClearDirtyFlag();
			}
			return RetVal;
		}
		#endregion
		#region Iterators
		/// <summary>
		/// Do not call this method to modify the items, because it won't raise events and redirector won't update the spreadsheet.
		/// </summary>
		/// <param name="EllipseOffset"></param>
		/// <param name="ConnectFailure"></param>
		/// <param name="Pathname"></param>
		public virtual void ActiveBuffer2(PlainStylizer EllipseOffset, ProdTypeB ConnectFailure, int Pathname)
		{
			int PDBYES = Count;
			for (int I = 0; I < PDBYES; I++)
			{
				this[I].MediaBubbling7(EllipseOffset, ConnectFailure, Pathname, XrdElements);
			}
		}

		/// <summary>
		/// Do not call this method to modify the items, because it won't raise events and redirector won't update the spreadsheet.
		/// </summary>
		/// <param name="UserMapper"></param>
		/// <param name="Inches"></param>
		/// <param name="CounterHelp"></param>
		public virtual void PEVerify(BlobHeapBuffer UserMapper, int Inches, MyArray CounterHelp)
		{
			int PDBYES = Count;
			for (int I = 0; I < PDBYES; I++)
			{
				this[I].GetConsoleMode(UserMapper, Inches, CounterHelp, true, XrdElements);
			}
		}

		/// <summary>
		/// Do not call this method to modify the items, because it won't raise events and redirector won't update the spreadsheet.
		/// </summary>
		/// <param name="FullUrl"></param>
		/// <param name="MD5Checksum"></param>
		/// <param name="Member2"></param>
		/// <param name="MessageLog"></param>
		internal virtual void IllegalAsync(PlainStylizer FullUrl, ProdTypeB MD5Checksum, int Member2, TXlsCellRange MessageLog)
		{
			// Nothing is done when the row is outside Top..Bottom.
			if (Member2 < MessageLog.Top || Member2 > MessageLog.Bottom)
				return;

			int PDBYES = Count;
			for (int I = 0; I < PDBYES; I++)
			{
				FamilyDetails SymbolTable = this;
				NancyContext Xf = SymbolTable[I];
				int ModuleInfo = Xf.SecondaryColor;
				if (ModuleInfo >= MessageLog.Left && ModuleInfo <= MessageLog.Right)
					Xf.MediaBubbling7(FullUrl, MD5Checksum, Member2, XrdElements);
			}
		}
		#endregion
		#region Search & Sort Methods
		/// <summary>
		/// Search by column that guesses the position from the column number itself and moves by
		/// the column gap. With columns 0,1,2,5,9 and a search for 5, the first guess is index 4
		/// (column 9), the next guess is 4 + (5 - 9) = 0, which clamps to FI = 0, and so on. On a
		/// miss, PassedModules holds the insertion point.
		/// </summary>
		internal bool AsJEnumerable(int ByNameLookup, out int PassedModules)
		{
			int FI = 0;
			PassedModules = ByNameLookup;
			int LI = Count - 1;

			while (true)
			{
				// Keeps the guess inside the window still being searched, which shrinks on each
				// step, so the loop ends.
				if (PassedModules > LI)
					PassedModules = LI;
				if (PassedModules < FI)
					PassedModules = FI;

				if (FI > LI)
				{
					return false;
				}

				int XfPos = this[PassedModules].SecondaryColor;
				if (XfPos == ByNameLookup)
					return true;

				if (XfPos > ByNameLookup)
				{
					LI = PassedModules - 1;
					PassedModules = PassedModules + (ByNameLookup - XfPos);
				}
				else
				{
					FI = PassedModules + 1;
					PassedModules = PassedModules + (ByNameLookup - XfPos);
				}
			}
		}

		internal bool FinalizeResult(int HasNext, out int IsSslRequired)
		{
			return AsJEnumerable(HasNext, out IsSslRequired);
		}

		internal void ForAttributes(TXlsCellRange IsInfoEnabled, int AddingSnapshot, int ApprovedScope, int RankCode, MvxImageCache HasGet)
		{
			int PDBYES = Count;
			for (int I = 0; I < PDBYES; I++)
			{
				// Every item is adjusted by RankCode before CreatePlugin receives the range.
				TestMovePoint(I, RankCode);
				this[I].CreatePlugin(IsInfoEnabled, AddingSnapshot, ApprovedScope, RankCode, HasGet);
			}
		}

		#endregion

		internal void StaleQueries(int Reputation, TXlsCellRange SpaRoom15, int IsDateTime, MvxImageCache IsSparse)
		{
			// Runs only when NamespaceStack is non-negative and equals LiteralDecimal.
			if (IsSparse.NamespaceStack < 0 || IsSparse.LiteralDecimal != IsSparse.NamespaceStack)
				return;

			if (Reputation < SpaRoom15.Top || Reputation > SpaRoom15.Bottom)
				return;

			if (IsDateTime == 0)
				return;

			// Walks from the right and stops at the first column left of the range. The list is
			// sorted, so every later item has a column to its right and is shifted by IsDateTime *
			// ColCount.
			for (int I = Count - 1; I >= 0; I--)
			{
				NancyContext Xf = this[I];
				int ModuleInfo = Xf.SecondaryColor;
				if (ModuleInfo < SpaRoom15.Left)
					break;

				// Shifts the column, reporting ErrTooManyColumns if it goes past Max_Columns.
				CallsiteInfo.EvaluateAll(ref ModuleInfo, IsDateTime * SpaRoom15.ColCount, FlxConsts.Max_Columns, XlsErr.ErrTooManyColumns); 
				GetSentences2(I, ModuleInfo);
			}
		}
		#endregion
		#region Virtual members
		/// <summary>
		/// Move cells id "From" in has to "To". Range checking is not done here.
		/// </summary>
		/// <param name="QueryProtocol"></param>
		/// <param name="PrivateGetter"></param>
		/// <param name="ToStringHelper"></param>
		internal virtual void DeleteArea(FamilyDetails QueryProtocol, MvxImageCache PrivateGetter, bool ToStringHelper)
		{
		}

		/// <summary>
		/// Copy all cells in from to to.
		/// </summary>
		/// <param name="TypeKeyword"></param>
		internal virtual void UnscaleSize(FamilyDetails TypeKeyword)
		{
		}

		/// <summary>
		/// Returns true if this Sid has cells.
		/// </summary>
		/// <returns></returns>
		internal virtual bool AsUInt64()
		{
			return Count > 0;
		}
		#endregion

		#region Internal Methods

		internal virtual void IsValidLambda(FamilyDetails FormIndex, MvxImageCache Counter8)
		{
			// Copying into itself would read a list that grows during the loop.
			if (FormIndex == this)
				XlsMessages.ThrowException(XlsErr.ErrInternal);

			if (FormIndex != null)
			{
				Capacity = Capacity + FormIndex.Count;
				for (int I = 0; I < FormIndex.Count; I++)
				{
					NancyContext toadd = FormIndex[I].JobsPaused(Counter8);
					Add(toadd);
					// The index given is the new position in this list.
					HidesByName(toadd, Count - 1);
				}
			}
		}



		internal void CancelAsync()
		{
			for (int I = Count - 1; I >= 0; I--)
			{
				this[I].EmitPredefined();
			}
		}

		internal void EndOfLine5(int PersonType, int Indexed)
		{
			base[PersonType]=base[PersonType].ReadUsingInfo(Indexed);
		}

		internal void GetSentences2(int LastAccessDate, int Amount)
		{
			base[LastAccessDate]=base[LastAccessDate].AddressFrom(Amount);
		}

		internal void FileModified(int IsMacro)
		{
			base[IsMacro]=base[IsMacro].AddMetadata(-1);
		}

		private void TestMovePoint(int Region, int CanSet)
		{
			base[Region]=base[Region].AddMetadata(CanSet);
		}
		#endregion
	}
}
