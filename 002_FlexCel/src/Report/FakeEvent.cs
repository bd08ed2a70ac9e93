/*
 * Wraps another VirtualDataTable and forwards column, locale, lookup and relation queries to it
 * unchanged. Filtering and distinct requests run on the wrapped table, and the result is wrapped
 * again with the same integer, so the wrapper stays in place through derived tables. Each state it
 * creates is a DialogTrace built from this wrapper, that integer and the wrapped table's own
 * state.
 */
using System.Linq;
using System.Globalization;
using System.Xml.XPath;

namespace FlexCel.Report
{
	#region VirtualDataTableContainer
	internal class FakeEvent: VirtualDataTable
	{
		internal VirtualDataTable RetryOperation;
		internal int IsLeaf;

		public FakeEvent(string CurrentEntries, VirtualDataTable FontWeight, VirtualDataTable FunctionToken, int Nonces): base(CurrentEntries, FontWeight)
		{
			RetryOperation = FunctionToken;
			IsLeaf = Nonces;
		}

		public override CultureInfo Locale
		{
			get 
			{
				return RetryOperation.Locale;
			}
		}

		public override VirtualDataTableState CreateState(string Predecessor, TMasterDetailLink[] ZoomToWindow, TSplitLink IsOriginalFile)
		{
			// The wrapped table builds its own state from the same arguments, and DialogTrace
			// receives that state alongside IsLeaf.
			return new DialogTrace(this, IsLeaf, RetryOperation.CreateState(Predecessor, ZoomToWindow, IsOriginalFile));
		}

		public override int ColumnCount
		{
			get
			{
				return RetryOperation.ColumnCount;
			}
		}

		public override int GetColumn(string NumberMoved)
		{
			return RetryOperation.GetColumn(NumberMoved);
		}

		public override string GetColumnName(int Default)
		{
			return RetryOperation.GetColumnName(Default);
		}

		public override string GetColumnCaption(int TestContext)
		{
			return RetryOperation.GetColumnCaption(TestContext);
		}

		public override VirtualDataTable FilterData(string ArrowToken, string ILRanges)
		{
			// The new wrapper's FontWeight base argument is this wrapper, not the wrapped table.
			return new FakeEvent(ArrowToken, this, RetryOperation.FilterData(ArrowToken, ILRanges), IsLeaf);
		}

		public override VirtualDataTable GetDistinct(string ReadOnlyProxy, int[] ResponseNonce)
		{
			return new FakeEvent(ReadOnlyProxy, this, RetryOperation.GetDistinct(ReadOnlyProxy, ResponseNonce), IsLeaf);
		}

		public override object Lookup(int TokenManager, string EqualsKeyword, object[] RouteName)
		{
			return RetryOperation.Lookup(TokenManager, EqualsKeyword, RouteName);
		}

		public override TRelation GetRelationWith(VirtualDataTable CurrentTokens)
		{
			return RetryOperation.GetRelationWith(CurrentTokens);
		}
	}
	#endregion //VirtualDataTableContainer
}
