/*
 * Holds the per-cell state that the MarshalInfo subclasses below fill in through TraceTest, and
 * that TextSegment reads back after LoadModules or StartComment. KeySet resets the value fields to
 * their defaults, and both constructors run it before any service is assigned.
 */
namespace FlexCel.Report 
{
	using System;
	using FlexCel.Core;

	[Alias("Object", "TReportValue")]
	class CaseStatement
	{
		internal int Isnested;
		internal ETagTuple IsHidden;
		internal ETagTuple UnitNormalizer;

		internal object ToolbarTop;
		internal TValueType TakeWhile;
		internal int CallbackSwitch;
		internal int DoDeleteTask;
		[Borrower]
		internal PointData LocalType;

		[Borrower]
		internal TypeParameter Factorys;
		
		[Borrower]
		internal GenericClass DbMutex;
		internal bool TakeCheckpoint;
		internal bool Executor;
		internal bool ReadOnlyField;
		internal StopReader TimePrompt;

		[Borrower]
		internal UIRequest PftPositive;
		
		[Borrower]
		internal FlexCel.Core.GuyWithService ShowNextEvent;
		internal int VarName;
		internal int Ldnull;

		[Borrower]
		internal FlexCel.Core.ExcelFile InsertMarker;

		[Borrower]
		internal FooRegistry Deactivated;
		[Borrower]
		internal EqualValidator StatsPeriodCmd;
		[Borrower]
		internal EqualValidator Applicables;

		internal CaseStatement()
		{
			// KeySet does not touch Deactivated, StatsPeriodCmd, Applicables or InsertMarker, so
			// the constructor clears them itself; calling KeySet again on a reused instance keeps
			// them.
			KeySet();
			Deactivated = null;
			StatsPeriodCmd = null;
			Applicables = null;
			InsertMarker = null;
		}

		internal CaseStatement(FlexCel.Core.GuyWithService column): this()
		{
			ShowNextEvent = column;
		}

		internal void KeySet() 
		{
			// These three ints start at -1, while CallbackSwitch and DoDeleteTask below start at
			// 0.
			VarName = -1;
			Ldnull = -1;
			Isnested = -1;
			IsHidden = null;
			UnitNormalizer = null;
			ToolbarTop = null;
			TakeWhile = TValueType.Comment;
			CallbackSwitch = 0;
			DoDeleteTask = 0;
			LocalType = null;
			ReadOnlyField = false;
			TimePrompt = StopReader.FileContents;
		}
	}
}
