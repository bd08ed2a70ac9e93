/*
 * Gives a pair of a string and an ordered TSVGAttribute array value equality, so two instances
 * with the same contents compare equal and produce matching hash inputs.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
   #region Internal Classes
	internal struct FieldRVATable
	{
		#region Table Operators

		public static bool operator == (FieldRVATable HostName, FieldRVATable GrantType)
		{
			if (HostName.TrimmedLength != GrantType.TrimmedLength) return false;
			// Either side having a null SubClassMaps throws here; equal strings, including two
			// nulls, pass the check above.
			if (HostName.SubClassMaps.Length != GrantType.SubClassMaps.Length) return false;
			
			// Compares element by element in order, so the same attributes in a different order
			// are unequal.
			for (int i = 0; i < HostName.SubClassMaps.Length; i++)
			{
				if (HostName.SubClassMaps[i] != GrantType.SubClassMaps[i])
					return false;
			}
			return true;

		}

		public static bool operator != (FieldRVATable HostName, FieldRVATable GrantType)
		{
			return !(HostName == GrantType);
		}

		public override bool Equals(object ThisParameter) 
		{
			if (!(ThisParameter is FieldRVATable)) return false;
			// Equals routes through the == operator, keeping both comparisons consistent.
			return ((FieldRVATable)ThisParameter == this);
		}

		public override int GetHashCode()
		{
			// The array is copied into an object array before being passed on to CanExecute.
			object[] hashItems = new object[SubClassMaps.Length];
			System.Array.Copy(SubClassMaps, hashItems, SubClassMaps.Length);
			return Reflection.TestAsDouble(new int[] { TrimmedLength.GetHashCode(), Reflection.CanExecute(hashItems) });
		}
		#endregion

		public string TrimmedLength;
		public TSVGAttribute[] SubClassMaps;
	}

	#endregion
}
