/*
 * Declares a read-only interface that exposes two integer properties and nothing else.
 */
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Report
{
	internal interface AbstractType
	{
		int LogUsername { get; }
		int TypeOfToken { get; }
    }
}
