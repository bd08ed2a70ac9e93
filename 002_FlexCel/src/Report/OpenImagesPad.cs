/*
 * Wraps a source table so that its states are padded to a minimum row count with a default value.
 * Schema, locale and relations come straight from the source, and CreateState wraps the source's
 * state in a DestItem. Filtered and distinct results are wrapped again with the same minimum and
 * default.
 */
using System;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Report
{
	internal class OpenImagesPad:VirtualDataTable
	{
		internal VirtualDataTable Dragging;
		internal int Required1;
		internal Object ResizeCursorW;

		public OpenImagesPad(string aTableName, VirtualDataTable aCreatedBy, VirtualDataTable aSource, int aMinRows, Object aDefaultValue):base(aTableName, aCreatedBy)
		{
			Dragging = aSource;
			Required1 = aMinRows;
			ResizeCursorW = aDefaultValue;
		}

		#region Methods

		public override System.Globalization.CultureInfo Locale
		{
			get
			{
				return Dragging.Locale;
			}
		}

		public override VirtualDataTableState CreateState(string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
		{
			// The source state receives the sort and links, so padding applies after sorting and
			// master-detail filtering.
			return new DestItem(this, Required1, ResizeCursorW, Dragging.CreateState(sort, masterDetailLinks, splitLink));
		}
		#endregion

		#region Schema
		public override int ColumnCount
		{
			get {return Dragging.ColumnCount;}
		}


		public override int GetColumn(string columnName)
		{
			return Dragging.GetColumn(columnName);
		}

		public override string GetColumnName(int columnIndex)
		{
			return Dragging.GetColumnName(columnIndex);
		}

		public override string GetColumnCaption(int columnIndex)
		{
			return Dragging.GetColumnCaption(columnIndex);
		}

		public override VirtualDataTable FilterData(string newDataName, string rowFilter)
		{
			// Filtering runs on the source first and padding is applied to the result, so a filter
			// that removes all rows still yields Required1 default rows.
			return new OpenImagesPad(newDataName, this, this.Dragging.FilterData(newDataName, rowFilter), Required1, ResizeCursorW);
		}

		public override VirtualDataTable GetDistinct(string newDataName, int[] filterFields)
		{
			// Distinct rows are taken from the source, then padded the same way.
			return new OpenImagesPad(newDataName, this, this.Dragging.GetDistinct(newDataName, filterFields), Required1, ResizeCursorW);
		}

		public override TRelation GetRelationWith(VirtualDataTable aDetail)
		{
			return Dragging.GetRelationWith(aDetail);
		}


		#endregion
	}
}
