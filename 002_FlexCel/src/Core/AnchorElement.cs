/*
 * Holds a last-in, first-out stack of NullAstType entries that callers push, pop and measure, and
 * can rewrite the top entry in place.
 */
using FlexCel.Core;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Collections;

#pragma warning disable 0169

namespace FlexCel.Core
{
	#region class AnchorElement
	internal class AnchorElement
	{
		private readonly Stack<NullAstType> _idJob;

		public AnchorElement()
		{
			_idJob = new Stack<NullAstType>();
		}

		public int EventHour
		{
			get { return _idJob.Count; }
		}

		public bool SetContent(int typeInt)
		{
			return _idJob.Count >= typeInt;
		}

		public virtual void ColumnCount(NullAstType slot) 
		{
			_idJob.Push(slot);
		}

		public NullAstType AllWord()
		{
			return _idJob.Pop();
		}

		/// <summary>
		/// Replaces the top entry only when its TypeOperand or Rankdir is positive, carrying both
		/// values over and setting two EventC values; Peek throws on an empty stack.
		/// </summary>
		internal void IntField()
		{
			NullAstType par = _idJob.Peek();
			if (par.TypeOperand > 0 || par.Rankdir > 0) 
			{
				_idJob.Pop();
				_idJob.Push(new NullAstType(par.Rankdir, EventC.Decimal128, par.TypeOperand, EventC.LicenseFile));
			}
		}
	}
	#endregion
}
