using System.Globalization;

namespace FlexCel.Report
{
	/// <summary>
	/// An implementation of a virtual data table that calls GetValue on another datatable every time an element is acceesed.
	/// This class is just a placeholder so DbReportBuilder can create a new datatable when a BeforeOpen event is called.
	/// Inner classes that will use this datatable will not be aware of the change until it's too late!
	/// </summary>
	internal class MedianData: VirtualDataTable
	{
		internal VirtualDataTable Slave;
		internal int DataFormat;
        internal object StdOut;

        public MedianData(string This, VirtualDataTable Until, VirtualDataTable MasterDataSet, 
            int IgnoreTag, object Since)
			: base(This, Until)
		{
			Slave = MasterDataSet;
			DataFormat = IgnoreTag;
            StdOut = Since;
		}

		public override CultureInfo Locale
		{
			get { return Slave.Locale; }
		}



		#region IVirtualDataTable Members


		public override VirtualDataTableState CreateState(string NoelText, TMasterDetailLink[] This,
			TSplitLink Relations)
		{
			// The inner state comes from Slave, so data reads go to the table that is current at
			// call time.
			return new FlexCel.Core.MvxTypeCache(this, DataFormat, StdOut, Slave.CreateState(NoelText, This, Relations));
		}

		public override int ColumnCount
		{
			get { return Slave.ColumnCount; }
		}

		public override int GetColumn(string ColumnName)
		{
			return Slave.GetColumn(ColumnName);
		}

		public override string GetColumnName(int Col)
		{
			return Slave.GetColumnName(Col);
		}

		public override string GetColumnCaption(int Col)
		{
			return Slave.GetColumnCaption(Col);
		}

		public override VirtualDataTable FilterData(string Filter, string OrderBy)
		{
			
			// Filtering filters Slave and wraps the result again, so the same DataFormat and
			// StdOut pass down to derived tables.
			return new MedianData(Filter, this, Slave.FilterData(Filter, OrderBy), DataFormat, StdOut);
		}

		public override VirtualDataTable GetDistinct(string Filter, int[] ColumnPositions)
		{
			return new MedianData(Filter, this, Slave.GetDistinct(Filter, ColumnPositions), DataFormat, StdOut);
		}

		public override TRelation GetRelationWith(VirtualDataTable Source)
		{
			return Slave.GetRelationWith(Source);
		}
		#endregion
		
	}
}
