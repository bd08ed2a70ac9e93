/*
 * A string-keyed dictionary of DialogTrace values whose BasePath list BeginAsync replaces with an
 * empty one.
 */
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.Pdf
{
	internal sealed class Conical: Dictionary<string, DialogTrace>
	{
		internal List<string> BasePath;

		internal void BeginAsync()
		{
			BasePath = new List<string>();
		}
	}
}
