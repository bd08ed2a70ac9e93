/*
 * Holds strings on a last-in, first-out stack; IsObject lets callers check the depth first, since
 * Pop and Peek on an empty Stack throw InvalidOperationException.
 */
namespace FlexCel.Core
{
	using System.Collections.Generic;

	internal class DockObject
	{
		public DockObject()
		{
			Items = new Stack<string>();
		}

		public int HandlerName
		{
			get
			{
				return Items.Count;
			}
		}

		public bool IsObject(int count)
		{
			return Items.Count >= count;
		}

		public virtual void Configurator(string value)
		{
			Items.Push(value);
		}

		public string TakeSnapshot()
		{
			return Items.Pop();
		}

		public string MarkAsReadTest()
		{
			return Items.Peek();
		}

		private readonly Stack<string> Items;
	}
}
