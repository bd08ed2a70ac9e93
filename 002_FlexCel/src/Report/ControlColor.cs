using System.Globalization;
using FlexCel.Core; 

namespace FlexCel.Report
{
	/// <summary>
	/// Implements a data source that returns at least a fixed number of rows, filling the missing ones with an empty value. 
	/// </summary>
	/// <remarks>You probably don't need to create instances of this class directly, as TFlexCelReport will do it for you.</remarks>
	internal class ControlColor : VirtualDataTable
	{
        internal VirtualDataTable MergedMap;
        internal int Annotation;
        internal object ReferencedType;

		#region Contructors
        /// <summary>
        /// aDataTable goes to the base. Every column, locale and relation query is answered by
        /// aNext instead.
        /// </summary>
        public ControlColor(string aName, VirtualDataTable aDataTable, VirtualDataTable aNext, int aHasCollision, object newFSetting)
            :base(aName, aDataTable)
		{
            MergedMap = aNext;
            Annotation = aHasCollision;
            ReferencedType = newFSetting;
		}

		#endregion

		public override CultureInfo Locale
		{
			get
			{
				return MergedMap.Locale;
			}
		}

		public override VirtualDataTableState CreateState(string anOrder, TMasterDetailLink[] masterFields, TSplitLink detailFields)
        {
            // Each state wraps a state of MergedMap and pads it to at least Annotation rows,
            // returning ReferencedType for the added rows.
            return new OrderUpdated(this, Annotation, ReferencedType , MergedMap.CreateState(anOrder, masterFields, detailFields));
		}

		public override int ColumnCount
		{
			get 
			{
				return MergedMap.ColumnCount;
			}
		}

		public override int GetColumn(string fieldName)
		{
			return MergedMap.GetColumn(fieldName);
		}

		public override string GetColumnName(int fieldNumber)
		{
			return MergedMap.GetColumnName(fieldNumber);
		}


		public override string GetColumnCaption(int fieldNumber)
		{
			return MergedMap.GetColumnCaption(fieldNumber);
		}

		public override VirtualDataTable FilterData(string newName, string linqFilter)
		{
			// Filtering and distinct run on MergedMap, and the result is wrapped again. The
			// minimum row count and empty value therefore carry over to the new table.
			return new ControlColor(newName, this, MergedMap.FilterData(newName, linqFilter), Annotation, ReferencedType);
		}

		public override VirtualDataTable GetDistinct(string newName, int[] columns)
		{
			return new ControlColor(newName, this, MergedMap.GetDistinct(newName, columns), Annotation, ReferencedType);
		}

		public override TRelation GetRelationWith(VirtualDataTable otherVirtualDataTable)
		{
			return MergedMap.GetRelationWith(otherVirtualDataTable);

		}
	}
}
