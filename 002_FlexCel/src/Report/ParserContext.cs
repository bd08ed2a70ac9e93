/*
 * LookupGroup is the abstract base for actions placed at a row and column; each subclass applies
 * itself to a workbook through AddDocument, and its kind chooses the insert mode. IntPoint orders
 * actions by row and then column for sorting lists of them.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal abstract class LookupGroup: ParserContext
	{
		internal RealInput Thumb;
		
		/// <summary>
		/// NoLock and Milestone are the target row and column; ImageHelper and AutoPk are the
		/// source row and column.
		/// </summary>
		protected int NoLock;
		protected int Milestone;
		protected int ImageHelper;
		protected int AutoPk;

		internal abstract void AddDocument(ExcelFile Workbook, SecondChrome Offsets, PreludeScript Tracker);		
		
		internal LookupGroup(RealInput Kind, int Row, int Col, int SourceRow, int SourceCol)
		{
			Thumb = Kind;
			NoLock = Row;
			Milestone = Col;
			ImageHelper = SourceRow;
			AutoPk = SourceCol;
		}


		/// <summary>
		/// Any kind not listed maps to ShiftRowDown.
		/// </summary>
		internal TFlxInsertMode LinesRenderer { get {
			switch (Thumb)
			{
				case RealInput.RefreshButton: return TFlxInsertMode.ShiftColRight;
				case RealInput.SpacesRegex: return TFlxInsertMode.ShiftRangeDown;
				case RealInput.BlockSize: return TFlxInsertMode.ShiftRangeRight;
				case RealInput.NestedAssembly: return TFlxInsertMode.NoneRight;
				case RealInput.IsAsync: return TFlxInsertMode.NoneDown;
				default: return TFlxInsertMode.ShiftRowDown;
			}
		} }

		public int PropertyChain { get { return NoLock; } }

		public int CurrentRuleSet { get { return Milestone; } }
	} //LookupGroup


	internal class IntPoint: IComparer<LookupGroup>
	{
		#region IComparer<LookupGroup> Members

		/// <summary>
		/// Null sorts before non-null. Otherwise rows are compared first, so (3,9) comes before
		/// (4,1).
		/// </summary>
		public int Compare(LookupGroup First, LookupGroup Second)
		{
			if (First == null)
			{
				if (Second == null) return 0;

				return -1;
			}

			if (Second == null) return 1;

			if (First.PropertyChain != Second.PropertyChain)
				return First.PropertyChain.CompareTo(Second.PropertyChain);

			return First.CurrentRuleSet.CompareTo(Second.CurrentRuleSet);
		}

		#endregion
	}

} //namespace
