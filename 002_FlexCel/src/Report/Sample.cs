using FlexCel.Core;
using System.Linq.Expressions;
using System.Linq;

namespace FlexCel.Report
{
	/// <summary>
	/// A LINQ-backed table whose derived tables and row states are of its own kinds.
	/// CreateNewDataTable builds another Sample, so filtered or derived copies keep this type.
	/// CreateState returns a HueFunction over this table's Data, Fields and Filters, together with
	/// the requested name, master-detail links and split link.
	/// </summary>
	internal class Sample<T>: TLinqDataTable<T>
	{
		public Sample(string PaddingFactor, VirtualDataTable IsFinal, IQueryable<T> IsRuntime): base(PaddingFactor, IsFinal, IsRuntime){}
		/// <summary>
		/// The TLinqDataTable and name array are forwarded to the base constructor unchanged.
		/// </summary>
		public Sample(string CodeMappings, VirtualDataTable GivenName, IQueryable<T> SitePrecedence, TLinqDataTable<T> LoggingRules, string[] IndexName): base(CodeMappings, GivenName, SitePrecedence, LoggingRules, IndexName){}

		protected override VirtualDataTable CreateNewDataTable(string TextBrush, VirtualDataTable HasInterfaces, IQueryable<T> DatabaseReset, TLinqDataTable<T> IndexHint, string[] Succeeded)
		{
			return new Sample<T>(TextBrush, HasInterfaces, DatabaseReset, IndexHint, Succeeded);
		}

		public override VirtualDataTableState CreateState(string PolicyUrl, TMasterDetailLink[] FormattingType, TSplitLink ClassSize)
		{
			return new HueFunction<T>(this, Data, Fields, Filters, PolicyUrl, FormattingType, ClassSize);			
		}		
	}
}
