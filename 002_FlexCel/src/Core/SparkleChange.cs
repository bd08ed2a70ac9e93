/*
 * A CodedIndex token holding a LeafDimArray, an integer and a flag, all readonly and set once in
 * the constructor. Equality needs the base test and all three to match, with the LeafDimArray
 * compared by !=. EmitOperation returns the instance itself.
 */
using System.Collections.Generic;

namespace FlexCel.Core
{
	internal class SparkleChange: CodedIndex
	{
		#region Constructors
		internal SparkleChange(LeafDimArray HasExited, int ForwardEmails, bool BoolValue): base(0)
		{
			SingleNodeJs = HasExited;
			OnError = ForwardEmails;
			IpEndPoint = BoolValue;
		}
		internal readonly LeafDimArray SingleNodeJs;
		#endregion
		internal readonly bool IpEndPoint;
		internal readonly int OnError;
		#region Comparer

		internal override bool WriteUInt64(CountComparer AllHidden)
		{
			if (!base.WriteUInt64(AllHidden)) return false;

			SparkleChange wo1 = AllHidden as SparkleChange;
			if (wo1 == null) return false;

			if (wo1.IpEndPoint != IpEndPoint || wo1.OnError != OnError || wo1.SingleNodeJs != SingleNodeJs) return false;
			return true;
		}
		#endregion
		internal override CountComparer EmitOperation()
		{
			return this;
		}
	}
}
