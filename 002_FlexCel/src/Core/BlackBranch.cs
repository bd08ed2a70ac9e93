/*
 * Runs a stored LoggingLevel against one reused EventMessage, setting its HInstance relative to an
 * offset fixed at construction, and reads the outcome as a boolean.
 */
using System;
using FlexCel.Core;

using FlexCel.XlsAdapter;

namespace FlexCel.Core
{
	internal sealed class BlackBranch: TheConstructor
	{
		LoggingLevel IndexType;
		EventMessage ColorsCount;
		int Step;

		internal BlackBranch(LoggingLevel Exclusion, ExcelFile Master, int FirstColor, ParentPrivate Targets, int FirstFormat1)
		{
			IndexType = Exclusion;
			ColorsCount = new EventMessage(Master, FirstColor, Targets.OnTheFly, Targets.StartMouseXY, Targets.StackLocations, Targets.AllTypeMaps, 0, 0, false);
			// Example: FirstFormat1 of 4 gives Step 5, so OldValueAsBinaryString 12 sets HInstance
			// to 7.
			Step = FirstFormat1 + 1;
		}

		internal override bool SwitchMode4(ExcelFile DateTimeWasModified, Int128 ActionName, SearchPanel OldColor, int StreamHandler, int OldValueAsBinaryString)
		{
			ColorsCount.HInstance = OldValueAsBinaryString - Step;
			bool Result;
			// An outcome ControlCTrap cannot convert yields false.
			if (!GoogleGraph.ControlCTrap(IndexType.CloseDocument(ColorsCount, ActionName, OldColor), out Result)) return false;
			return Result;
		}
	}
}
