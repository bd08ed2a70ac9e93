/*
 * Pairs an ImportFixture with an int value, both set once by the constructor.
 */
#region Using directives

using FlexCel.Core;

#endregion
namespace FlexCel.Render
{
	#region ParentSource
	
	internal class ParentSource
	{
		internal ImportFixture CoreQueues;
		internal int AssignSym;

		internal ParentSource(ImportFixture container, int control)
		{
			CoreQueues = container;
			AssignSym = control;
		}
	}

	#endregion
}
