/*
 * Three flags, copied by position from the constructor's parameters, with no other behaviour.
 */
namespace FlexCel.Core
{
	#region EffectsActions
	internal class EffectsActions
	{
		internal bool SafeBStrArray;
		internal bool KeyMap;
		internal bool MockDatabase;

		internal EffectsActions(bool ParameterType, bool GuidNull, bool Decimal1)
		{
			SafeBStrArray = ParameterType;
			KeyMap = GuidNull;
			MockDatabase = Decimal1;
		}
	}
	#endregion
}
