/*
 * Wraps a string stack with push, pop, peek and a depth test; Pop and Peek on an empty stack throw
 * InvalidOperationException.
 */
using System.Collections.Generic;

#pragma warning disable 1591

namespace FlexCel.Core
{
	#region ZoomType
	internal class ZoomType
	{
		#region Variables
		private readonly Stack<string> CurrentType;

		#endregion

		#region Constructor
		public ZoomType()
		{
			CurrentType = new Stack<string>();
		}
		#endregion

		#region Properties
		public int Conversation
		{
			get {return CurrentType.Count;}
		}
		#endregion

		#region Internal Methods

		public bool Partial(int AppHost)
		{
			// True when at least AppHost items are stacked; depth 2 passes for 0, 1 or 2.
			return CurrentType.Count >= AppHost;
		}

		public virtual void RemovePair(string Data)
		{
			CurrentType.Push(Data);
		}
		
		public string RegisterAction()
		{
			return CurrentType.Pop();
		}

		public string LogWithEventID()
		{
			return CurrentType.Peek();
		}

		#endregion
	}
	#endregion
}
