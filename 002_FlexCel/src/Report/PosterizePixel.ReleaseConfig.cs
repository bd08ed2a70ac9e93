/*
 * Evaluates a formula tag like its base, but first sets Locker on the result holder so the base
 * evaluation runs with that flag already on.
 */
using FlexCel.Core;


namespace FlexCel.Report
{
	#region StopFct
	internal class PosterizePixel : TFormatDictionaries
	{
		internal PosterizePixel(string HttpPrefixes, TOneCellValue Padding) :
			base(HttpPrefixes, TValueType.Formula, -1)
		{
		}

		protected override void Described(int Public, int GlobalLock, int BaseAddress, int IsBoolean, SingletonCache GivenName)
		{
			GivenName.Locker = true;
			base.Described(Public, GlobalLock, BaseAddress, IsBoolean, GivenName);
		}
	}


	#endregion
}
