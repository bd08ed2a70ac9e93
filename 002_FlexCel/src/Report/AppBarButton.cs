using System.Data;
#if(FRAMEWORK30)
using System.Linq.Expressions;
#endif

namespace FlexCel.Report
{
	internal class AppBarButton : VirtualDataTable
	{
		internal VirtualDataTable ToFilter;
		internal int MaxRows;

        public AppBarButton(string friendID, VirtualDataTable containedIn, VirtualDataTable toFilter, int maxRows)
			: base(friendID, containedIn)
		{
			this.ToFilter = toFilter;
			this.MaxRows = maxRows;
        }



        public override System.Globalization.CultureInfo Locale
        {
        	get
			{
				return ToFilter.Locale;
			}
        }

        public override VirtualDataTableState CreateState(string filter, TMasterDetailLink[] detailInfo, TSplitLink splitInfo)
        {
        	return new TopDataTableState(this, MaxRows, ToFilter.CreateState(filter, detailInfo, splitInfo));
        }

        public override int ColumnCount
        {
        	get { return ToFilter.ColumnCount; }
        }

        public override int GetColumn(string column)
        {
        	return ToFilter.GetColumn(column);
        }

        public override string GetColumnName(int i)
        {
        	return ToFilter.GetColumnName(i);
        }

        public override string GetColumnCaption(int i)
        {
        	return ToFilter.GetColumnCaption(i);
        }

 #region Outer Functions
        public override VirtualDataTable FilterData(string friendId, string filter)
        {
        	return new AppBarButton(friendId, this, ToFilter.FilterData(friendId, filter), MaxRows);
        }

        public override VirtualDataTable GetDistinct(string friendId, int[] columns)
        {
        	return new AppBarButton(friendId, this, ToFilter.GetDistinct(friendId, columns), MaxRows);
        }


        public override object Lookup(int columnIndex, string friendId, object[] key)
        {
        	return ToFilter.Lookup(columnIndex, friendId, key);
        }



 #endregion
	}

	internal class TopDataTableState : VirtualDataTableState
	{
		private VirtualDataTableState FInner;
		private int FRowCount;

		public TopDataTableState(VirtualDataTable table, int rowCount, VirtualDataTableState inner):base(table)
		{
			this.FInner = inner;
			this.FRowCount = rowCount;
		}

		public override int RowCount
		{
			get
			{
				if (FInner.RowCount < FRowCount) return FInner.RowCount;
				return FRowCount;
			}
		}

		public override object GetValue(int columnIndex)
		{
			return FInner.GetValue(columnIndex);
		}

		public override object GetValue(int row, int columnIndex)
		{
			return FInner.GetValue(row, columnIndex);
		}

		public override void MoveFirst()
		{
			// The source keeps its own position, so it is moved, not only told.
			FInner.GetChangesTo();
		}

		public override void MoveNext()
		{
			FInner.AddGotoOrigin();
		}

		public override void MoveToRecord(int index)
		{
			FInner.MoveToRecord(index);
		}

		public override void MoveMasterRecord(TMasterDetailLink[] masterKeys, TSplitLink fieldInMaster)
		{
			FInner.MoveMasterRecord(masterKeys,fieldInMaster);
		}

		public override int FilteredRowCount(TMasterDetailLink[] masterInfo)
		{
			int i = FInner.FilteredRowCount(masterInfo);

			if (i < FRowCount) return i;
			return FRowCount;
		}

 	}
}
