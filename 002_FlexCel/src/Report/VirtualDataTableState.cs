using System;

namespace FlexCel.Report
{
	/// <summary>
	/// Walks the records of a <see cref="VirtualDataTable"/> for one band. The report creates one
	/// with <see cref="VirtualDataTable.CreateState"/>, moves it over the records, and reads the
	/// values of the current record.
	/// </summary>
	/// <remarks>
	/// The report keeps the current record in <see cref="Position"/>, from 0 to RowCount - 1, and
	/// calls <see cref="MoveFirst"/>, <see cref="MoveNext"/> or <see cref="MoveToRecord"/> after it
	/// changes it, so that a descendant that reads forward only can follow.
	/// </remarks>
	public abstract class VirtualDataTableState : IDisposable
	{
		#region Privates
		private readonly VirtualDataTable FTableData;
		private int FPosition;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates a new state for a table.
		/// </summary>
		/// <param name="aTableData">The table on which this state is open.</param>
		protected VirtualDataTableState(VirtualDataTable aTableData)
		{
			FTableData = aTableData;
		}
		#endregion

		#region Properties
		/// <summary>
		/// The table on which this state is open.
		/// </summary>
		public VirtualDataTable TableData
		{
			get { return FTableData; }
		}

		/// <summary>
		/// Name of the table on which this state is open.
		/// </summary>
		public string TableName
		{
			get { return FTableData == null ? null : FTableData.TableName; }
		}

		/// <summary>
		/// The current record, starting at 0.
		/// </summary>
		public virtual int Position
		{
			get { return FPosition; }
		}

		/// <summary>
		/// Number of records for the current master records.
		/// </summary>
		public abstract int RowCount { get; }

		/// <summary>
		/// True when the position is past the last record.
		/// </summary>
		public bool Eof()
		{
			return Position >= RowCount;
		}
		#endregion

		#region Values
		/// <summary>
		/// Value of a column in the current record.
		/// </summary>
		/// <param name="column">Index of the column in the table.</param>
		public abstract object GetValue(int column);

		/// <summary>
		/// Value of a column in any record. The base class moves to the record, reads the value
		/// and moves back.
		/// </summary>
		/// <param name="row">Index of the record, starting at 0.</param>
		/// <param name="column">Index of the column in the table.</param>
		public virtual object GetValue(int row, int column)
		{
			int SavePosition = FPosition;
			if (row == SavePosition) return GetValue(column);
			try
			{
				FPosition = row;
				MoveToRecord(row);
				return GetValue(column);
			}
			finally
			{
				FPosition = SavePosition;
				MoveToRecord(SavePosition);
			}
		}

		/// <summary>
		/// Lets a table that can compute an aggregate of a column by itself (for example in the
		/// database) return it for the records of the current master records. Returns false when
		/// the table can't, which is the case of the base class, and the report then walks the
		/// records and computes it.
		/// </summary>
		/// <param name="aggregateType">Aggregate to compute.</param>
		/// <param name="column">Column to aggregate.</param>
		/// <param name="result">The aggregate, when the method returns true.</param>
		public virtual bool TryAggregate(TAggregateType aggregateType, int column, out double? result)
		{
			result = null;
			return false;
		}

		/// <summary>
		/// The same as <see cref="TryAggregate(TAggregateType, int, out double?)"/>, with the result
		/// as an object.
		/// </summary>
		public bool TryAggregate(TAggregateType aggregateType, int column, out object result)
		{
			double? Value;
			bool Ok = TryAggregate(aggregateType, column, out Value);
			result = Ok ? (object)Value : null;
			return Ok;
		}
		#endregion

		#region Moving
		/// <summary>
		/// Called after the position went back to the first record.
		/// </summary>
		public virtual void MoveFirst()
		{
		}

		/// <summary>
		/// Called after the position went to the next record.
		/// </summary>
		public virtual void MoveNext()
		{
		}

		/// <summary>
		/// Called after the position went to any record. Tables that read the record of the position
		/// directly need not override it; tables that must fetch it do it here.
		/// </summary>
		/// <param name="recordNumber">The new position.</param>
		public virtual void MoveToRecord(int recordNumber)
		{
		}

