using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class XmlModeInfo:TypeRankPair
	{
		internal XmlModeInfo(SortHelpers AuthorEmail, ArrayWrapper DevText):base(AuthorEmail, DevText){}

		/// <summary>
		/// The code must lie between 1 and 255. Other values give #VALUE!.
		/// </summary>
		protected override object GetMethodSpec(double Val, bool Count)
		{
			TFlxFormulaErrorValue Text;
			int N;
			if (!CheckIdWindow.ApplyToHelper(Val, out N, out Text)) return Text;
			if (N < 1 || N > 255) return TFlxFormulaErrorValue.ErrValue;
			return PosConverter.OverloadName(checked((byte)N)).ToString(CultureInfo.InvariantCulture);
		}
	}
}
