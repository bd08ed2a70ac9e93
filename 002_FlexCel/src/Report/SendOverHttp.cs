/*
 * A table that wraps another table. Columns, captions, relations and locale all come from the
 * wrapped source, while its states are ScriptPack objects built around the source's own state
 * together with a start value and an extra object. Filtered and distinct results are wrapped again
 * with the same start value and object, so tables derived from this one keep that setup.
 */
using System;
using System.Globalization;

namespace FlexCel.Report
{
	internal class SendOverHttp: VirtualDataTable
	{
		internal VirtualDataTable Customization;
		internal int TestLogger;
        internal object AvailablePorts;
		
		public SendOverHttp(string aName, VirtualDataTable aDataTable, VirtualDataTable src, int start, object PageSettings) 
			: base(aName, aDataTable)
		{
			Customization = src;
			TestLogger = start;
            AvailablePorts = PageSettings;
		}

        public override CultureInfo Locale
        {
            get
            {
                return Customization.Locale;
            }
        }

		public override VirtualDataTableState CreateState(string serializationName, TMasterDetailLink[] selects, TSplitLink reports)
		{
			// The source state is created with the same arguments and passed to ScriptPack
			// together with this table, the start value and the extra object.
			return new FlexCel.Core.ScriptPack(this, TestLogger, AvailablePorts, Customization.CreateState(serializationName, selects, reports));
		}

		public override VirtualDataTable FilterData(string filter, string description)
		{
			// The filtered source becomes the new wrapped table, and the filter string also serves
			// as the new table's name.
			return new SendOverHttp(filter, this, Customization.FilterData(filter, description), TestLogger, AvailablePorts);
		}
	
		public override VirtualDataTable GetDistinct(string aName, int[] aFields)
		{
			return new SendOverHttp(aName, this, Customization.GetDistinct(aName, aFields), TestLogger, AvailablePorts);
		}

		public override int ColumnCount
		{
			get
			{
				return Customization.ColumnCount;
			}
		}

		public override int GetColumn(string Column)
		{
			return Customization.GetColumn(Column);
		}

		public override string GetColumnName(int Index)
		{
			return Customization.GetColumnName(Index);
		}

		public override string GetColumnCaption(int Index)
		{
			return Customization.GetColumnCaption(Index);
		}
	
		public override TRelation GetRelationWith(VirtualDataTable anOtherTable)
		{
			return Customization.GetRelationWith(anOtherTable);
		}
	}
}
