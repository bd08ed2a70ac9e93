/*
 * Exposes an array of InnerSource items as a two-column table, Position and Name. The array comes
 * either from another table's column names, one item per column numbered from 0, or is passed in
 * directly. CreateState hands the array to IfExpr, which serves the rows. FilterData returns a new
 * table over the same array, or over a filtered copy.
 */
using System;
using System.Globalization;
using FlexCel.Core;
using System.Linq;
using System.Linq.Expressions;

namespace FlexCel.Report
{
	internal class FakeController : VirtualDataTable
	{
		internal InnerSource[] OnReadSuccess;

		/// <summary>
		/// Snapshots the column list of ObjectName at construction time. Columns added to it later
		/// are not reflected.
		/// </summary>
		public FakeController(string Timestamp, VirtualDataTable FieldsToSend, VirtualDataTable ObjectName): base(Timestamp, FieldsToSend)
		{
			OnReadSuccess = new InnerSource[ObjectName.ColumnCount];
			for (int T = 0; T < OnReadSuccess.Length; T++)
			{
				OnReadSuccess[T] = new InnerSource(T, ObjectName.GetColumnName(T));
			}
		}

		public FakeController(string AllTypes, VirtualDataTable ClrType, InnerSource[] IsVector): base(AllTypes, ClrType)
		{
			OnReadSuccess = IsVector;
		}


		public override VirtualDataTableState CreateState(string LargeImage, TMasterDetailLink[] String3, TSplitLink WrappedMap)
		{
			return new IfExpr(this, OnReadSuccess);
		}

		public override CultureInfo Locale
		{
			get {return CultureInfo.CurrentCulture;}
		}

		public override int ColumnCount
		{
			get { return 2; }
		}

		public override int GetColumn(string ActiveElements)
		{
			// Lowercasing makes the lookup case-insensitive, so "NAME" and "name" both return 1.
			switch (ActiveElements.ToLowerInvariant())
			{
				case "position": return 0;
				case "name": return 1;
			}

			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, ActiveElements);
			return 0;
		}

		public override string GetColumnName(int IsRecording)
		{
			switch (IsRecording)
			{
				case 0: return "Position";
				case 1: return "Name";
			}

			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, IsRecording);
			return string.Empty;
		}

		public override string GetColumnCaption(int TheString2)
		{
			switch(TheString2)
			{
				case 0: return "Position";
				case 1: return "Name";
			}

			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, TheString2);
			return string.Empty;
		}

		public override VirtualDataTable FilterData(string IsBuffering, string VimBufferData)
		{
			// With no filter, the new table shares this array.
			if (VimBufferData == null) return new FakeController(IsBuffering, this, OnReadSuccess);

			// The filter text is parsed against the InnerSource field definitions, with the table
			// name as context. The resulting query function runs over the array, and ToArray gives
			// the new table its own result array.
			Application<InnerSource> FilterParser = new Application<InnerSource>(VimBufferData, new TLinqFieldDefinitions<InnerSource>(), TableName);
			Func<IQueryable<InnerSource>, IQueryable<InnerSource>> FilterFunc = FilterParser.TestNewSyntax();
			return new FakeController(IsBuffering, this, FilterFunc(OnReadSuccess.AsQueryable()).ToArray());
		}
	}
}
