/*
 * Supplies a data source with no columns but a fixed row count, letting a command repeat that many
 * times without data. Its states report the count, return null for every value and ignore cursor
 * moves. Asking the table about any column raises ErrInvalidColumn.
 */
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// An empty VirtualDataTable that can be used to force commands that don't need any source data.
	/// </summary>
	/// <internalapi/>
	internal class FieldGatherer: VirtualDataTable
	{
		/// <summary>
		/// The row count handed to every state this table creates.
		/// </summary>
		internal int Processes;

		public FieldGatherer(string Recovering, VirtualDataTable WriterList, int CurrentView): base(Recovering, WriterList)
		{
			this.Processes = CurrentView;
		}

		#region VirtualDataTable
		public override CultureInfo Locale 
		{
			get {return CultureInfo.CurrentCulture;}
		}

		public override VirtualDataTableState CreateState(string IntoIdentifier, TMasterDetailLink[] MappedId, TSplitLink ILStart)
		{
			return new CodeTimer(this, Processes);
		}

		public override int ColumnCount
		{
			get {return 0;}
		}

		public override int GetColumn(string IsSane)
		{
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, IsSane);
			return 0;
		}

		public override string GetColumnName(int WithHeader)
		{
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, WithHeader);
			return string.Empty;
		}

		public override string GetColumnCaption(int HandleColumn)
		{
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, HandleColumn);
			return string.Empty;
		}
		#endregion
	}

	class CodeTimer: VirtualDataTableState
	{
		private int BOOLEAN;

		public CodeTimer(VirtualDataTable Hierarchical, int FontHeight):base(Hierarchical)
		{
			this.BOOLEAN = FontHeight;
		}

		public override int RowCount
		{
			get {return BOOLEAN;}
		}

		/// <summary>
		/// There are no columns, so every read yields null whatever the index or row.
		/// </summary>
		public override object GetValue(int IncludeOutput)
		{
			return null;
		}

		public override object GetValue(int CurrentContext, int ToolbarIcon)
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
