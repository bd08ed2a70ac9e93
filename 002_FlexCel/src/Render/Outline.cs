/*
 * Four-case enum with implicit values 0 to 3; Forward is the default.
 */
namespace FlexCel.Render
{
	internal enum Outline 
	{
		Forward,
		HttpPost,
		ExpectedOutput,
		RetReg
	}
}