		/// <summary>
		/// Called when the master records changed, so that the state shows the records that belong
		/// to the new ones.
		/// </summary>
		/// <param name="masterDetailLinks">Links to the masters.</param>
		/// <param name="splitLink">Link to the split master, or null.</param>
		public virtual void MoveMasterRecord(TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
		{
		}

		/// <summary>
		/// Number of records that belong to the current master records, without the split. Used by
		/// a split master to know how many blocks there are.
		/// </summary>
		/// <param name="masterDetailLinks">Links to the masters.</param>
		public virtual int FilteredRowCount(TMasterDetailLink[] masterDetailLinks)
		{
			return RowCount;
		}
		#endregion

		#region Report side
		/// <summary>
		/// Goes to the first record: the position goes back to 0 and <see cref="MoveFirst"/> follows.
		/// </summary>
		internal void GetChangesTo()
		{
			FPosition = 0;
			MoveFirst();
		}

		/// <summary>
		/// Goes to the next record: the position moves one forward and <see cref="MoveNext"/> follows.
		/// </summary>
		internal void AddGotoOrigin()
		{
			FPosition++;
			MoveNext();
		}
		#endregion

		#region The first/next calls under the names the decorating states use
		// Each decorating state (a table that wraps another state) calls the first/next of its source
		// under its own name; all of them are GetChangesTo and AddGotoOrigin.
		internal void Accept() { GetChangesTo(); }
		internal void AddUser() { GetChangesTo(); }
		internal void ArglistAccess() { GetChangesTo(); }
		internal void CheckChecksum() { GetChangesTo(); }
		internal void CreateTable() { GetChangesTo(); }
		internal void EscapeTest() { GetChangesTo(); }
		internal void FillFrom() { GetChangesTo(); }
		internal void GetBooksByISBN() { GetChangesTo(); }
		internal void GetComment() { GetChangesTo(); }
		internal void GetEnvVarName() { GetChangesTo(); }
		internal void GetUsedFields() { GetChangesTo(); }
		internal void IsInReplace1() { GetChangesTo(); }
		internal void MoveCaretRight() { GetChangesTo(); }
		internal void MovePosition() { GetChangesTo(); }
		internal void OnScopeChanged() { GetChangesTo(); }
		internal void SetException() { GetChangesTo(); }
		internal void SetToolTip() { GetChangesTo(); }
		internal void Setting() { GetChangesTo(); }
		internal void TestPercentage() { GetChangesTo(); }
		internal void TestUnmap() { GetChangesTo(); }
		internal void TryReadPrev() { GetChangesTo(); }
		internal void ValidateNull() { GetChangesTo(); }
		internal void XmlInputIs() { GetChangesTo(); }
		internal void Copy4b() { GetChangesTo(); }
		internal void MarkLabel() { GetChangesTo(); }
		internal void LoadPTables() { GetChangesTo(); }
		internal void ApplyModifiers() { AddGotoOrigin(); }
		internal void CreateJson() { AddGotoOrigin(); }
		internal void BoolComplex() { AddGotoOrigin(); }
		internal void ChannelGetter() { AddGotoOrigin(); }
		internal void CombinedAsset() { AddGotoOrigin(); }
		internal void Donate() { AddGotoOrigin(); }
		internal void ErrorMessage1() { AddGotoOrigin(); }
		internal void FindBigWord1() { AddGotoOrigin(); }
		internal void GetHotkey() { AddGotoOrigin(); }
		internal void GetScriptState() { AddGotoOrigin(); }
		internal void HexToBinary() { AddGotoOrigin(); }
		internal void InvokeCommand() { AddGotoOrigin(); }
		internal void JTokenWriter() { AddGotoOrigin(); }
		internal void MembersBuiltin() { AddGotoOrigin(); }
		internal void NewArray() { AddGotoOrigin(); }
		internal void Parens() { AddGotoOrigin(); }
		internal void ParseGetAcl() { AddGotoOrigin(); }
		internal void SaveToMemento() { AddGotoOrigin(); }
		internal void SetAssigned() { AddGotoOrigin(); }
		internal void SetSingle() { AddGotoOrigin(); }
		internal void StartListening() { AddGotoOrigin(); }
		internal void SwitchMode4() { AddGotoOrigin(); }
		internal void ToJsonBytes() { AddGotoOrigin(); }
		internal void WriteIndent() { AddGotoOrigin(); }
		internal void IsEquals() { AddGotoOrigin(); }
		internal void PointToPalette() { AddGotoOrigin(); }
		#endregion

		#region IDisposable Members
		/// <summary>
		/// Frees the resources of the state.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Frees the resources of the state. Descendants that hold resources override it and call
		/// the base.
		/// </summary>
		/// <param name="disposing">True when called from Dispose, false from a finalizer.</param>
		protected virtual void Dispose(bool disposing)
		{
		}
		#endregion
	}
}
