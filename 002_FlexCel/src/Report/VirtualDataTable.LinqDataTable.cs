#if !(WINDOWS_PHONE || SILVERLIGHT)

using System.Linq;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Report
{
	[RequiresUnreferencedCode("Part of FlexCelReport")]
	[RequiresDynamicCode("Part of FlexCelReport")]
	internal class MvxTraceTrace<T> : TLinqDataTable<T>
	{
		public MvxTraceTrace(string aTableName, VirtualDataTable aCreatedBy, IQueryable<T> aData)
			:base(aTableName, aCreatedBy, aData)
		{
		}

		public MvxTraceTrace(string aTableName, VirtualDataTable aCreatedBy, IQueryable<T> aData, TLinqDataTable<T> aParent, string[] aFilters)
			:base(aTableName, aCreatedBy, aData, aParent, aFilters)
		{
		}

		protected override VirtualDataTable CreateNewDataTable(string aTableName, VirtualDataTable aCreatedBy, IQueryable<T> aData, TLinqDataTable<T> aParent, string[] aFilters)
		{
			return new MvxTraceTrace<T>(aTableName, aCreatedBy, aData, aParent, aFilters);
		}

		public override VirtualDataTableState CreateState(string aSort, TMasterDetailLink[] aMasterDetailLinks, TSplitLink aSplitLink)
		{
			return new ArrayForeach<T>(this, Data, Fields, Filters, aSort, aMasterDetailLinks, aSplitLink);
		}
	}

	[RequiresUnreferencedCode("Part of FlexCelReport")]
	[RequiresDynamicCode("Part of FlexCelReport")]
	internal class ArrayForeach<T> : TLinqDataTableState<T>
	{
		public ArrayForeach(VirtualDataTable aTableData, IQueryable<T> aData, TLinqFieldDefinitions<T> aFields, string[] aFilters, string aSort, TMasterDetailLink[] aMasterDetailLinks, TSplitLink aSplitLink)
			: base(aTableData, aData, aFields, aFilters, aSort, aMasterDetailLinks, aSplitLink)
		{
		}
	}
}

#endif
