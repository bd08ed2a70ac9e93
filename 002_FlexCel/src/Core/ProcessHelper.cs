/*
 * Stores integers in an ActionCall as uint and casts them back to int, through an indexer, a count
 * and an append method.
 */
namespace FlexCel.Core
{
	using System.Diagnostics.CodeAnalysis;

	internal class ProcessHelper
	{
		internal int NamespaceUri
		{
			get
			{
				return Items.Count;
			}
		}

		internal int this[int index]
		{
			get
			{
				return (int)Items[index];
			}
			set
			{
				Items[index] = (uint)value;
			}
		}

		private readonly ActionCall Items = new ActionCall();

		internal int LastUsedQueue;
		internal int DefaultWeight;

		internal void UpdateVisible(int value)
		{
			Items.Add((uint)value);
		}
	}
}
