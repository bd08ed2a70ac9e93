/*
 * Virtual table formed as the union of several tables, with columns matched by name without regard
 * to case. BuildColumns collects each distinct name once, in first-seen order. Rows are read
 * through a LeafVarString state, which receives this column list together with the source tables.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Implements a data source as the union of several tables, with the columns matched by name.
	/// </summary>
	/// <remarks>You probably don't need to create instances of this class directly, as TFlexCelReport will do it for you.</remarks>
	internal class RootAuto: VirtualDataTable
	{
		#region Fields
        /// <summary>
        /// Union columns in first-seen order, each holding its name and caption.
        /// </summary>
        private Flags64[] FFlags64;
        /// <summary>
        /// Maps each column name, ignoring case, to its index in FFlags64.
        /// </summary>
        private Dictionary<string, int> FFlags25;
        internal List<VirtualDataTable> WindowBounds;

		#endregion
		
		#region Contructors

        public RootAuto(string aName, VirtualDataTable VirtualDataTable, VirtualDataTable[] virtualDataTables)
            : base(aName, VirtualDataTable)
		{
            WindowBounds = new List<VirtualDataTable>(virtualDataTables.Length);
            WindowBounds.AddRange(virtualDataTables);

			// Must run after WindowBounds is filled, because the column list is read from those
			// tables.
			BuildColumns();
		}
		#endregion

		private void BuildColumns()
		{
            FFlags25 = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
			List<Flags64> flags = new List<Flags64>();
            for (int row = 0; row < WindowBounds.Count; row++)
            {
                for (int col = 0, colCount = WindowBounds[row].ColumnCount; col < colCount; col++ )
                {
                    string fName = WindowBounds[row].GetColumnName(col);
                    // Only the first occurrence of a name counts. Tables with columns (A, B) and
                    // (b, C) give A, B, C, and B takes its caption from the first table.
                    if (!FFlags25.ContainsKey(fName))
                    {
                        FFlags25.Add(fName, FFlags25.Count);
                        flags.Add(new Flags64(fName, WindowBounds[row].GetColumnCaption(col)));
                    }
                }
            }
			FFlags64 = flags.ToArray();
		}

		#region Public Members
		public override CultureInfo Locale
		{
			get
			{
                // Requires at least one source table, since the first table's locale is used.
                return WindowBounds[0].Locale;
			}
		}

		public override VirtualDataTableState CreateState(string anOrder, TMasterDetailLink[] masterFields, TSplitLink detailFields)
		{
			return new LeafVarString(this, FFlags64, WindowBounds, anOrder, masterFields, detailFields);
		}

		public override int ColumnCount
		{
			get
			{
				return FFlags64.Length;
			}
		}

        public override int GetColumn(string fieldName)
        {
            int ret;
            if (FFlags25.TryGetValue(fieldName, out ret)) return ret;
            // Unknown names return -1 and do not throw, unlike GetColumnName and GetColumnCaption.
            return -1;
        }

		public override string GetColumnName(int fieldNumber)
		{
			if (fieldNumber >= 0 && fieldNumber < FFlags64.Length) return FFlags64[fieldNumber].CenterBefore;
			// Indices outside 0 to ColumnCount - 1 are passed to FlxMessages.ThrowException.
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, fieldNumber);
			return string.Empty;
		}


		public override string GetColumnCaption(int fieldNumber)
		{
			if (fieldNumber >= 0 && fieldNumber < FFlags64.Length) return FFlags64[fieldNumber].DefaultSource;
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, fieldNumber);
			return string.Empty;
		}
		#endregion
	}
}
