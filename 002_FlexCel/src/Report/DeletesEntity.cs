/*
 * Interface exposing two read-only int properties that implementers must supply.
 */
using FlexCel.Render;

namespace FlexCel.Report
{
	internal interface DeletesEntity
	{
		int CodeSize { get; }

		int IsSecondary { get; }
	}
}
