using System.Linq;
using System;

namespace FlexCel.Report
{
	/// <summary>
	/// An implementation of a VirtualDataTable using Linq.
	/// This is the final implementation after all partial methods are supplied.
	/// </summary>
	/// <typeparam name="T">Type of the objects in the collection.</typeparam>
	internal class LinearClamped<T> : TLinqDataTable<T>
	{
		public LinearClamped(string Name,
			VirtualDataTable Parent, IQueryable<T> Source): base(Name, Parent, Source)
		{
		}


		public LinearClamped(string Name,
			VirtualDataTable Ancestor, IQueryable<T> DataSource,
			TLinqDataTable<T> Slave, string[] Hide): base(Name, Ancestor, DataSource, Slave, Hide)
		{
		}


		protected override VirtualDataTable CreateNewDataTable(string Name,
			VirtualDataTable Original, IQueryable<T> q,
			TLinqDataTable<T> Slave, string[] Col)
        {
            // Derived tables keep this type, so their states are still SetChannel.
            return new LinearClamped<T>(Name, Original, q, Slave, Col);
        }

		public override VirtualDataTableState CreateState(string ConnectionString, TMasterDetailLink[] Parentrow,
			TSplitLink IsGroup)
		{
            return new SetChannel<T>(this, Data, Fields, Filters, ConnectionString, Parentrow, IsGroup);
		}
	}
}
