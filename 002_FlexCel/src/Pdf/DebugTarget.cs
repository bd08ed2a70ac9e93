using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Immutable pairing of a string with a function that builds a string from a CronTrigger and a
	/// DropModel.
	/// </summary>
	internal struct DebugTarget
	{
		public readonly string FirstCheckIn;
		public readonly Func<CronTrigger, DropModel, string> ProjectionRole;

		public DebugTarget(string IsBound, Func<CronTrigger, DropModel, string> TheCookie)
		{
			FirstCheckIn = IsBound;
			ProjectionRole = TheCookie;
		}
    }
}
