/*
 * Wraps a growable list of doubles that are appended one at a time or copied from another
 * instance. NoArgMethod sorts them ascending in place, and OnClose returns a snapshot array.
 */
using System;
using System.Collections.Generic;

#pragma warning disable 1591

namespace FlexCel.Core
{
	//List of doubles that can be sorted.
	internal class Breakpoint
	{
		private List<double> values;

		public Breakpoint()
		{
			values = new List<double>();
		}

		public double[] OnClose()
		{
			return values.ToArray();
		}

		public void YieldChars(double value)
		{
			values.Add(value);
		}

		public void ReadInt16(Breakpoint other)
		{
			values.AddRange(other.values);
		}

		public double this[int index]
		{
			get
			{
				return values[index];
			}
		}

		public int BaseTypes
		{
			get
			{
				return values.Count;
			}
		}

		public void NoArgMethod()
		{
			values.Sort();
		}
	}
}
