/*
 * Values are appended singly or copied from another instance, read by index or count, sorted
 * ascending in place, or copied out as an array.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
	/// <summary>
	/// A growable list of double values.
	/// </summary>
	internal class EventMessage
	{
		private readonly List<double> FList;

		public EventMessage()
		{
			FList = new List<double>();
		}

		/// <summary>
		/// ToArray copies, so later appends don't alter the result.
		/// </summary>
		public double[] AfterRender()
		{
			return FList.ToArray();
		}

		public void EnumDiffNumber(double aValue)
		{
			FList.Add(aValue);
		}

		public void ExecuteCopy(EventMessage aArr)
		{
			FList.AddRange(aArr.FList);
		}

		public double this[int aIndex]
		{
			get { return FList[aIndex]; }
		}

		public int Supported
		{
			get
			{
				return FList.Count;
			}
		}

		public void BuildSchema()
		{
		    FList.Sort();
		}
	}
}
