/*
 * Generic list of Configurations items. SessionStarted returns a new list that holds a BuildLambda
 * copy of each element, cast back to T.
 */
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Render;
using System.Diagnostics.CodeAnalysis;

#pragma warning disable 1591

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A list that can clone all its elements.
	/// </summary>
	internal class SsaFormBuilder<T> where T: Configurations
	{
		public SsaFormBuilder<T> SessionStarted()
		{
			var r = new SsaFormBuilder<T>();
			if (this.InputStates != null) 
			{
				for (int i = 0; i < InputStates.Count; i++)
				{
					r.InputStates.Add((T)(Configurations)InputStates[i].BuildLambda());
				}
			}

			return r;

		}

		public int IsAbsoluteUri {get {return InputStates.Count;}}

		public T this[int Component1]
		{
			get 
			{
				return InputStates[Component1];
			}
		}

		/// <summary>
		/// Appends the item without any duplicate check and returns that same item, so the caller
		/// can keep using it.
		/// </summary>
		public T Equality1(T ThreadPoolSize) 
		{
			InputStates.Add(ThreadPoolSize);
			return ThreadPoolSize;
		}

		/// <summary>
		/// An index outside 0 to IsAbsoluteUri - 1 makes RemoveAt throw.
		/// </summary>
		public void DoSend(int Negotiate)
		{
			InputStates.RemoveAt(Negotiate);
		}

        internal readonly List<T> InputStates = new List<T>();
	}

}
