/*
 * Keeps an ordered list of records behind an indexer and tracks two flags. One is set after
 * sorting and cleared by HeadAsync or a swap; the other is set by every add, insert, replace, sort
 * and removal. The two range-update loops forward their arguments to every record in list order.
 * LineManager specializes the list for SingleVNode, adding an in-place swap and plain accessors.
 */
namespace FlexCel.XlsAdapter
{
	using System;
	using System.Collections.Generic;
	using System.Collections;
	using FlexCel.Core;


	class LispReader<T> where T: CsrfFixture
	{
		protected List<T> UnaryAddress;
		protected IComparer<T> ChildModels;
		/// <summary>
		/// Sorted flag: true only after GetLines4, until the next HeadAsync or swap.
		/// </summary>
		protected bool InpcProperty;
		/// <summary>
		/// Change flag: set by each mutating method here; nothing in these classes clears it.
		/// </summary>
		protected bool OldParameter;

		internal LispReader ()
		{
			InpcProperty = false;
			UnaryAddress = new List<T> ();
		}

		internal void HeadAsync (T LocationsBag)
		{
			UnaryAddress.Add (LocationsBag);
			InpcProperty = false;
			OldParameter = true;
		}

		internal void FromSlaveOk(int OpenWindows, T ExtraMembers)
		{
			UnaryAddress.Insert(OpenWindows, ExtraMembers);
			OldParameter = true;
		}

		protected void AddAwaiter(T IsCollapsed, int DelaySign)
		{
			UnaryAddress[DelaySign] = IsCollapsed;
			OldParameter = true;
		}

		/// <summary>
		/// Assigning through the indexer goes through AddAwaiter, so it also marks the list as
		/// changed.
		/// </summary>
		internal T this[int RecoveryResult]
		{
			get { return UnaryAddress[RecoveryResult]; }

			set { AddAwaiter(value,RecoveryResult); }
		}

		internal int Venues
		{
			get { return UnaryAddress.Count; }
		}

		internal void SpecTestDivInt(TXlsCellRange CodeColumn, int AffectedEntity, int ServerCount, ParseMode Updated, bool SourceContext)
		{
			for (int i = 0; i < Venues; i++)
				this[i].Comments(CodeColumn, AffectedEntity, ServerCount, Updated, SourceContext);
		}

		internal void EndOfWord2(TXlsCellRange Invoked, int IsAssembly, int RawImage, ParseMode Predecessors)
		{
			for (int i = 0; i < Venues; i++)
				this[i].Report2(Invoked, IsAssembly, RawImage, Predecessors);
		}

		internal void GetLines4 ()
		{
			// Sorts with ChildModels; as with List.Sort, equal items may not keep their relative
			// order.
			UnaryAddress.Sort (ChildModels);
			InpcProperty = true;
			OldParameter = true;
		}

		/// <summary>
		/// Removes the item at position index.
		/// </summary>
		/// <param name="EventParsing">The index.</param>
		internal void GetValueFromY(int EventParsing)
		{
			UnaryAddress.RemoveAt(EventParsing);
			OldParameter = true;
		}

		/// <summary>
		/// Removes item from the list.
		/// </summary>
		/// <param name="StartDate">Item to remove.</param>
		internal void CreateAbout(T StartDate)
		{
			// Like the other changes, this removal sets the modified flag.
			UnaryAddress.Remove(StartDate);
			OldParameter = true;
		}
	}


	class LineManager : LispReader<SingleVNode>
	{
		internal LineManager () :base()
		{
		}

		internal void ErrorException(int BackgroundFill, int TestClient)
		{
			// Swaps two positions in place and drops the sorted flag, since the order may no
			// longer follow the comparer.
			SingleVNode Any1 = UnaryAddress[BackgroundFill];
			UnaryAddress[BackgroundFill] = UnaryAddress[TestClient];
			UnaryAddress[TestClient] = Any1;

			InpcProperty = false;
		}

		internal int EnsureContains() {return UnaryAddress.Count;}
		
		/// <summary>
		/// Returns the item at the index without removing it.
		/// </summary>
		internal SingleVNode PopAndAppend (int FavoriteNumber)
		{
			return this[FavoriteNumber];
		}


		internal int WindowClosing(int Value5) {return Value5;}
	}
}
