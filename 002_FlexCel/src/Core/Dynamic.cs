/*
 * Abstract per-row test: SchemaChanged decides whether one row of one sheet passes.
 */
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Core
{
	abstract class Dynamic
	{
		internal abstract bool SchemaChanged(ExcelFile excel, TEvalState core, TEvaluationId manifest, int sheetIndex, int rowIndex);

		protected Dynamic()
		{
		}
	}
}
