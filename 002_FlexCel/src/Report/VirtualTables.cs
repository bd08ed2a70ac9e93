using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Delegates columns, culture and relations to the wrapped table WindowState. Filtering and
	/// distinct results are wrapped again with the same ContextMock1, so the wrapper stays around
	/// derived tables.
	/// </summary>
	internal class Attributable : VirtualDataTable
	{
		internal VirtualDataTable WindowState;
		internal int ContextMock1;
		public Attributable(string NumberOfHits, VirtualDataTable OverloadedData, VirtualDataTable SingleEntry, int TextWrapping)
			: base(NumberOfHits, OverloadedData)
		{
			WindowState = SingleEntry;
			ContextMock1 = TextWrapping;
		}

		/// <summary>
		/// Gets the culture of this datatable.
		/// This is taken from the wrapped table.
		/// </summary>
		public override CultureInfo Locale
		{
			get
			{
				return WindowState.Locale;
			}
		}

		/// <summary>
		/// Create a new <see cref="VirtualDataTableState"/> containing the state objects (rows/cols) of this <see cref="VirtualDataTable"/>.
		/// </summary>
		/// <param name="TestContext"></param>
		/// <param name="WriteState"></param>
		/// <param name="Public"></param>
		public override VirtualDataTableState CreateState(string TestContext, TMasterDetailLink[] WriteState, TSplitLink Public)
		{
			// The wrapped table's state is created first and passed in, so row navigation comes
			// from the wrapped data.
			return new MisfireExample(this, ContextMock1, WindowState.CreateState(TestContext, WriteState, Public));
		}

		/// <summary>
		/// Returns the number of columns of this table.
		/// </summary>
		public override int ColumnCount
		{
			get
			{
				return WindowState.ColumnCount;
			}
		}

		/// <summary>
		/// Gets the index of a column by name.
		/// If the column is not found or invalid, throws a FlexCelReportException.
		/// </summary>
		public override int GetColumn(string CausedBy)
		{
			return WindowState.GetColumn(CausedBy);
		}
		/// <summary>
		/// Gets the name of a column by position.
		/// The first column has an index of 1.
		/// </summary>
		public override string GetColumnName(int Acknowledged)
		{
			return WindowState.GetColumnName(Acknowledged);
		}
		/// <summary>
		/// Gets the caption of a column by position.
		/// If the original data didn't contain a caption,
		/// the name of the column is returned.
		/// Columns that have no caption are also returned with its names.
		/// The first column has an index of 1.
		/// </summary>
		public override string GetColumnCaption(int IsSparse)
		{
			return WindowState.GetColumnCaption(IsSparse);
		}

		public override VirtualDataTable FilterData(string FixedLength, string ErrorException)
		{
			return new Attributable(FixedLength, this, WindowState.FilterData(FixedLength, ErrorException), ContextMock1);
		}

		public override VirtualDataTable GetDistinct(string InsertBanner, int [] IsRetargetable)
		{
			return new Attributable(InsertBanner, this, WindowState.GetDistinct(InsertBanner, IsRetargetable), ContextMock1);
		}

		public override TRelation GetRelationWith(VirtualDataTable ColumnTemplate)
		{
			return WindowState.GetRelationWith(ColumnTemplate);
		}
	}

	/// <summary>
	/// A table with no columns and a fixed number of rows. Every column lookup throws, and the row
	/// count comes from IsFolded.
	/// </summary>
	internal class DemandLevel : VirtualDataTable
	{
		internal int IsFolded;
		public DemandLevel(string HasUsers, VirtualDataTable HResult, int NewScreenshot)
			: base(HasUsers, HResult)
		{
			IsFolded = NewScreenshot;
		}

		/// <summary>
		/// Gets the culture of this datatable.
		/// This is the current culture.
		/// </summary>
		public override CultureInfo Locale
		{
			get
			{
				// This has no source data to take a culture from, so it uses the current thread's
				// culture.
				return System.Globalization.CultureInfo.CurrentCulture;
			}
		}

		/// <summary>
		/// Create a new <see cref="VirtualDataTableState"/> containing the state objects (rows/cols) of this <see cref="VirtualDataTable"/>.
		/// </summary>
		public override VirtualDataTableState CreateState(string BytesSent, TMasterDetailLink[] AutoCreate, TSplitLink IsString)
		{
			return new MvxSettings(this, IsFolded);
		}

		/// <summary>
		/// Returns the number of columns of this table.
		/// </summary>
		public override int ColumnCount
		{
			get
			{
				return 0;
			}
		}

		/// <summary>
		/// Gets the index of a column by name.
		/// As this table has no columns, always throws a FlexCelReportException.
		/// </summary>
		public override int GetColumn(string NumberOfErrors)
		{
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, NumberOfErrors);
			return 0;
		}
		/// <summary>
		/// Gets the name of a column by position.
		/// As this table has no columns, always throws a FlexCelReportException.
		/// </summary>
		public override string GetColumnName(int CommitStampEnd)
		{
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, CommitStampEnd);
			return string.Empty;
		}
		/// <summary>
		/// Gets the caption of a column by position.
		/// As this table has no columns, always throws a FlexCelReportException.
		/// </summary>
		public override string GetColumnCaption(int IsDefault)
		{
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, IsDefault);
			return string.Empty;
		}
	}

	/// <summary>
	/// State for the column-less table. Every value is null and moving between rows does nothing,
	/// so only RowCount matters.
	/// </summary>
	internal class MvxSettings : VirtualDataTableState
	{
		private int CommitSequence;
		public MvxSettings(VirtualDataTable DivisibleBy, int BaseDirectory)
			: base(DivisibleBy)
		{
			CommitSequence = BaseDirectory;
		}

		public override int RowCount
		{
			get { return CommitSequence; }
		}

		public override object GetValue(int FullUrl)
		{
			return null;
		}

		public override object GetValue(int SwitchToken, int UnsafeToken)
		{
			return null;
		}

		public override void MoveFirst()
		{
		}

		public override void MoveNext()
		{
		}
	}
}
