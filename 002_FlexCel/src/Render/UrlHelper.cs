/*
 * Stores a SparkleConfig and a TextWriter, both taken from the constructor arguments, with no
 * further logic.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class UrlHelper
	{
		internal SparkleConfig DefinesDefault;
		internal System.IO.TextWriter Policies;
		internal UrlHelper(SparkleConfig DefaultObject, System.IO.TextWriter ToolbarOrder)
		{
			DefinesDefault = DefaultObject;

			Policies = ToolbarOrder;
		}

	}
}
