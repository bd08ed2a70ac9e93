/*
 * A plain list of UserBlendOp items with no added members.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Pdf
{
	internal sealed class DockGroupItem : List<UserBlendOp>
	{
        public DockGroupItem() : base()
		{
		}
	}
}
