/*
 * An ordered list of WhereChildA runs that is created lazily. AddStatement allocates the instance
 * only on the first non-null run, so callers hold null until then. Equality and hashing compare
 * the runs one by one, in order. RelativeUrls and TestDecimal return a copy whose runs each pass
 * through LogOnModel.TestReplace.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class InputMessage
	{
		readonly List<WhereChildA> _runs;

		private InputMessage()
		{
			_runs = new List<WhereChildA>();
		}

		internal static void AddStatement(ref InputMessage DebuggerCore, WhereChildA OrderType)
		{
			// AddStatement never adds null, and a null reference stands for a list with no runs.
			if (OrderType == null) return;
			if (DebuggerCore == null) DebuggerCore = new InputMessage();
			DebuggerCore._runs.Add(OrderType);
		}

		internal int SocketTimeout => _runs.Count;

		internal WhereChildA this[int CanThrow] => _runs[CanThrow];

		public override bool Equals(object BooleanValue)
		{
			InputMessage other = BooleanValue as InputMessage;
			if (other == null) return false;
			if (_runs.Count != other._runs.Count) return false;
			for (int i = 0; i < _runs.Count; i++)
			{
				if (!Object.Equals(_runs[i], other._runs[i])) return false;
			}
			return true;
		}

		/// <summary>
		/// The hash is built from the runs, so equal lists hash alike.
		/// </summary>
		public override int GetHashCode()
		{
			unchecked
			{
				int Result = _runs.Count;
				for (int i = 0; i < _runs.Count; i++)
				{
					// With one run whose hash is 5, the result is 1*31+5 = 36. The unchecked block
					// lets the multiplication wrap instead of throwing.
					Result = Result * 31 + (_runs[i] == null ? 0 : _runs[i].GetHashCode());
				}
				return Result;
			}
		}


		internal InputMessage RelativeUrls()
		{
			InputMessage dRuns = new InputMessage();
			foreach (WhereChildA run in _runs)
			{
				dRuns._runs.Add((WhereChildA)(object)LogOnModel.TestReplace(run, null));
			}
			return dRuns;
		}

		internal static InputMessage TestDecimal(InputMessage DatePlaced)
		{
			if (DatePlaced == null) return null;
			return DatePlaced.RelativeUrls();
		}
	}


}
