/*
 * Int-to-bool map whose indexer reads a missing key as false instead of throwing; setting adds or
 * overwrites.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	#region FireOpt
	internal class MemberAccess : Dictionary<int, bool>
	{
		public bool this[int Code] 
		{
			get
			{
				bool aField;
				if (!TryGetValue(Code, out aField)) return false;
				return aField;
			}
			set
			{
				base[Code] = value;
			}
		}
	}
	#endregion
}
