/*
 * A ScriptFixture whose value is TheCookieValue's result times Math.Sin, in radians, of
 * TraceMessage applied to DoubleOBjN's result. Returns gives "sin", and GetRange copies it through
 * GetTotal.
 */
namespace FlexCel.Core
{
	#region usings

	using System;

	#endregion

	internal class ElementAuto: ScriptFixture
	{
        protected override double IsValidPath(int Values6, TDrawingRelativeRect IfToken, Guid Separator)
		{
			return TheCookieValue.GdkColorAlpha(Values6, IfToken, Separator) * Math.Sin(TraceMessage(DoubleOBjN.GdkColorAlpha(Values6, IfToken, Separator)));
		}

		internal override string Returns()
		{
			return "sin";
		}

        public override PdbWriter GetRange(MatchName IsSerializable)
		{
			return GetTotal(new ElementAuto(), IsSerializable);
		}
	}
}
