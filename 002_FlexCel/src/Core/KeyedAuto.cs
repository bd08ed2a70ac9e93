/*
 * CanPaste hands back the string it is given unchanged; the bool parameter is ignored.
 */
namespace FlexCel.Core
{
	internal sealed class KeyedAuto : ManProcSymMips
	{
		#region Constructors
		internal KeyedAuto(OAuthProvider BasisSet, TrampolineSym HttpSource):
			base(BasisSet, HttpSource)
		{
		}

		#endregion

		#region Overrides
		protected override object CanPaste(string IsNestedPublic, bool FacebookName)
		{
			return IsNestedPublic;
		}
		#endregion
	}
}
