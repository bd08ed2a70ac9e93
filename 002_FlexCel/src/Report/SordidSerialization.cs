using System.Data;
using System.Globalization;
using System.Linq;

namespace FlexCel.Report
{
	/// <summary>
	/// Caps the rows seen from the wrapped state: with a cap of 10, a 25-row source reports 10 and
	/// a 4-row source reports 4.
	/// </summary>
	internal class SavedTreeNode: VirtualDataTableState
	{
		private VirtualDataTableState Dict1;

		private int InvalidUri;
		/// <summary>
		/// State that returns at most a maximum number of rows from another state.
		/// </summary>
		public SavedTreeNode(VirtualDataTable IsReturnValue, int Configure, VirtualDataTableState Unique): base(IsReturnValue)
		{
			Dict1 = Unique;
			InvalidUri = Configure;
		}

		#region Overrides
		
		public override int RowCount
		{
			get
			{
				if (Dict1.RowCount < InvalidUri) return Dict1.RowCount;
				return InvalidUri;
			}
		}
		
		
		/// <summary>
		/// Values are passed through unchanged, since the cap only affects the counts.
		/// </summary>
		public override object GetValue(int UrlReferrer)
		{
			return Dict1.GetValue(UrlReferrer);
		}

		public override object GetValue(int Images, int Business)
		{
			return Dict1.GetValue(Images, Business);
		}

		/// <summary>
		/// Moves the wrapped state to the first row.
		/// </summary>
		public override void MoveFirst()
		{
			Dict1.IsInReplace1();
		}

		/// <summary>
		/// Moves the wrapped state to the next position.
		/// </summary>
		public override void MoveNext()
		{
			Dict1.SetAssigned();
		}

		/// <summary>
		/// Returns the current position.
		/// </summary>
		public override int Position
		{
			get { return Dict1.Position; }
		}

		/// <summary>
		/// Moves the wrapped state to the correct master/detail position.
		/// </summary>
		public override void MoveMasterRecord(TMasterDetailLink[] RequestToken, TSplitLink DefaultSize)
		{
			Dict1.MoveMasterRecord(RequestToken, DefaultSize);
		}

		/// <summary>
		/// Returns the number of records in the current master/detail position.
		/// </summary>
		public override int FilteredRowCount(TMasterDetailLink[] KeyValue)
		{
			// The cap also applies inside each master/detail group, not just to the whole table.
			int AbsCount = Dict1.FilteredRowCount(KeyValue);
			if (AbsCount < InvalidUri) return AbsCount;
			return InvalidUri;
		}

		#endregion
	}

	/// <summary>
	/// Table wrapper whose states report at least InitCollection rows, reading JobTitle for each
	/// row past the end of the real data.
	/// </summary>
	internal class LinkElement: VirtualDataTable
	{
		internal VirtualDataTable Declarators;

		internal int InitCollection;
		internal object JobTitle;

		/// <summary>
		/// Wraps a VirtualDataTable so it has at least a minimum number of rows, filling the missing ones with a default value.
		/// </summary>
		public LinkElement(string CanBeSet, VirtualDataTable ExpiresIn, VirtualDataTable AFloat, int ProgressColour, object GetMethod): base(CanBeSet, ExpiresIn)
		{
			this.Declarators = AFloat;
			this.InitCollection = ProgressColour;
			this.JobTitle = GetMethod;
		}

		public override CultureInfo Locale
		{
			get { return Declarators.Locale; }
		}

		/// <summary>
		/// Returns an internal state used to retrieve the data.
		/// </summary>
		/// <returns></returns>
		public override VirtualDataTableState CreateState(string SomeCoolValue, TMasterDetailLink[] PrimaryColor, TSplitLink IsCompiling)
		{
			return new InputHandler(this, InitCollection, JobTitle, Declarators.CreateState(SomeCoolValue, PrimaryColor, IsCompiling));
		}

