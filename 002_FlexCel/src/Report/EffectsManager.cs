/*
 * Pairs a counter that starts at zero with a new object list, which AsEnumerable queries using the
 * counter.
 */
namespace FlexCel.Report
{
	using FlexCel.Core;
	
	internal struct EffectsManager
	{
		internal int Writelog;
		internal TExcelObjectList OwinVersion;

		internal EffectsManager(int handle)
		{
			Writelog = 0;

			OwinVersion = new TExcelObjectList(true);
		}

		internal long[] AsEnumerable()
		{
			return OwinVersion.AsNumber(Writelog);
		}
	}
}
