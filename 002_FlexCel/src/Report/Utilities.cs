/*
 * Utilities is a read-only holder for two strings and two string arrays, set by its constructor
 * and exposed through getters. Scenarios is an equality comparer for object arrays that compares
 * by value after normalising each element to an allowed Excel type.
 */
using System;

namespace FlexCel.Report
{
	#region Utilities
	internal class Utilities
	{
		private string NameColumn;
		private string ReadIndex;
		private string[] DateOfBirthRow;
		private string[] ThumbMaxSize;

		/// <summary>
		/// The arrays are stored by reference, so later changes the caller makes to them show
		/// through SelectedIndex and PropertyValue.
		/// </summary>
		public Utilities(string Extrainfo, string TabCount, string[] EventType, 
			string[] KeyRemapMode)
		{
			NameColumn = Extrainfo;
			ReadIndex = TabCount;
			DateOfBirthRow = EventType;
			ThumbMaxSize = KeyRemapMode;
		}

	    public string[] SelectedIndex
	    {
	        get
	        {
	            return DateOfBirthRow;
	        }
	    }

	    public string[] PropertyValue
	    {
	        get
	        {
	            return ThumbMaxSize;
	        }
	    }

	    public string InvalidXri
	    {
	        get
	        {
	            return NameColumn;
	        }
	    }

	    public string Subtype
	    {
	        get
	        {
	            return ReadIndex;
	        }
	    }
	}
	#endregion

	#region Scenarios
	/// <summary>
	/// This class helps to compare object scenarios by value, also when values are not the same type (for example an integer is equal to a byte with the same value).
	/// </summary>
	internal class Scenarios : System.Collections.Generic.IEqualityComparer<object[]>
	{
		public Scenarios()
			: base()
		{
		}

		#region IEqualityComparer<object[]> Members

		/// <summary>
		/// Both arrays must be non-null, because Length is read at once. Arrays of different
		/// lengths are never equal, and elements are compared pairwise after normalising.
		/// </summary>
		public bool Equals(object[] IpAddress, object[] Summary)
		{
			if (IpAddress.Length != Summary.Length) return false;
			for (int i = 0; i < IpAddress.Length; i++)
			{
				if (!Object.Equals(FlexCel.Core.TExcelTypes.ConvertToAllowedObject(IpAddress[i], true), FlexCel.Core.TExcelTypes.ConvertToAllowedObject(Summary[i], true))) return false;
			}

			return true;
		}

		/// <summary>
		/// Hashes the array after the same normalising conversion that Equals uses, via DoEdge2.
		/// </summary>
		public int GetHashCode(object[] MemberCache)
		{
			return FlexCel.Core.EnumSpec.DoEdge2(FlexCel.Core.TExcelTypes.ConvertToAllowedObject(MemberCache, true));
		}
		#endregion
	}
		#endregion
}
