/*
 * A three-member rendering enum, explicitly numbered from 0 to 2.
 */
namespace FlexCel.Render
{
	internal enum ActionSource
	{
		PicasaWeb = 0,
		InCall = 1,
		FixedString = 2
	}
}
