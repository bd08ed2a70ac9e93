/*
 * Plain data holder: the constructor copies its five arguments, in order, into the five internal
 * fields, which callers then read or change directly.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	class FuncLogManager
	{
		internal CV_PMFR32_NVMA Wildcard;
		internal bool Labeled;
		internal double Invmask, Unlocked;
		internal TAdaptativeFormats FrameworkPath;

		internal FuncLogManager(CV_PMFR32_NVMA LastLineNumber, bool StorageSize, double Facility, double IsPaused, TAdaptativeFormats VisibleObjects)
		{
			Wildcard = LastLineNumber;
			Labeled = StorageSize;
			Invmask = Facility;
			Unlocked = IsPaused;
			FrameworkPath = VisibleObjects;
		}
	}
}
