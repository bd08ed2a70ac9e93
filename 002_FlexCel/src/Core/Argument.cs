/*
 * An internal contract of three methods, each taking at most one int argument.
 */
#region Using directives

using FlexCel.Core;
#endregion

namespace FlexCel.Core
{
	internal interface Argument
	{
		int ExecuteUndo();
		string TicksPerUnit(int MaxMessageSize);
		int MyClassCleanup(int VerticalRuler);
	}
}
