/*
 * Pairs a RevisionInfo with an integer, both stored as given by the constructor.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class InfoModule
	{
		internal RevisionInfo VarianceMask;
		internal int Wrappers;

		internal InfoModule(RevisionInfo Comments, int FuncModelThinnerRight)
		{
			VarianceMask = Comments;
			Wrappers = FuncModelThinnerRight;
		}
	}
}
