/*
 * Holds six QiskitExecutor references on top of the inherited ShowNextEvent, and treats two
 * instances as equal only when all seven match through object.Equals. GetHashCode feeds the same
 * seven values to WorkAddress.MakeRed, so equal instances hash alike. IsTask builds a new instance
 * by passing each member through the given MatchName.
 */
namespace FlexCel.Core
{
	#region usings

	using System;

	#endregion

	internal class AboutEndpoint: OcticonButton
	{
		#region Variables

		internal QiskitExecutor PrevLineStart;
		internal QiskitExecutor SpacesPath;
		internal QiskitExecutor ToType;
		internal QiskitExecutor OtherCount;
		internal QiskitExecutor OutputType;
		internal QiskitExecutor FILECHKSMS;

 		#endregion

        public override bool Equals(object CommandName)
        {
            AboutEndpoint c = CommandName as AboutEndpoint;
            if (c == null) return false;
            if (!object.Equals(ShowNextEvent, c.ShowNextEvent)) return false;
            if (!object.Equals(PrevLineStart, c.PrevLineStart)) return false;
            if (!object.Equals(SpacesPath, c.SpacesPath)) return false;
            if (!object.Equals(ToType, c.ToType)) return false;
            if (!object.Equals(OtherCount, c.OtherCount)) return false;
            if (!object.Equals(OutputType, c.OutputType)) return false;
            if (!object.Equals(FILECHKSMS, c.FILECHKSMS)) return false;
            return true;

        }

        public override int GetHashCode()
        {
            // This array must list exactly the fields Equals compares; leaving one out only adds
            // collisions, but hashing a field Equals ignores would break hashing.
            return WorkAddress.MakeRed(new object[] { ShowNextEvent, PrevLineStart, SpacesPath, ToType, OtherCount, OutputType, FILECHKSMS });
        }

        internal override OcticonButton IsTask(MatchName IsInProgress)
        {
            AboutEndpoint Res = new AboutEndpoint();
            // ShowNextEvent is converted with no null check, so it must be set before IsTask is
            // called, or a NullReferenceException follows. The six optional fields below are
            // converted only when present, so a null field stays null in the copy.
            Res.ShowNextEvent = ShowNextEvent.GetStats(IsInProgress);
            if (PrevLineStart != null) Res.PrevLineStart = PrevLineStart.IsTable(IsInProgress);
            if (SpacesPath != null) Res.SpacesPath = SpacesPath.IsTable(IsInProgress);
            if (ToType != null) Res.ToType = ToType.IsTable(IsInProgress);
            if (OtherCount != null) Res.OtherCount = OtherCount.IsTable(IsInProgress);
            if (OutputType != null) Res.OutputType = OutputType.IsTable(IsInProgress);
            if (FILECHKSMS != null) Res.FILECHKSMS = FILECHKSMS.IsTable(IsInProgress);
            return Res;
        }
    }
}
