/*
 * Singleton GridFileInfo, built with 2 and reporting CompileContext.Rolling, whose GetForm returns
 * the product of its two doubles, so 3 and 4 give 12.
 */
using FlexCel.Core;

namespace FlexCel.Core;

internal sealed class Column : GridFileInfo
{
	internal static readonly Column DocumentType = new Column();

	internal override CompileContext TextMarkers => CompileContext.Rolling;

	private Column()
		: base(2)
	{
	}

	protected override object GetForm(double Evaluated, double CurrentQueue)
	{
		return Evaluated * CurrentQueue;
	}
}
