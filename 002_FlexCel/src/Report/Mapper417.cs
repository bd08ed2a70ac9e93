using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Report
{
	internal struct ColumnNameCaption
	{
		public string Name;
		public string Caption;

		public ColumnNameCaption(string aName, string aCaption)
		{
			Caption = aCaption;
			Name = aName;
		}
	}

	/// <summary>
	/// Appends the rows of several virutal data tables to make a new <see cref="VirtualDataTable"/>.
	/// This new table will have the columns of all the input tables matched by name (without the master/detail functionality), and all data
	/// for a column that is not in the table of the row will be null.
	/// </summary>
	internal class OAuthUtilities: VirtualDataTable
	{
		internal List<VirtualDataTable> FindNext;
		private ColumnNameCaption[] Columns;
		private Dictionary<string, int> ColumnIndexes;

		public OAuthUtilities(string Name, VirtualDataTable CreatedBy, VirtualDataTable[] Tables)
			: base(Name, CreatedBy)
		{
			FindNext = new List<VirtualDataTable>(Tables.Length);
			FindNext.AddRange(Tables);
			// Columns are fixed here, so columns added to source tables later are not part of this
			// table.
			LoadColumns();
		}

		/// <summary>
		/// Columns appear in order of first appearance, matched by name ignoring case, with the
		/// caption of the first table that has the name. Tables (Id, Name) and (id, Total) give Id,
		/// Name, Total.
		/// </summary>
		private void LoadColumns()
		{
			ColumnIndexes = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
			List<ColumnNameCaption> ColumnNames = new List<ColumnNameCaption>();

			for (int t = 0; t < FindNext.Count; t++)
			{
				int count = FindNext[t].ColumnCount;
				for (int c = 0; c < count; c++)
				{
					string ColumnName = FindNext[t].GetColumnName(c);
                    if (!ColumnIndexes.ContainsKey(ColumnName))
					{
						ColumnIndexes.Add(ColumnName, ColumnIndexes.Count);
						ColumnNames.Add(new ColumnNameCaption(ColumnName, FindNext[t].GetColumnCaption(c)));
					}
				}
			}
			Columns = ColumnNames.ToArray();
		}

		public override System.Globalization.CultureInfo Locale
		{
			get
			{
				// Locale comes from the first table, so at least one table is expected.
				return FindNext[0].Locale;
			}
		}

		public override VirtualDataTableState CreateState(string Sort, TMasterDetailLink[] MasterDetailLinks, TSplitLink SplitLink)
		{
			return new TabTextElement(this, Columns, FindNext, Sort, MasterDetailLinks, SplitLink);
		}

		public override int ColumnCount
		{
			get
			{
				return Columns.Length;
			}
		}

		/// <summary>
		/// An unknown name gives -1, while an index out of range raises ErrInvalidColumn.
		/// </summary>
		public override int GetColumn(string Name)
		{
			if (ColumnIndexes.TryGetValue(Name, out var c))
				return c;
			return -1;
		}

		public override string GetColumnName(int ColumnIndex)
		{
			if (ColumnIndex >= 0 && ColumnIndex < Columns.Length)
			{
				return Columns[ColumnIndex].Name;
			}
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, ColumnIndex);
			return string.Empty;
		}

		public override string GetColumnCaption(int ColumnIndex)
		{
			if (ColumnIndex >= 0 && ColumnIndex < Columns.Length)
			{
				return Columns[ColumnIndex].Caption;
			}
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, ColumnIndex);
			return string.Empty;
		}
	}
}
