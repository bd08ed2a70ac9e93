/*
 * A plain holder for six integer offsets passed to range actions' Execute.
 * FormatRangeAction.ExecuteAt fills only First and Top.
 */
#region Using directives

using FlexCel.Core;

#endregion

namespace FlexCel.Report
{
	#region FormatGroup

	internal class FormatGroup
	{
		internal int First;
		internal int Top;
		internal int Left;
		internal int Paragraph;
		internal int End;
		internal int Base;

		internal FormatGroup(int AFirst, int ATop, int ALeft, int AParagraph, int AEnd, int ABase)
		{
			First = AFirst;
			Top = ATop;
			Left = ALeft;
			Paragraph = AParagraph;
			End = AEnd;
			Base = ABase;
		}
	}

	#endregion
}
