/*
 * Names five consecutive integer values, 0 to 4, in one enum.
 */
using FlexCel.Core;
using FlexCel.Report;
using FlexCel.Render;
using FlexCel.XlsAdapter;

namespace FlexCel.XlsAdapter
{
	internal enum ModelWithGuid
	{
		PositionEvent = 0,
		DragStarted = 1,
		AssignSym = 2,
		Joins = 3,
		ArgExpr = 4
	}
}
