/*
 * Compares key arrays for hashed collections, treating elements as equal when their converted
 * Excel-allowed values are equal.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class SimpleNode: IEqualityComparer<object[]>
	{
		public bool Equals(object[] x, object[] y)
		{
			// Arrays of different lengths never match, and a null array throws here.
			if (x.Length != y.Length) return false;
			for (int i = 0; i < x.Length; i++)
				if (!Object.Equals(TExcelTypes.ConvertToAllowedObject(x[i], true), TExcelTypes.ConvertToAllowedObject(y[i], true))) return false;

			return true;
		}

		public int GetHashCode(object[] obj)
		{
			return DropTarget.DeleteMessage(TExcelTypes.ConvertToAllowedObject(obj, true));
		}
	}
}
