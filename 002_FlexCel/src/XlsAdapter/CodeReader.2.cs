/*
 * Wraps a list of T. Every mutator sets MainAssembly, while Array1 becomes true only when
 * EnumMembers sorts the list with AdditionRole; appending resets it. CopyValue and IsConvertible
 * forward their arguments to each item in index order.
 */
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	internal class CodeReader<T> where T: CoreTick
	{
		protected List<T> Digested;
		protected IComparer<T> AdditionRole;

		/// <summary>
		/// True right after EnumMembers; TestRoundTrip sets it back to false.
		/// </summary>
		protected bool Array1;	
		/// <summary>
		/// Set by each mutator; nothing in this class clears it.
		/// </summary>
		protected bool MainAssembly;	
		internal CodeReader()
		{
			Array1 = false;
			Digested = new List<T>();
		}

		internal void TestRoundTrip(T SubscriptionId)
		{
			Digested.Add(SubscriptionId);

			Array1 = false;
			MainAssembly = true;
		}

		internal void IsSome(int RemovalLength, T FavoriteSites)
		{
			Digested.Insert(RemovalLength, FavoriteSites);
			MainAssembly = true;
		}

		protected void StaticProperty(T OriginalObject, int MyProperty)
		{
			Digested[MyProperty] = OriginalObject;
			MainAssembly = true;
		}

		internal T this[int ColonToken]
		{
			get
			{
				return Digested[ColonToken];
			}
			set
			{ 
				StaticProperty(value, ColonToken);
			}
		}

		internal int CurrentManager
		{ get {return Digested.Count;}}

		internal void CopyValue(FlexCel.Core.TXlsCellRange Assets, int CorrelationId, int HasFields, JsonPosition Rollovers, bool UniqueKey)
		{			
			for (int a = 0; a < CurrentManager; a++) 
			{
				this[a].LineNumberTest(Assets, CorrelationId, HasFields, Rollovers, UniqueKey);
			}			
		}

		internal void IsConvertible(FlexCel.Core.TXlsCellRange Northing, int RootUrl, int BaseUri, JsonPosition AppDomainID)
		{
			for (int a = 0; a < CurrentManager; a++) 
			{
				this[a].SetVerbose(Northing, RootUrl, BaseUri, AppDomainID);
			}			
		}

		internal void EnumMembers()
		{			
			// No code here assigns AdditionRole; when it is null, List.Sort uses
			// Comparer<T>.Default.
			Digested.Sort(AdditionRole);
			Array1 = true;
			MainAssembly = true;
		}

		internal void EndBreakLease(int HasGet)
		{
			Digested.RemoveAt(HasGet);
			MainAssembly = true;
		}

		/// <summary>
		/// Like the other mutators this sets MainAssembly when an item is removed.
		/// </summary>
		internal void FillRectangle(T CopiedFiles)
		{
			if (Digested.Remove(CopiedFiles)) MainAssembly = true;
		}
	}
}
