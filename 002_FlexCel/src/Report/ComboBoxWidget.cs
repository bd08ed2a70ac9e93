/*
 * Wraps another virtual table and caps how many rows its states report. Column data, locale and
 * relations come straight from the wrapped table in Isvolatile, and CActions holds the row limit.
 * CreateState wraps the inner table's state in a ParentSource, which forwards navigation and
 * values to it but reports at most the limit as row counts. Filtering and distinct results are
 * wrapped again with the same limit, so the cap survives those operations.
 */
using System;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class ComboBoxWidget: VirtualDataTable
	{
		internal VirtualDataTable Isvolatile;
		/// <summary>
		/// Highest row count the states report.
		/// </summary>
		internal int CActions;

		public ComboBoxWidget(string Request, VirtualDataTable Debug, VirtualDataTable Dt, int Set)
			: base(Request, Debug)
		{
            Isvolatile = Dt;
			CActions = Set;
		}

		public override CultureInfo Locale
		{
			get {return Isvolatile.Locale;}
		}

		public override VirtualDataTableState CreateState(string IsPropertyName, TMasterDetailLink[] IsParentProperty, TSplitLink IsHeaderTemplate)
		{
			// The inner state gets the same arguments; only the row counts are capped.
			return new ParentSource(this, CActions, Isvolatile.CreateState(IsPropertyName, IsParentProperty, IsHeaderTemplate));
		}

		public override int ColumnCount
		{
			get {return Isvolatile.ColumnCount;}
		}

		public override int GetColumn(string IsFieldName)
		{
			return Isvolatile.GetColumn(IsFieldName);
		}

		public override string GetColumnName(int ColIndex)
		{
			return Isvolatile.GetColumnName(ColIndex);
		}

		public override string GetColumnCaption(int ColIndex)
		{
			return Isvolatile.GetColumnCaption(ColIndex);
		}

		public override VirtualDataTable FilterData(string IsFilter, string IsPrettyFilter)
		{
			// The new wrapper takes this table as its base table and keeps the same limit.
			return new ComboBoxWidget(IsFilter, this, Isvolatile.FilterData(IsFilter, IsPrettyFilter), CActions);
		}

		public override VirtualDataTable GetDistinct(string IsPropertyName, int[] Indexes)
		{
			// Same as FilterData: the distinct result stays capped at CActions rows.
			return new ComboBoxWidget(IsPropertyName, this, Isvolatile.GetDistinct(IsPropertyName, Indexes), CActions);
		}

		public override TRelation GetRelationWith(VirtualDataTable Parent)
		{
			return Isvolatile.GetRelationWith(Parent);
		}
	}

	/// <summary>
	/// Data state that forwards to a wrapped state but caps the row counts it reports at LineVar.
	/// </summary>
	internal class ParentSource: VirtualDataTableState
	{
		private readonly VirtualDataTableState Inited;
		private readonly int LineVar;

		public ParentSource(VirtualDataTable IsSource, int IsMaxCount, VirtualDataTableState IsSrc)
			:base(IsSource)
		{
			Inited = IsSrc;
			LineVar = IsMaxCount;
		}

		public override int RowCount
		{
			get
			{
				// With 50 inner rows and a limit of 10 this gives 10; with 4 inner rows it gives
				// 4.
				return Math.Min(Inited.RowCount, LineVar);
			}
		}

		public override object GetValue(int IsCol)
		{
			// Values pass through unchanged; only the reported counts are capped.
			return Inited.GetValue(IsCol);
		}

		public override object GetValue(int IsCol, int RowInPage)
		{
			return Inited.GetValue(IsCol, RowInPage);
		}

		public override void MoveFirst()
		{
			// Forwards to the wrapped state's SetException.
			Inited.SetException();
		}

		public override void MoveNext()
		{
			// Forwards to the wrapped state's InvokeCommand.
			Inited.InvokeCommand();
		}
	  
		public override int Position
		{
			get {return Inited.Position;}
		}

		public override void MoveMasterRecord(TMasterDetailLink[] ParentProperty, TSplitLink HeaderTemplate)
		{
			Inited.MoveMasterRecord(ParentProperty, HeaderTemplate);
		}

		public override int FilteredRowCount(TMasterDetailLink[] ParentProperty)
		{
			int i = Inited.FilteredRowCount(ParentProperty);
			// The count for the current master record is capped the same way as RowCount.
			return Math.Min(i, LineVar);
		}
	}
}
