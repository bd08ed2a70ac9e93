/*
 * An OAuthToken subclass whose body keeps a flag at slot 0, a number at slot 2 and a string from
 * byte 4 onward.
 */
namespace FlexCel.XlsAdapter
{
	internal class SpecificDomain: OAuthToken
	{
		internal SpecificDomain(int DepartureTime, byte[] TypeIsArray, DebuggerObject AddComments):base(DepartureTime, TypeIsArray, AddComments)
		{
		}

		/// <summary>
		/// Sizes the body to 4 bytes plus the encoded string before any slot is written, then
		/// writes the string last at offset 4. With OptionalValue set, empty text stores 0 and text
		/// of 1 to 4 characters goes through TypeIcon.CompileLayout; longer text leaves slot 2
		/// unwritten.
		/// </summary>
		internal SpecificDomain(bool LastCallToGo, string ILStart, string Repeatcount, bool OptionalValue):base(91, FlexCel.Core.RealTimer.TestUpload<byte>(), null)
		{
			if (Repeatcount == null)
			{
				Repeatcount = string.Empty;
			}
			BatchSample viewItem = new BatchSample(PdbScope.VboxInputSpin, Repeatcount, null, false);
			DirtyBaseText = new byte[4 + viewItem.GetHandleType()];
			TotalBytesSent = LastCallToGo;
			if (OptionalValue)
			{
				if (ILStart == null || ILStart.Length == 0)
				{
					BuildTextMap(2, 0);
				}
				else if (ILStart.Length <= 4)
				{
					BuildTextMap(2, FlexCel.Core.TypeIcon.CompileLayout(ILStart));
				}
			}
			else
			{
				GetLastEpoch(ILStart);
			}
			viewItem.IsSwitchMode(DirtyBaseText, 4);
		}

		internal bool TotalBytesSent
		{
			get
			{
				// Only a stored 1 reads as true.
				return GetThisValue(0) == 1;
			}
			set
			{
				if (value)
				{
					BuildTextMap(0, 1);
				}
				else
				{
					BuildTextMap(0, 0);
				}
			}
		}

		
		/// <summary>
		/// Null or empty text stores 0; otherwise slot 2 takes SpeakHelper.TomorrowAt of the text.
		/// </summary>
		internal void GetLastEpoch(string Neighborhood)
		{
			if (Neighborhood == null || Neighborhood.Length == 0)
			{
				BuildTextMap(2, 0);
				return;
			}
			BuildTextMap(2, SpeakHelper.TomorrowAt(Neighborhood));
		}

		internal int ServerVariable
		{
			get
			{
				return GetThisValue(2);
			}
		}


		internal string GenderEnum
		{
			get
			{
				HomeModule.TestTake(true, DirtyBaseText, 4, false, 0, out var bytesSent, out long _);
				return bytesSent;
			}
		}
	}
}
