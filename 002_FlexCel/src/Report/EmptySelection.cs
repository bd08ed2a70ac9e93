/*
 * Holds the four references given to it as they are; InitProperties is the same evaluation as
 * DotChildC.MultipleCasts.
 */
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.Report
{
internal class EmptySelection
{
	internal FooValidator Resolving;
	internal HeightTreeNode NoMutex;
	internal TOneCellValue TestEvents;
	internal TOneCellValue UpdateLock;

	internal EmptySelection(FooValidator TextContent, HeightTreeNode HandlerStart, TOneCellValue RunningSince, TOneCellValue TopMessage)
	{
		Resolving = TextContent;
		NoMutex = HandlerStart;
		TestEvents = RunningSince;
		UpdateLock = TopMessage;
	}


	internal static double InitProperties(ExcelFile Symbols, TOneCellValue EventType)
	{
		return DotChildC.MultipleCasts(Symbols, EventType);
	}

}}
