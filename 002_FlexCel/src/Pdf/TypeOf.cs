/*
 * Two-case enum; Subscribers is 0 and so is the default value.
 */
namespace FlexCel.Pdf
{
	internal enum TypeOf
	{
		Subscribers,
		LocalVariables,
	}
}
