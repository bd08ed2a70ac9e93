/*
 * Adds nothing to NullIdChecker; its constructor only forwards the given reader to the base.
 */
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;
namespace FlexCel.XlsAdapter
{
	internal class MySqlDialect: NullIdChecker
	{
		#region Properties
		#endregion

		#region Constructors
		internal MySqlDialect(TOpenXmlReader aId): base(aId)
		{
		}
		#endregion

	}
}
