/*
 * Joins several tables side by side into one table, whose columns are the sources' columns laid
 * end to end in list order. A global column index maps to a source by subtracting each earlier
 * source's column count. With sources of 3 and 2 columns, index 4 is column 1 of the second
 * source. CreateState passes the list to AppSettings, and the locale comes from the first source.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// A VirtualDataTable that has columns from more than one table. The source virtual data tables have to have the same number and order of rows.
	/// </summary>
	/// <internalapi/>
	internal class TriggerUtils: VirtualDataTable
	{
		#region VirtualDataTable members
        /// <summary>
        /// The joined sources in column order; it must hold at least one source, since Locale reads
        /// the first.
        /// </summary>
        internal List<VirtualDataTable> Counters;

        public TriggerUtils(string InitialCatalog, VirtualDataTable Dictionary, VirtualDataTable[] CurrentTokens)
            : base(InitialCatalog, Dictionary)
		{
            Counters = new List<VirtualDataTable>(CurrentTokens.Length);
            Counters.AddRange(CurrentTokens);
		}

		public override CultureInfo Locale 
		{
			get {return Counters[0].Locale;}
		}

		public override VirtualDataTableState CreateState(string IsCharSetAnsi, TMasterDetailLink[] SubProperty1, TSplitLink StringA)
		{
			return new AppSettings(this, Counters, IsCharSetAnsi, SubProperty1, StringA);
		}


		//Information about columns.
		#region Columns
        public override int ColumnCount
        {
            get 
            {
				int Rez = 0;
                for(int i = 0; i<Counters.Count;i++)
				{
					Rez += Counters[i].ColumnCount;
				}
				return Rez; 
            }
        }

        /// <summary>
        /// A name like "Orders.Total" first picks the source whose TableName matches "Orders",
        /// ignoring case. "Total" is then looked up in that source only, and a miss there returns
        /// -1. Without a dot, or when no source has that table name, the whole name is tried in
        /// each source in order and the first hit wins.
        /// </summary>
        public override int GetColumn(string AllowNullItems)
		{
			int AtPos = AllowNullItems.IndexOf(".");
			if (AtPos > 0)
			{
				string TableName = AllowNullItems.Substring(0, AtPos);
				int offset1 = 0;
				for(int j = 0; j < Counters.Count; j++)
				{
					if (String.Equals(Counters[j].TableName, TableName, StringComparison.OrdinalIgnoreCase))
					{
						int ri = Counters[j].GetColumn(AllowNullItems.Substring(AtPos + 1));
						if (ri >= 0) 
						{
							return ri + offset1;
						}
						else 
							return -1;
					}
					offset1 += Counters[j].ColumnCount;
				}
			}	
			
			int offset = 0;
            for(int i = 0; i<Counters.Count;i++)
            {
                int ri = Counters[i].GetColumn(AllowNullItems);
				if (ri >= 0) 
				{
					return ri + offset;
				}
				offset += Counters[i].ColumnCount;
            }
			return -1;
        }

        /// <summary>
        /// Subtracts each source's column count until the index falls inside one source; an index
        /// past the last column raises ErrInvalidColumn.
        /// </summary>
        public override string GetColumnName(int IsUnrealized)
        {
			int offset = 0;
			for(int i = 0; i<Counters.Count;i++)
			{
				if(IsUnrealized - offset < Counters[i].ColumnCount)
				{
					return Counters[i].GetColumnName(IsUnrealized - offset);
				}
				offset += Counters[i].ColumnCount;
			}
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, IsUnrealized);
			return string.Empty;
        }

        public override string GetColumnCaption(int TestStream)
        {
			int offset = 0;
			for(int i = 0; i<Counters.Count;i++)
			{
				if(TestStream - offset < Counters[i].ColumnCount)
				{
					return Counters[i].GetColumnCaption(TestStream - offset);
				}
				offset += Counters[i].ColumnCount;
			}
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, TestStream);
			return string.Empty;
        }
        #endregion
        #endregion
    }
}