		public override int ColumnCount
		{
			get { return Declarators.ColumnCount; }
		}

		public override int GetColumn(string CustomerÆøå)
		{
			return Declarators.GetColumn(CustomerÆøå);
		}

		public override string GetColumnName(int IsCharSetAnsi)
		{
			return Declarators.GetColumnName(IsCharSetAnsi);
		}

		public override string GetColumnCaption(int HasUsers)
		{
			return Declarators.GetColumnCaption(HasUsers);
		}

		#region Filters
		/// <summary>
		/// Returns a new filtered VirtualDataTable. 
		/// </summary>
		/// <param name="LastCallToGo">Name for the new table.</param>
		///<param name="SomeField1">A filter expression. Null if you don't want to filter.</param>
		/// <returns>A reference to a filtered VirtualDataTable.</returns>
		public override VirtualDataTable FilterData(string LastCallToGo, string SomeField1)
		{
			// Filtered and distinct results are wrapped again so the minimum row count still
			// applies to them.
			return new LinkElement(LastCallToGo, this, Declarators.FilterData(LastCallToGo, SomeField1), InitCollection, JobTitle);
		}

		/// <summary>
		/// Returns a VirtualDataTable with a single record for every distinct combination of values.
		/// </summary>
		/// <param name="NewLineChars">Name for the new table.</param>
		///<param name="SpriteList">Columns to use for distinct. Null if you want to use all columns.</param>
		/// <returns></returns>
		public override VirtualDataTable GetDistinct(string NewLineChars, int[] SpriteList)
		{
			return new LinkElement(NewLineChars, this, Declarators.GetDistinct(NewLineChars, SpriteList), InitCollection, JobTitle);
		}

		/// <summary>
		/// Returns a relation that can be used on a VirtualDataTable.Filtered method.
		/// </summary>
		/// <param name="HasRows">The other VirtualDataTable in the relation.</param>
		/// <returns></returns>
		public override TRelation GetRelationWith(VirtualDataTable HasRows)
		{
			// Relations come from the inner table unchanged, because padding adds no key values to
			// join on.
			return Declarators.GetRelationWith(HasRows);
		}
		#endregion


	}

	/// <summary>
	/// Pads the wrapped state: with a minimum of 5 and 3 real rows, RowCount is 5 and rows 3 and 4
	/// return the default value.
	/// </summary>
	internal class InputHandler: VirtualDataTableState
	{
		private VirtualDataTableState FailedCount;
		private int ToDelete;
		private object AssertVar;

		public InputHandler(VirtualDataTable IsNotId, int PaddingRight, object IsBuiltIn, VirtualDataTableState EnableSsl): base(IsNotId)
		{
			FailedCount = EnableSsl;
			ToDelete = PaddingRight;
			AssertVar = IsBuiltIn;
		}

		public override int RowCount
		{
			get 
			{
				if (FailedCount.RowCount > ToDelete) return FailedCount.RowCount;
				return ToDelete;
			}
		}
		
		public override object GetValue(int RemovedItems)
		{
			// Rows past the real data return the default value instead of reading past the end of
			// the inner state.
			if (Position >= FailedCount.RowCount) return AssertVar;
			return FailedCount.GetValue(RemovedItems);
		}

		public override object GetValue(int PostProperty, int RunProjections)
		{
			if (PostProperty >= FailedCount.RowCount) return AssertVar;
			return FailedCount.GetValue(PostProperty, RunProjections);
		}

		public override void MoveFirst()
		{
			FailedCount.IsInReplace1();
		}

		public override void MoveNext()
		{
			// The inner state stops at its last row while the padded rows are read, so it is never
			// moved past its end.
			if (!FailedCount.Eof()) FailedCount.SetAssigned();
		}

		public override void MoveMasterRecord(TMasterDetailLink[] IsoDateLocal, TSplitLink EventLogHTML)
		{
			FailedCount.MoveMasterRecord(IsoDateLocal, EventLogHTML);
		}

