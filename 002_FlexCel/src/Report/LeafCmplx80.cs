/*
 * LeafCmplx80 wraps an inner VirtualDataTable and forwards locale, column metadata, lookups and
 * relations to it. FilterData and GetDistinct wrap the inner result in a new LeafCmplx80 whose
 * parent is the current wrapper, and which carries the same integer and object. CreateState wraps
 * the inner state in a ValueParser along with those two values.
 */
namespace FlexCel.Report
{
	internal class LeafCmplx80 : VirtualDataTable
	{
		internal VirtualDataTable CheckedContext;
		internal int DefaultWidth;
		/// <summary>
		/// This reference is passed unchanged to every derived wrapper and every ValueParser state,
		/// so all of them share the same object.
		/// </summary>
		internal object UIntLogTable;

		public LeafCmplx80(string JustADecimal, VirtualDataTable IsSslRequired, VirtualDataTable HeadRevision, int CanRedo, object CopiedFiles) : base(JustADecimal, IsSslRequired)
		{
			CheckedContext = HeadRevision;
			DefaultWidth = CanRedo;
			UIntLogTable = CopiedFiles;
		}

		public override System.Globalization.CultureInfo Locale
		{
			get
			{
				return CheckedContext.Locale;
			}
		}

		public override VirtualDataTableState CreateState(string TheProperty, TMasterDetailLink[] LocalInstance, TSplitLink Int32N)
		{
			return new FlexCel.Core.ValueParser(this, DefaultWidth, UIntLogTable, CheckedContext.CreateState(TheProperty, LocalInstance, Int32N));
		}

		public override int ColumnCount
		{
			get { return CheckedContext.ColumnCount; }
		}

		public override int GetColumn(string IsProcessing)
		{
			return CheckedContext.GetColumn(IsProcessing);
		}

		public override string GetColumnName(int RequestId)
		{
			return CheckedContext.GetColumnName(RequestId);
		}

		public override string GetColumnCaption(int Children)
		{
			return CheckedContext.GetColumnCaption(Children);
		}

		public override VirtualDataTable FilterData(string CanUndo, string FilePath)
		{
			// The first argument both names the new wrapper and goes to the inner FilterData.
			return new LeafCmplx80(CanUndo, this, CheckedContext.FilterData(CanUndo, FilePath), DefaultWidth, UIntLogTable);
		}

		public override VirtualDataTable GetDistinct(string LocalSettings, int[] HadErrors)
		{
			return new LeafCmplx80(LocalSettings, this, CheckedContext.GetDistinct(LocalSettings, HadErrors), DefaultWidth, UIntLogTable);
		}

		public override object Lookup(int MaxMessageSize, string Subscriptions, object[] IsBuiltIn)
		{
			return CheckedContext.Lookup(MaxMessageSize, Subscriptions, IsBuiltIn);
		}

		public override TRelation GetRelationWith(VirtualDataTable Normalize)
		{
			return CheckedContext.GetRelationWith(Normalize);
		}
	}
}
