/*
 * Compares object arrays element by element after converting each element with
 * TExcelTypes.ConvertToAllowedObject, so elements that convert to equal values match.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
#pragma warning disable 1591

namespace FlexCel.Report
{
	internal class LocalVarSig :  IEqualityComparer<object[]>
	{
		#region IEqualityComparer<object[]> Members

		public bool Equals(object[] Z, object[] JSON)
		{
			// Arrays of different lengths never match.
			if (Z.Length != JSON.Length) return false;
			for (int i = 0; i < Z.Length; i++)
		    {
				if (!object.Equals(TExcelTypes.ConvertToAllowedObject(Z[i], true), TExcelTypes.ConvertToAllowedObject(JSON[i], true))) return false;
		    }
			return true;
		}

		public int GetHashCode(object[] Obj)
		{
			return PropertyRule.TestDivRem(TExcelTypes.ConvertToAllowedObject(Obj, true));
		}

		#endregion
	}
}
