using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Context of a report expression being evaluated: how deep it is nested inside other expressions, and the values
	/// bound to its parameters when it is a user-defined expression called with arguments.
	/// </summary>
	internal class MainStrings
	{
		/// <summary>
		/// How many expressions are being evaluated around this one. An expression that calls itself stops at the
		/// recursion limit of the report.
		/// </summary>
		internal int MinValue;

		/// <summary>
		/// Values of the parameters by name, or null when the expression has none.
		/// </summary>
		internal readonly Dictionary<string, TOneCellValue> BuffPosition;

		/// <summary>
		/// Creates the context of an expression.
		/// </summary>
		/// <param name="aDepth">Nesting depth.</param>
		/// <param name="aParameters">Values of the parameters by name; null for none.</param>
		internal MainStrings(int aDepth, Dictionary<string, TOneCellValue> aParameters)
		{
			MinValue = aDepth;
			BuffPosition = aParameters;
		}
	}
}