		/// <summary>
		/// Returns the number of records in the current master/detail position.
		/// </summary>
		public override int FilteredRowCount(TMasterDetailLink[] CurrentContent)
		{
			int Count = FailedCount.FilteredRowCount(CurrentContent);
			// The minimum applies per master/detail group, so an empty detail group still shows
			// the padding rows.
			if (Count < ToDelete) return ToDelete;
			return Count;
		}

	}

	/// <summary>
	/// Two-column view over a fixed array: column 0 is the row index and column 1 is that entry's
	/// Name; other columns return null.
	/// </summary>
	internal class SampleEnum: VirtualDataTableState
	{
		private TPositionAndName[] UrlSuffix;

		public SampleEnum(VirtualDataTable PolicyUrl, TPositionAndName[] IsApproved): base(PolicyUrl)
		{
			UrlSuffix = IsApproved;
		}

		#region Overriden methods
		public override int RowCount
		{
			get { return UrlSuffix.Length; }
		}

		public override object GetValue(int ResetPeriod)
		{
			switch (ResetPeriod)
			{
				case 0:
					return Position;

				case 1:
					return UrlSuffix[Position].Name;

				default:
					return null;
			}
		}

		public override object GetValue(int Counter1, int DrawChart)
		{
			switch (DrawChart)
			{
				case 0:
					return Counter1;

				case 1:
					return UrlSuffix[Counter1].Name;

				default:
					return null;
			}
		}

		/// <summary>
		/// Moving does nothing here, so the row comes from Position as tracked by the base class.
		/// </summary>
		public override void MoveFirst()
		{
		}

		public override void MoveNext()
		{
		}
		#endregion
	}

	internal struct GetMoreMessage
	{
		public string DotSym;
		public string Fingerprint;
		public GetMoreMessage(string InitialCatalog, string MachineName)
		{
			this.Fingerprint = MachineName;
			this.DotSym = InitialCatalog;
		}
	}

	/// <summary>
	/// LINQ-backed table whose derived tables and states are also of these types, so filters and
	/// sorts keep the same behavior.
	/// </summary>
	internal class FetchResponse<T>: TLinqDataTable<T>
	{
		public FetchResponse(string InheritsType, VirtualDataTable UncheckedToken, IQueryable<T> SupportedTypes): base(InheritsType, UncheckedToken, SupportedTypes)
		{
		}

		///<summary>
		/// Creates the instance with the new parameters. This is necessary so Filters and Sorts can work.
		///</summary>
		public FetchResponse(string DayEntryHTML, VirtualDataTable IsNegative, IQueryable<T> EraseSelection, TLinqDataTable<T> IsInDesignTool, string[] CanExecute): base(DayEntryHTML, IsNegative, EraseSelection, IsInDesignTool, CanExecute)
		{
		}

		protected override VirtualDataTable CreateNewDataTable(string PrimaryAddress, VirtualDataTable UsingAliases, IQueryable<T> CamelCase, TLinqDataTable<T> CorStepper, string[] HostFactories)
		{
			return new FetchResponse<T>(PrimaryAddress, UsingAliases, CamelCase, CorStepper, HostFactories);
		}

		public override VirtualDataTableState CreateState(string Surname, TMasterDetailLink[] KeepRule, TSplitLink WebMethod)
		{
			return new DbiDbgHdr<T>(this, Data, Fields, Filters, Surname, KeepRule, WebMethod);
		}
	}

	internal class DbiDbgHdr<T>: TLinqDataTableState<T>
	{
		public DbiDbgHdr(VirtualDataTable HasGet, IQueryable<T> Successor, TLinqFieldDefinitions<T> IsSentinel, string[] CreatingStream, string JsonConvert, TMasterDetailLink[] OutputCount, TSplitLink CurrentManager): base(HasGet, Successor, IsSentinel, CreatingStream, JsonConvert, OutputCount, CurrentManager)
        {}

	}

}
