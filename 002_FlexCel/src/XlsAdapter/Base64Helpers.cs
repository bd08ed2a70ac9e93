/*
 * Holds a group of settings and copies them: MaybeBox builds a new instance that shares the plain
 * values, clones the object properties when present, and routes the effect through
 * BaseEffect.AsyncMethod.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class Base64Helpers
	{
		internal bool Homepage = true;
		internal TChartMarkerType NewPosition;
		internal int TrsutedAuth;
		internal TObjectProperties LinqKeywords;
		public BaseEffect DeclSecurity;

		internal Base64Helpers MaybeBox()
		{
			var rt = new Base64Helpers();

			rt.Homepage = Homepage;
			rt.NewPosition = NewPosition;
			rt.TrsutedAuth = TrsutedAuth;
            if (LinqKeywords != null) rt.LinqKeywords = (TObjectProperties)LinqKeywords.Clone();
			rt.DeclSecurity = BaseEffect.AsyncMethod(DeclSecurity);			

			return rt;
		}

		/// <summary>
		/// CreateAndMap receives the effect field by reference, so that call may replace the stored
		/// effect.
		/// </summary>
		internal void ToCookie(LeafReal80 Member6)
		{
			BaseEffect.CreateAndMap(ref DeclSecurity, Member6);
		}

	}

}
