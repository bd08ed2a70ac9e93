/*
 * Extends the base CodedIndex equality with one stored integer, so two instances match only when
 * the base test passes and both hold the same UserDefined.
 */
using System.Collections.Generic;

namespace FlexCel.Core
{
	internal class AuthController: CodedIndex
	{
		#region Constructors
		internal AuthController(int NoMatch):base(0)
		{
			UserDefined = NoMatch;
		}
		#endregion

		internal int UserDefined;

		#region Comparer

		internal override bool WriteUInt64(CountComparer Managed)
		{
			if (!base.WriteUInt64(Managed)) return false;
			AuthController Err = Managed as AuthController;
			if (Err == null) return false;
			if (Err.UserDefined != UserDefined) return false;
			return true;
		}
		#endregion
	}
}
