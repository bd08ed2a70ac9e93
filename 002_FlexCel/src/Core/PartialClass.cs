/*
 * Abstract token base that passes zero to the TParsedToken constructor.
 */
using FlexCel.Core;


namespace FlexCel.Core
{
	internal abstract class PartialClass: TParsedToken
	{
		internal PartialClass(): base(0){}
	}
}
