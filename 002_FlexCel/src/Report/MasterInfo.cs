using System;
using System.Linq;
using FlexCel.Core;
using System.Globalization;
using System.Resources;
using System.Data.Common;
#if(FRAMEWORK30)
using System.Linq.Expressions;
#endif

namespace FlexCel.Report
{
    internal class MasterInfo : VirtualDataTable
	{
        internal FlexCel.Core.SuperKlass[] Data;

		/// <summary>
		/// Creates a new table that lists the columns of another table.
		/// <param name="friendId">Id of the data table</param>
		/// <param name="containedIn">table containing this one</param>
		/// <param name="data">table to retrieve the columns from.</param>
		/// </summary>
        public MasterInfo(string friendId, VirtualDataTable containedIn, VirtualDataTable data)
			: base(friendId, containedIn)
		{
			Data = new FlexCel.Core.SuperKlass[data.ColumnCount];
			for (int i = 0; i < Data.Length; i++)
			{
				Data[i] = new FlexCel.Core.SuperKlass(i, data.GetColumnName(i));
			}
		}

		/// <summary>
		/// Creates a new table from an existing list of columns.
		/// <param name="friendId">Id of the data table</param>
		/// <param name="containedIn">table containing this one</param>
		/// <param name="table">columns to show.</param>
		/// </summary>
        public MasterInfo(string friendId, VirtualDataTable containedIn, FlexCel.Core.SuperKlass[] table)
			: base(friendId, containedIn)
		{
            Data = table;
		}

        #region Overrides

        public override System.Globalization.CultureInfo Locale
		{
			get
			{
				return System.Globalization.CultureInfo.CurrentCulture;
			}
		}

        public override VirtualDataTableState CreateState(string filter, TMasterDetailLink[] detailInfo, TSplitLink splitInfo)
        {
            return new Launchpad(this, Data);
        }

        public override int ColumnCount
		{
            get { return 2; }
		}

		public override int GetColumn(string column)
		{
            switch (column.ToLowerInvariant())
			{
				case "position": return 0;

				case "name": return 1;
			}

			FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidColumn, column);
			return 0;
		}

		public override string GetColumnName(int index)
		{

			switch (index)
			{
				case 0: return "Position";

				case 1: return "Name";
			}

			FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidColumn, index);
			return string.Empty;
		}

		public override string GetColumnCaption(int index)
		{
			switch (index)
			{
				case 0: return "Position";

				case 1: return "Name";

			}

			FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidColumn, index);
			return string.Empty;
		}

        #region Outer Functions
        public override VirtualDataTable FilterData(string friendId, string filter)
        {
            if (filter == null) return new MasterInfo(friendId, this, Data);
            
            BinderKiller<FlexCel.Core.SuperKlass> m = new BinderKiller<FlexCel.Core.SuperKlass>(filter, new TLinqFieldDefinitions<FlexCel.Core.SuperKlass>(), TableName);
            var f = m.BracesInQuotes();
            return new MasterInfo(friendId, this, f(Data.AsQueryable()).ToArray());

        }

 #endregion

        #endregion
	}
}
