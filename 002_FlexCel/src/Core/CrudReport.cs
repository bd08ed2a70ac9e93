using System.Collections.Generic;

namespace FlexCel.Core
{
	/// <summary>
	/// Converts a tree that defines an Excel formula to an RPN stack.
	/// </summary>
	internal class CrudReport
	{
		#region Variables
		/// <summary>
		/// Works as a last-in, first-out stack of text fragments while an RPN formula is assembled.
		/// </summary>
		private readonly Stack<string> fStack;
		#endregion

		public CrudReport()
		{
			fStack = new Stack<string>();
		}

		public int Features => fStack.Count;
		

        /// <summary>
        /// True when at least OptionIndex items are available to pop.
        /// </summary>
        public bool ParseLineRange(int OptionIndex)
		{
			return fStack.Count >= OptionIndex;
		}
		public virtual void SetIsRequired(string WaitingForLock)
		{
			fStack.Push(WaitingForLock);
		}
		public string ReadUndefined()
		{				
			return fStack.Pop();
		}

		public string GetAddress()
		{
			return fStack.Peek();
		}
	}
}
