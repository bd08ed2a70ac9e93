/*
 * Declares an internal enum whose seven members take implicit int values 0 to 6.
 */
using FlexCel.Core;
namespace FlexCel.Render
{
	using FlexCel.Core;


	
	internal enum InfoNode
	{
		ParentWindow, SkipWhile, Array1, NonAjax, MaxAgeToken, SigningElement, ClientJoin
	}
}
