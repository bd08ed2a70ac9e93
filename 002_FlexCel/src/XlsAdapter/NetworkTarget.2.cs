/*
 * Wraps a list of SetUpFixture-derived items and reports changes to subclasses through two hooks.
 * IsNextToMargin runs when an item is placed at an index, and UpdateLevels runs when one leaves.
 * Add, insert, indexed set, removal, clear and merge all route through these hooks, so an override
 * sees the positions involved. The remaining members sum sizes over the items or pass a write or
 * copy call to each non-null item.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	internal class NetworkTarget<T> : FlushTimeMeter where T: SetUpFixture
	{	
		protected readonly List<T> UriHttps;

		internal NetworkTarget()
		{
			UriHttps = new List<T>();
		}

		internal void FindLoops(T Values6)
		{
			UriHttps.Add(Values6);
			IsNextToMargin(Values6, NumberUpdated - 1);
		}

		internal void ReadTypes(int AsBsonArray, T VimBufferData)
		{
			UriHttps.Insert(AsBsonArray, VimBufferData);
			// Only the inserted item is reported; the items after it move up one index without a
			// hook call.
			IsNextToMargin(VimBufferData, AsBsonArray);
		}

		protected void GetRefValue(T IsAutoLayout, int SomeStrings)
		{
			// The old occupant is reported before it is overwritten. Null slots skip the hook on
			// either side, so assigning null just empties the slot.
			if (UriHttps[SomeStrings] != null)
			{
				UpdateLevels(UriHttps[SomeStrings], SomeStrings);
			}
			UriHttps[SomeStrings] = IsAutoLayout;
			if (IsAutoLayout != null)
			{
				IsNextToMargin(IsAutoLayout, SomeStrings);
			}
		}

		internal T this[int ConversationId]
		{
			get { return UriHttps[ConversationId]; }
			set { GetRefValue(value, ConversationId); }
		}

		internal virtual void TestDistinctE(int IsCaptured)
		{
			// UpdateLevels runs first, while the item is still at that index.
			UpdateLevels(UriHttps[IsCaptured], IsCaptured);
			UriHttps.RemoveAt(IsCaptured);
		}

		internal virtual void IsNextToMargin(T ScriptArgs, int ValueTwo)
		{
		}

		internal virtual void UpdateLevels(T ParsedOperator, int DocComment)
		{
		}
	
		internal int NumberUpdated
		{
			get { return UriHttps.Count; }
		}

		public virtual void ReadFromXml()
		{
			// Walks from the last index down, reporting each item with its current index, and only
			// then empties the list.
			for (int a = NumberUpdated - 1; a >= 0; a--)
			{
				UpdateLevels(UriHttps[a], a);
			}
			UriHttps.Clear();
		}

		protected virtual T VariadicArgs3d(T FciEnergy, HorzJoinRec EqualsSign)
		{
			return SetUpFixture.EmitEmbedded(FciEnergy, EqualsSign) as T;
		}

		internal virtual void SetAssign(NetworkTarget<T> SelectionBrush, HorzJoinRec CreatedOnUtc)
		{
			if (SelectionBrush == null) return;
			// Merging a list into itself is rejected, because the loop bound reads
			// SelectionBrush.NumberUpdated and that count would keep growing as items are
			// appended.
			if (SelectionBrush.UriHttps == UriHttps) XlsMessages.ThrowException(XlsErr.ErrInternal);

			List<T> NewList = UriHttps;
			NewList.Capacity = NewList.Capacity + SelectionBrush.NumberUpdated;
			for (int a = 0; a < SelectionBrush.NumberUpdated; a++)
			{
				// Each source item is copied through VariadicArgs3d with CreatedOnUtc. The default
				// copies through SetUpFixture.EmitEmbedded, and the as-cast gives null for a
				// result that is not a T.
				T EmbeddedObj = VariadicArgs3d(SelectionBrush[a], CreatedOnUtc);
				UriHttps.Add(EmbeddedObj);
				// The index given is the new position in this list.
				IsNextToMargin(EmbeddedObj, NumberUpdated - 1);
			}
		}

		internal virtual long LoggedInUser
		{
			get
			{
				int Len = 0;
				for (int a = NumberUpdated - 1; a >= 0; a--)
				{
					T item = UriHttps[a];
					if (item != null)
					{
						// Null slots add nothing. This property sums OnEndRequest, while SetOnly
						// below sums IndexOf.
						Len += item.OnEndRequest();
					}
				}
				return Len;
			}
		}

		internal virtual long SetOnly
		{
			get
			{
				int MemSize = 0;
				for (int a = NumberUpdated - 1; a >= 0; a--)
				{
					T item = UriHttps[a];
					if (item != null)
					{
						MemSize += item.IndexOf();
					}
				}
				return MemSize;
			}
		}

		public virtual void CompareLambda(RenderStatus MetaReadRole, BsonInfo SubTenantName, int ButtonText)
		{
			// Count is read once, so the loop covers only the items present when it starts.
			for (int Count = UriHttps.Count, i = 0; i < Count; i++)
			{
				T item = UriHttps[i];
				if (item != null) item.IsMinima(MetaReadRole, SubTenantName, ButtonText);
			}
		}

		public virtual void InitProperties(BackingField ZoomComboBox, int Param2, InsertPosition MergePolicy)
		{
			for (int Count = UriHttps.Count, i = 0; i < Count; i++)
			{
				T item = UriHttps[i];
				if (item != null)  item.AddCandidates(ZoomComboBox, Param2, MergePolicy);
			}
		}
	}
}
