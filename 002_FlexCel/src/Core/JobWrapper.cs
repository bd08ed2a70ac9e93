/*
 * Pairs a FakeConsumer with an optional QiskitExecutor. Equality and hashing use both fields.
 * EvalAssign copies the pair by converting each field with the given MatchName.
 */
using System;

namespace FlexCel.Core
{
	internal class JobWrapper
	{
		#region Variables

		internal FakeConsumer SubstituteGuid;
        internal QiskitExecutor Instance;

		#endregion
        public override bool Equals(object SensorReading)
        {
            JobWrapper c = SensorReading as JobWrapper;
            if (c == null) return false;
            if (!object.Equals(SubstituteGuid, c.SubstituteGuid)) return false;
            if (!object.Equals(Instance, c.Instance)) return false;
            return true;
        }

        public override int GetHashCode()
        {
            return WorkAddress.MakeRed(new object[] { SubstituteGuid, Instance });
        }
        internal JobWrapper EvalAssign(MatchName CancelRoute)
        {
            JobWrapper Result = new JobWrapper();
            // SubstituteGuid is converted with no null check, so it must be set. Instance is
            // converted only when present.
            Result.SubstituteGuid = SubstituteGuid.GetStats(CancelRoute);
            if (Instance != null) Result.Instance = Instance.IsTable(CancelRoute);
            return Result;

        }
    }
}
