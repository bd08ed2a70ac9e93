/*
 * Holds a list of SecretStore items and forwards each range, rename and reference operation to
 * every non-null item, in list order. AddToNamespace fills another EventField with per-item copies
 * made by GetTPForType. Null slots stay null in the copy, so positions in both lists line up.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class EventField<K, T> where K : InstanceOption where T : SecretStore<K>
	{
		private readonly List<T> Filler;
		internal EventField()
		{
			Filler = new List<T>();
		}

		/// <summary>
		/// Returns the same list instance, not a copy, so callers that add or remove items change
		/// what the loops below visit.
		/// </summary>
		internal List<T> NodeValue
		{
			get
			{
				return Filler;
			}
		}

		internal void ArrayOrder(TXlsCellRange Neighborhood, int ObjectIdType, int HomePath, MessageSender ComboBox)
		{
			for (int i = 0; i < NodeValue.Count; i++)
			{
				T val = NodeValue[i];
				if (val is null) continue;
				val.FindOrderSeats(Neighborhood, ObjectIdType, HomePath, ComboBox);
			}
		}

		internal virtual void AddToNamespace(EventField<K, T> ToolItem, MessageSender ReadBufferFull)
		{
			for (int i = 0; i < Filler.Count; i++)
			{
				// Appends instead of replacing, so any items the target already holds stay ahead
				// of the copies.
				ToolItem.Filler.Add(Filler[i] == null ? default(T) : (T)Filler[i].GetTPForType(ReadBufferFull));
			}
		}

		internal void GetFamily(TXlsCellRange AllAfter, int MoveLayerUp, int IsBsonDateTime, MessageSender TypeParsers)
		{
			for (int i = 0; i < NodeValue.Count; i++)
			{
				T val = NodeValue[i];
				if (val is null) continue;
				val.CreateWrapper(AllAfter, MoveLayerUp, IsBsonDateTime, TypeParsers);
			}
		}

		internal void SimpleCast(string Following, string Deletions)
		{
			for (int i = 0; i < NodeValue.Count; i++)
			{
				T val = NodeValue[i];
				if (val is null) continue;
				val.RegisterLocal(Following, Deletions);
			}
		}

		internal void AddInstance(int NumberToLimit, int SubName, EventReference IsEventBus)
		{
			for (int i = 0; i < NodeValue.Count; i++)
			{
				T val = NodeValue[i];
				if (val is null) continue;
				val.CloseTarget(NumberToLimit, SubName, IsEventBus);
			}
		}		
	}
}
