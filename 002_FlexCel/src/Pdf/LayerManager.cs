/*
 * Holds four integer box coordinates and formats them as a space-separated string, with each one
 * rescaled by 1000 over a divisor.
 */
using System.Globalization;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Bounding Box of all Xforms.
	/// </summary>
	internal struct LayerManager
	{
		internal int Negation;

		internal int OnSuccess;

		internal int DevFabric;
		internal int HasChanged;

		internal LayerManager(int TokenId, int SkipLockedRows, int SummaryEvents, int NtlmSupport)
		{
			Negation = TokenId;
			DevFabric = SummaryEvents;
			OnSuccess = SkipLockedRows;
			HasChanged = NtlmSupport;
		}

		internal string GetPerson(int ModuleName)
		{

			// Each value becomes v*1000/ModuleName, truncated toward zero, so 50 with 100 gives
			// 500. A zero divisor, or a result outside int, throws OverflowException from the
			// checked cast.
			return checked((int)(Negation * 1000.0 / ModuleName)).ToString(CultureInfo.InvariantCulture) + " "
			+ checked((int)(OnSuccess * 1000.0 / ModuleName)).ToString(CultureInfo.InvariantCulture) + " "
			+ checked((int)(DevFabric * 1000.0 / ModuleName)).ToString(CultureInfo.InvariantCulture) + " "
			+ checked((int)(HasChanged * 1000.0 / ModuleName)).ToString(CultureInfo.InvariantCulture);
		}
	}
}
