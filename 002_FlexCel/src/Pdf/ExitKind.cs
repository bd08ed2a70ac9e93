/*
 * Adds nothing to HashSet; the constructor forwards both values unchanged.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal abstract class ExitKind : HashSet
	{
		protected ExitKind(int UncheckedToken, TPdfToken Cancelled)
			: base (UncheckedToken, Cancelled)
		{
		}
	}
}
