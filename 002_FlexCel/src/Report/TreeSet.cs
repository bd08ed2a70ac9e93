/*
 * Autofit settings shared by a report, with their defaults, and a holder that pairs two -1 markers
 * with a fresh settings object.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class TreeSet
	{
		internal HoganSettings NewSizeRequest;
		internal double Instance;

		internal int ConstantsVar;

		internal bool Implicit;

		internal TAutofitMerged RunOnce;

		internal TreeSet()
		{
			NewSizeRequest = HoganSettings.ForceLogLevel;

			Instance = 1;
			Implicit = true;
			RunOnce= TAutofitMerged.OnLastCell;
		}
	}

	internal class StorageMessage
	{
		internal int GlobalIgnore;
		internal int ExtensionType;
		internal TreeSet Filter4;

		internal StorageMessage()
		{
			GlobalIgnore = -1;
			ExtensionType = -1;
			// Each StorageMessage gets its own settings object rather than a shared one.
			Filter4 = new TreeSet();
		}    
	}
}
