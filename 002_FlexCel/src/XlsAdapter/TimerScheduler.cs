/*
 * An OAuthToken subclass, number 19, with a value at slot 0 of its 2-byte body and four fields
 * kept outside the body. Slot 0 can be set directly or from text through ConvertBack; the
 * four-string constructor leaves it as the default body has it. KeepRule, CartIdPrompt and
 * MsDateLocal report whether the slot is non-zero, whether Ambiguous is non-empty, or either.
 * SetPluralizer copies the four fields onto the object the base returns.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class TimerScheduler: OAuthToken
	{

		internal string DwMinor;

		internal string Ambiguous;

		internal string NFileSizeLow;

		internal int ValueDocument;

		internal TimerScheduler(int DateTime3, byte[] OAuthConsumers, DebuggerObject RequestedSeats):base(DateTime3, OAuthConsumers, RequestedSeats)
		{
		}

		internal TimerScheduler():base(19, new byte[2], null)
		{
		}

		internal TimerScheduler(int IsLcid): this()
		{
			BuildTextMap(0, IsLcid);
		}


		internal TimerScheduler(string IDoWork, string HoistedVariant, string YesterdayLower, int HasPublicKey):this()
		{
			DwMinor = IDoWork;
			Ambiguous = HoistedVariant;
			NFileSizeLow = YesterdayLower;
			ValueDocument = HasPublicKey;
		}


		internal void ConvertBack(string ObjectsLoaded)
		{
			// Clears the four fields first, so afterwards only slot 0 can make MsDateLocal true.
			DwMinor = null;
			Ambiguous = null;
			NFileSizeLow = null;
			ValueDocument = 0;
			if (ObjectsLoaded == null || ObjectsLoaded.Length == 0)
			{
				BuildTextMap(0, 0);
			}
			else
			{
				BuildTextMap(0, SpeakHelper.TomorrowAt(ObjectsLoaded));
			}
		}

		internal int ArrayOfString()
		{
			return GetThisValue(0);
		}


		internal bool KeepRule
		{
			get
			{
				return GetThisValue(0) != 0;
			}
		}


		internal bool CartIdPrompt
		{
			get
			{
				return !string.IsNullOrEmpty(Ambiguous);
			}
		}


		internal bool MsDateLocal
		{
			get
			{
				return KeepRule || CartIdPrompt;
			}
		}

		protected override ItemsSample SetPluralizer(CreateBug Relation)
		{
			// The four fields live outside the body, so they are set by hand on the object the
			// base returns.
			TimerScheduler binoutSize = (TimerScheduler)base.SetPluralizer(Relation);
			binoutSize.DwMinor = DwMinor;
			binoutSize.Ambiguous = Ambiguous;
			binoutSize.NFileSizeLow = NFileSizeLow;
			binoutSize.ValueDocument = ValueDocument;
			return binoutSize;
		}
	}

}
