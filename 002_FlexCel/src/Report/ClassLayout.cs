using System.Collections.Generic;

namespace FlexCel.Report
{
	/// <summary>
	/// A missing key reads as false. Setting a value adds or overwrites it.
	/// </summary>
	internal class ClassLayout : Dictionary<int, bool>
	{
		/// <summary>
		/// Sets or gets an item. If not found this returns false.
		/// </summary>
		/// <param name="IsCustom"></param>
		/// <returns></returns>
		public new bool this[int IsCustom]
		{
			get
			{
				bool Local_value;
				if (!TryGetValue(IsCustom, out Local_value)) return false;
				return Local_value;
			}
			set {base[IsCustom] = value;}
		}
	}
}
