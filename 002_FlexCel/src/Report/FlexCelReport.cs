/*
 * Reads the template's configuration and turns it into data sources, relationships, named formats
 * and expressions, then prepares sheets whose names are driven by data. GetLink builds a chain of
 * TBand objects, one per data set in LessEqual and Label6, and the last one is the parent for
 * evaluating sheet names. TestCtor and SetAssigned load the configuration sheet, which is either
 * the sheet with the fixed config name or a sheet whose name evaluates to a config-sheet value.
 * TestOneBinary then walks the sheets and makes one copy of a sheet per record of the band its
 * name uses. ApplyOpacity reruns a preprocessing pass and rebuilds a band when that pass reports
 * changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using FlexCel.Core;
using FlexCel.Render;
using System.Diagnostics.CodeAnalysis;
using System.Data.Common;

#nullable disable

namespace FlexCel.Report
{
    public partial class FlexCelReport : Component, IReportDataSets
    {
		/// <summary>
		/// Registers one data source row under the name in type. The text in sql is either a tag
		/// call such as a query, split, top, join or union, or a plain name of an existing data
		/// set. A user-table tag raises OnUserTable and registers nothing here.
		/// </summary>
		void PrettyPrint(string type, string sql, string sort, string top, string location)
		{
			VirtualDataTable ads = null;
			bool ads2 = true;

			string tableName = null;
			sql = sql.Trim();
			int  fs3;
			// A paren at index 2 or less means the prefix is not compared with the configuration
			// tags. The whole text is then used as a data set name further down.
			fs3 = sql.IndexOf(ReportTag.StrOpenParen);
			if (fs3 > 2)
			{
				string ads3 = sql.Substring(0, fs3).Trim();
				if (string.Equals(ads3, ReportTag.ConfigTag(ConfigTagEnum.SQL), StringComparison.OrdinalIgnoreCase))
				{
					if (sql[checked(sql.Length - 1)] != ReportTag.StrCloseParen) FlxMessages.ThrowException(FlxErr.ErrInvalidSqlParen, sql);
					// Each branch takes the text between the first open paren and the final close
					// paren. For "ABC(xy)", of length 7, fs3 is 3, so Substring(4, 7 - 3 - 2)
					// gives "xy".
					ads = new ArraySeq(type, null, AcquireLease(type, sql.Substring(fs3 + 1, checked(sql.Length - fs3 - 2))), true);
					ads2 = false;
				}
				else if (string.Equals(ads3, ReportTag.ConfigTag(ConfigTagEnum.Split), StringComparison.OrdinalIgnoreCase))
				{
					if (sql[checked(sql.Length - 1)] != ReportTag.StrCloseParen) FlxMessages.ThrowException(FlxErr.ErrInvalidSplitParen, sql);
					ads = GetUndoStack(type, sql.Substring(fs3 + 1, checked(sql.Length - fs3 - 2)), location, out tableName);
					ads2 = false;
				}
				else if (string.Equals(ads3, ReportTag.ConfigTag(ConfigTagEnum.Top), StringComparison.OrdinalIgnoreCase))
				{
					if (sql[checked(sql.Length - 1)] != ReportTag.StrCloseParen) FlxMessages.ThrowException(FlxErr.ErrInvalidTopParen, sql);
					ads = CreateKeyInput(type, sql.Substring(fs3 + 1, checked(sql.Length - fs3 - 2)), location, out tableName);
					ads2 = false;
				}
				else if (string.Equals(ads3, ReportTag.ConfigTag(ConfigTagEnum.AtLeast), StringComparison.OrdinalIgnoreCase))
				{
					if (sql[checked(sql.Length - 1)] != ReportTag.StrCloseParen) FlxMessages.ThrowException(FlxErr.ErrInvalidAtLeastParen, sql);
					ads = InitNew(type, sql.Substring(fs3 + 1, checked(sql.Length - fs3 - 2)), location, out tableName);
					ads2 = false;
				}
				else if (string.Equals(ads3, ReportTag.ConfigTag(ConfigTagEnum.UserTable), StringComparison.OrdinalIgnoreCase))
				{
					if (sql[checked(sql.Length - 1)] != ReportTag.StrCloseParen) FlxMessages.ThrowException(FlxErr.ErrInvalidUserTableParen, sql);
					// The argument is evaluated as a report expression, and its text, not the raw
					// cell, is passed to the OnUserTable handler.
					string eg = sql.Substring(fs3 + 1, checked(sql.Length - fs3 - 2));
					TReportValue b884 = new TReportValue();
					ReadAllForward(eg, -1, null).Evaluate(0, 0, 0, 0, b884);
					eg = FlexCel.Core.ReactiveList.ValueToText(b884.Value);
					OnUserTable(new UserTableEventArgs(type, eg));
					return;
				}
				else if (string.Equals(ads3, ReportTag.ConfigTag(ConfigTagEnum.NRows), StringComparison.OrdinalIgnoreCase))
				{
					if (sql[checked(sql.Length - 1)] != ReportTag.StrCloseParen) FlxMessages.ThrowException(FlxErr.ErrInvalidNRowsParen, sql);
					ads = UnwrapPing(type, sql.Substring(fs3 + 1, checked(sql.Length - fs3 - 2)));
					ads2 = false;
				}
				else if (string.Equals(ads3, ReportTag.ConfigTag(ConfigTagEnum.Columns), StringComparison.OrdinalIgnoreCase))
				{
					if (sql[checked(sql.Length - 1)] != ReportTag.StrCloseParen) FlxMessages.ThrowException(FlxErr.ErrInvalidColumnsParen, sql);
					ads = TestUnixEpoch(type, sql.Substring(fs3 + 1, checked(sql.Length - fs3 - 2)));
					ads2 = false;
				}
				else if (string.Equals(ads3, ReportTag.ConfigTag(ConfigTagEnum.Join), StringComparison.OrdinalIgnoreCase))
				{
					if (sql[checked(sql.Length - 1)] != ReportTag.StrCloseParen) FlxMessages.ThrowException(FlxErr.ErrInvalidJoinParen, sql);
					ads = MDCTest(type, sql.Substring(fs3 + 1, checked(sql.Length - fs3 - 2)), location);
					ads2 = false;
				}
				else if (string.Equals(ads3, ReportTag.ConfigTag(ConfigTagEnum.Union), StringComparison.OrdinalIgnoreCase))
				{
					if (sql[checked(sql.Length - 1)] != ReportTag.StrCloseParen) FlxMessages.ThrowException(FlxErr.ErrInvalidUnionParen, sql);
					ads = JValueConvert(type, sql.Substring(fs3 + 1, checked(sql.Length - fs3 - 2)), location);
					ads2 = false;
				}
			}
			// ads2 stays true only when no tag matched. The text is then looked up as an existing
			// data set, and a null result silently registers nothing.
			if (ads2)
			{
				TReportDataSet ads4 = Destroy(sql, true, location);
				if (ads4 == null) return;
				ads = ads4.Table;
				tableName = ads4.TablePath;
			}

			// A non-empty top overrides the table name. The tag branches for SQL, NRows, Columns,
			// Join and Union leave tableName null, so for them this is just top.
			string bf = string.IsNullOrEmpty(top) ? tableName : top;
			// The two flags passed as !ads2 are true only for tables built here from a tag, and
			// false when an existing data set is reused.
			Label6.TestHint(type, new TReportDataSet(type, ads, sort, bf, top, !ads2, !ads2, this));
		}

		/// <summary>
		/// Adds a master-detail relationship between exactly two existing data sets. It takes one
		/// pair of column names per ParamDelim-separated entry in fields, and the first name of
		/// each pair must belong to the first table.
		/// </summary>
		void JoinTables(string tables, string fields, string location)
		{
			if (tables == null || tables.Length == 0 || fields == null || fields.Length == 0)
				FlxMessages.ThrowException(FlxErr.ErrInvalidRelationshipNullValues, location);

			string[] tableNames = TStringSplitter.Split(tables, ReportTag.RelationshipSeparator);
			if (tableNames.Length != 2) FlxMessages.ThrowException(FlxErr.ErrInvalidRelationship2Tables, location, tables);

			string[] fieldPairs = fields.Split(new char[] { ReportTag.ParamDelim }, StringSplitOptions.None);
			if (fieldPairs.Length == 0) FlxMessages.ThrowException(FlxErr.ErrInvalidRelationshipFields, location, fields);

			// If either data set name resolves to null, the relationship is dropped without an
			// error. A found data set with a null Table throws instead.
			TReportDataSet f42 = Destroy(tableNames[0], true, location);
			if (f42 == null) return;

			TReportDataSet fd2 = Destroy(tableNames[1], true, location);
			if (fd2 == null) return;

			if (f42.Table == null) FlxMessages.ThrowException(FlxErr.ErrInvalidRelationshipDatasetNull, location, tableNames[0]);
			if (fd2.Table == null) FlxMessages.ThrowException(FlxErr.ErrInvalidRelationshipDatasetNull, location, tableNames[1]);

			// a4d and b4d are parallel arrays, so entry vd in each forms one matching column pair,
			// checked against its own table before it is stored.
			string[] a4d = new string[fieldPairs.Length];
			string[] b4d = new string[fieldPairs.Length];

			int vd = 0;
            string[] array = fieldPairs;
            foreach (string s6 in array)
            {
                string w96 = s6;
                string[] fieldNames = TStringSplitter.Split(w96, ReportTag.RelationshipSeparator);
				if (fieldNames.Length != 2) FlxMessages.ThrowException(FlxErr.ErrInvalidRelationship2Fields, location, w96);

				if (f42.Table.GetColumn(fieldNames[0]) < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, fieldNames[0], f42.DataName);
				if (fd2.Table.GetColumn(fieldNames[1]) < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, fieldNames[1], fd2.DataName);

				a4d[vd] = fieldNames[0];
				b4d[vd] = fieldNames[1]; 

				vd = checked(vd + 1);
			}

			Event1.Add(new TRelationship(f42.DataName, fd2.DataName, a4d, b4d));
		}

		/// <summary>
		/// Processes columns 1 to 4 of one configuration row. A blank column 1 skips the row.
		/// </summary>
		private void TraceWriteTest(int row)
		{
			string type = Convert.ToString(OldOffset.GetCellValue(row, 1), CultureInfo.CurrentCulture);
			if (type.Length > 0)
			{
				try
				{
					string sql = Convert.ToString(OldOffset.GetCellValue(row, 2), CultureInfo.CurrentCulture);
					TReportValue b884 = new TReportValue();
					// Columns 3 and 4 are evaluated as expressions, not taken literally. b884 is
					// cleared between the two evaluations so the second does not see the first
					// value.
					ReadAllForward(Convert.ToString(OldOffset.GetCellValue(row, 3), CultureInfo.CurrentCulture), -1, null).Evaluate(0, 0, 0, 0, b884);
					string sort = Convert.ToString(b884.Value, CultureInfo.CurrentCulture);
					b884.Clear();
					ReadAllForward(Convert.ToString(OldOffset.GetCellValue(row, 4), CultureInfo.CurrentCulture), -1, null).Evaluate(0, 0, 0, 0, b884);
					string tops = Convert.ToString(b884.Value, CultureInfo.CurrentCulture);
					// For a relationship row, column 2 holds the table pair and the evaluated
					// column 3 holds the field pairs, not a sort.
					if (string.Equals(type, ReportTag.ConfigTag(ConfigTagEnum.Relationship), StringComparison.OrdinalIgnoreCase))
					{
						JoinTables(sql, sort, new TCellAddress(row, 2).CellRef);

					}
					else
					{
						PrettyPrint(type, sql, sort, tops, new TCellAddress(row, 2).CellRef);
					}
				}
				catch (IOException exc)
				{
					// Only IOException is rewrapped with the row number. Other exceptions
					// propagate unchanged.
					FlxMessages.ThrowException(FlxErr.ErrOnConfigTables, row, exc.Message);
				}
			}
		}

		/// <summary>
		/// Handles the switch tags that can appear in the expression-name column. It returns true
		/// when the text was a switch, so SetAssigned does not store it as an expression.
		/// </summary>
		private bool FindMember(string text)
		{
			text = text.Trim();

			if (string.Equals(text, ReportTag.StrOpen + ReportTag.StrDebug + ReportTag.StrClose, StringComparison.OrdinalIgnoreCase))
			{
				ReplicaSet = true;
				Prepares3 = true;
				return true;
			}
			else if (string.Equals(text, ReportTag.StrOpen + ReportTag.StrErrorsInResultFile + ReportTag.StrClose, StringComparison.OrdinalIgnoreCase))
			{
				Prepares3 = true;
				return true;
			}
			else if (string.Equals(text, ReportTag.StrOpen + ReportTag.StrDebugIntelligentPageBreaks + ReportTag.StrClose, StringComparison.OrdinalIgnoreCase))
			{
				BondLengths = true;
				return true;
			}
			else if (string.Equals(text, ReportTag.StrOpen + ReportTag.StrSemiAbsoluteReferences + ReportTag.StrClose, StringComparison.OrdinalIgnoreCase))
			{
				OldOffset.SemiAbsoluteReferences = true;
				return true;
			}
			else if (string.Equals(text, ReportTag.StrOpen + ReportTag.StrAbsoluteReferences + ReportTag.StrClose, StringComparison.OrdinalIgnoreCase))
			{
				OldOffset.SemiAbsoluteReferences = false;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Loads the active sheet as configuration. VerMinor entries are copied into CommitTimeout
		/// before the sheet rows are read.
		/// </summary>
		internal void SetAssigned()
		{
			if (VerMinor != null)
			{
				foreach (var k in VerMinor)
				{
					CommitTimeout.Add(k.Key, k.Value);
				}
			}

			// Configuration rows start at row 10. Each row can hold a format (columns 8 and 9), an
			// expression (13 and 14) and a data source (1 to 4), all read in that order.
			for (int row = 10; row <= OldOffset.RowCount; row = checked(row + 1))
			{
				string format = Convert.ToString(OldOffset.GetCellValue(row, 8), CultureInfo.CurrentCulture);
				if (!string.IsNullOrEmpty(format))
				{
					TRichString atom = new TRichString(format);
					string mark;
					TRichString remaining;
					// AtomDollar1 splits the format cell into its name (mark) and the rest.
					// RuleTypeFor then breaks the rest into parameter atoms.
					TTagParser.AtomDollar1(atom, out mark, out remaining);

					List<TRichString> atoms = new List<TRichString>();
					TTagParser.RuleTypeFor(atom, remaining, atoms);

					TFlxApplyFormat format2 = null;
					bool modifuy = false;
					foreach (TRichString Atom in atoms)
					{
						if (Atom == null) continue;
						string format3 = Convert.ToString((string)Atom, CultureInfo.CurrentCulture);
						if (format3.Trim().Length <= 0) continue;
						// format2 is created only when at least one non-blank atom exists, so a
						// format with no parameters is stored with a null apply-format.
						if (format2 == null) format2 = new TFlxApplyFormat();
						ReportTag.TryReduce(format3, format, format2, ref modifuy);
					}

					// A second definition of the same format name throws unless the earlier entry
					// is marked Temporary, in which case it is replaced.
					if (ContainsKey.TryGetValue(mark, out TConfigFormat existingFormat) && existingFormat != null && !existingFormat.Temporary) FlxMessages.ThrowException(FlxErr.ErrFormatAlreadyExists, mark);
					ContainsKey[mark] = new TConfigFormat(OldOffset.GetCellVisibleFormat(row, 9), format2, modifuy);
				}

				string newSyntax = Convert.ToString(OldOffset.GetCellValue(row, 13), CultureInfo.CurrentCulture);
				if (newSyntax.Length > 0 && !FindMember(newSyntax))
				{
					string label = newSyntax;
					string[] expressions = null;
					int fs = label.IndexOf(ReportTag.StrOpenParen);
					// A paren after the first character makes this a parameterised expression. For
					// "F(a;b)", if ParamDelim is ';', the label is "F" and the parameters are "a"
					// and "b".
					if (fs > 0)
					{
						if (!newSyntax.EndsWith(ReportTag.StrCloseParen.ToString(), StringComparison.Ordinal)) FlxMessages.ThrowException(FlxErr.ErrMissingParen, newSyntax);
						label = newSyntax.Substring(0, fs);
						expressions = newSyntax.Substring(fs + 1, newSyntax.Length - fs - 2).Split(new char[] { ReportTag.ParamDelim }, StringSplitOptions.None);
					}

					// Redefining an expression throws only when the existing entry is not
					// Resolved. A null or resolved entry is overwritten.
					if (CommitTimeout.TryGetValue(label, out TDataPath existingExpression) && existingExpression != null && !existingExpression.Resolved) FlxMessages.ThrowException(FlxErr.ErrExpressionAlreadyExists, label);
					CommitTimeout[label] = new TDataPath(expressions, OldOffset.GetCellValue(row, 14));
				}

				TraceWriteTest(row);
			}
		}

		/// <summary>
		/// Any bands already in arc are released before the array is replaced, so calling this
		/// again to rebuild does not leak the old chain.
		/// </summary>
		private void GetLink(ref TBand[] arc)
		{
			if (arc != null)
				foreach (TBand ak in arc)
				{
					if (ak != null) ak.ShortenThis(AllBands);
				}

			// Slot 0 is kept free so each TBand can link to the previous one (arc[ap - 1]).
			// That makes the length one more than the combined count of both lists. Example: 2
			// entries plus 3 entries gives 6 slots, filled at 1 to 5.
			int kt = checked(LessEqual.Count + Label6.Count + 1);
			arc = new TBand[kt];
            int ap = 1;
            foreach (TReportDataSet cd in LessEqual.EntityChildren)
            {
                arc[ap] = new TBand(AllBands, cd.IListRemove(null, Event1, Stdout), null, arc[checked(ap - 1)], TXlsCellRange.FullRange(), cd.DataName, TBandType.UNSUPPORTED, false, cd.DataName, false);
                ap = checked(ap + 1);
            }

            foreach (TReportDataSet rgdatabinding in Label6.EntityChildren)
            {
                arc[ap] = new TBand(AllBands, rgdatabinding.IListRemove(null, Event1, Stdout), null, arc[checked(ap - 1)], TXlsCellRange.FullRange(), rgdatabinding.DataName, TBandType.UNSUPPORTED, false, rgdatabinding.DataName, false);
                ap = checked(ap + 1);
            }

			// With no data sources at all, slot 0 still gets an empty TBand, because callers
			// always read the last element.
			if (arc.Length == 1) arc[0] = new TBand(AllBands, null, null, null, null, TBandType.UNSUPPORTED, false, null, false);
		}

        /// <summary>
        /// Prepares every sheet whose name holds an expression. It records the config sheet index
        /// in error and fills clipper with the band for each resulting sheet. benign marks the
        /// sheets created as copies.
        /// </summary>
        internal void TestOneBinary(ProductSum clipper, SimpleVaryBy benign, ref int error)
        {
			TBand[] fx = null;
			try
			{
				GetLink(ref fx);

				// ashval is true when a sheet with the fixed config name was found and already
				// loaded. A sheet whose name evaluates to config later is then not loaded a second
				// time.
				bool ashval = TestCtor(ref fx);

				for (int sheet = 1; sheet <= OldOffset.SheetCount;) //_os.Sheets can be inserted inside a loop.
				{
					try
					{
						OldOffset.ActiveSheet = sheet;
						using(TOneCellValue hei = CreateRoot(OldOffset.SheetName, -1, fx[checked(fx.Length -1)], true, 0, 0))
						{
							// A name that is a single constant needs no processing. The continue
							// still runs the finally block, which moves on to the next sheet.
							if (hei.Count == 1 && hei[0].ValueType == TValueType.Const) continue;

							TBand hj = ReadX86Image(hei);
							if (hj != null) hj.RemoveHead(fx);

							// A data-driven sheet with no records is treated like a delete
							// request. When AddLocation returns true the index is stepped back, so
							// the finally increment lands on the sheet that moved into this
							// position.
							if (hj != null && hj.RecordCount == 0)
							{
								if (AddLocation(sheet)) sheet = checked(sheet - 1);
								continue;
							}

							TReportValue b884 = new TReportValue();
							hei.Evaluate(0, 0, 0, 0, b884);

							if (b884.ValueType == TValueType.ConfigSheet)
							{
								if (!ashval)
								{
									SetAssigned();
									// Loading the configuration can register new data sets. The
									// band chain is rebuilt so that later sheets evaluate their
									// names against those data sets.
									if (sheet < OldOffset.SheetCount) GetLink(ref fx);
								}
								error = sheet;
								continue;
							}

                            if (b884.ValueType == TValueType.DeleteSheet)
                            {
                                if (AddLocation(sheet)) sheet = checked(sheet-1);
                                continue;
                            }

                            // hn is the number of extra copies needed. Example: with 3 records on
                            // sheet 2, hn is 2, two copies are inserted at 3, and sheets 2 to 4
                            // take the names for records 1 to 3.
                            int hn = 0;
							if (hj != null)
							{
								hn = checked(hj.RecordCount - 1);
							}
							if (hn > 0)
							{
								OldOffset.InsertAndCopySheets(sheet, checked(sheet + 1), hn);
							}
							if (hj != null)
							{
								hj.MoveFirst(TBandMoveScope.All);
							}
							for (int i = 0; i < checked(hn + 1); i = checked(i + 1))
							{
								OldOffset.ActiveSheet = checked(sheet + i);
								TReportValue nameValue = new TReportValue();
								// The name is evaluated again for each copy after the band moves,
								// so each sheet gets the name for its own record.
								hei.Evaluate(0, 0, 0, 0, nameValue);

								if (nameValue.SwapChartSeries)
								{
									OldOffset.SheetName = Convert.ToString(nameValue.Value, CultureInfo.CurrentCulture) + ReportTag.StrOpen + ReportTag.SwapSeries + ReportTag.StrClose;
								}
								else
								{
									OldOffset.SheetName = Convert.ToString(nameValue.Value, CultureInfo.CurrentCulture);
								}
								clipper[checked(sheet + i)] = hj;
								// ApiLogger counts how many sheets share this band.
								if (hj != null) hj.ApiLogger = checked(hj.ApiLogger + 1);
								if (i > 0) benign[checked(sheet + i)] = true;
								if (hj != null) hj.MoveNext(TBandMoveScope.All);
							}

							// This skips over the inserted copies. With the finally increment, the
							// loop goes on from the first sheet after them.
							sheet = checked(sheet + hn);
							OldOffset.ActiveSheet = sheet;
						}
					}
					finally
					{
						sheet = checked(sheet + 1);
					}					
				}
			}
			finally
			{
				// Every TBand built while processing is released here, even when a sheet
				// throws. Its link field is cleared first.
				if (fx != null)
					foreach (TBand artf in fx)
					{
						if (artf != null)
						{
							artf.MapParent = null;
							artf.ShortenThis(AllBands);
						}
					}
			}
		}

        /// <summary>
        /// Looks for the sheet with the fixed config name, a lookup that is not case-insensitive by
        /// flag. If found, it loads that sheet and rebuilds the band chain so the new data sets are
        /// included.
        /// </summary>
        private bool TestCtor(ref TBand[] arc)
        {
            int ctorSheet = OldOffset.GetSheetIndex(ReportTag.StrOpen + ReportTag.StrConfigSheet + ReportTag.StrClose, false);
			bool ashval = ctorSheet >= 1;
			if (ashval)
			{
				OldOffset.ActiveSheet = ctorSheet;
				SetAssigned();
				GetLink(ref arc);
			}

			return ashval;
        }

		/// <summary>
		/// Loads only the configuration. It first tries the named config sheet, then the first
		/// sheet whose name evaluates to a config-sheet value, and stops there. The bands are
		/// released against mask rather than AllBands.
		/// </summary>
		private void PrintInteger(TBandSet mask)
		{
			TBand[] fx = null;
			try
			{
				GetLink(ref fx);

				if (TestCtor(ref fx)) 
					return;

				for (int sheet = 1; sheet <= OldOffset.SheetCount; sheet = checked(sheet + 1))
				{
					OldOffset.ActiveSheet = sheet;

					using (TOneCellValue dac = ReadAllForward(OldOffset.SheetName, -1, fx[checked(fx.Length -1)]))
					{
						TReportValue b884 = new TReportValue();
						dac.Evaluate(0, 0, 0, 0, b884);
						if (b884.ValueType == TValueType.ConfigSheet)
						{
							SetAssigned();
							return;
						}
					}
				}
			}
			finally
			{
				if (fx != null)
					foreach (TBand ge in fx)
					{
						if (ge != null) ge.ShortenThis(mask);
					}
			}
		}

		/// <summary>
		/// Runs the read-template stage for one band. MakeDelete runs before ApplyOpacity, and
		/// GetCategory runs on the band that results, which may be a rebuilt one.
		/// </summary>
		private void Test2793(ref TBand root, bool useNamedRange, List<TKeepTogetherRange> firstList, List<TKeepTogetherRange> secondList)
		{
			SelfId.SetPhase(FlexCelReportProgressPhase.ReadTemplate);

			MakeDelete(root, firstList, secondList);
			ApplyOpacity(ref root, useNamedRange, firstList, secondList);
			GetCategory(root);
		}

		/// <summary>
		/// Runs a preprocessing pass that collects deferred actions. If it reports changes, xcf8 is
		/// replaced by a new band built for the same tag and parent, and a second pass must then
		/// report no changes or an error is thrown.
		/// </summary>
		private void ApplyOpacity(ref TBand xcf8, bool useNamedRange, List<TKeepTogetherRange> firstList, List<TKeepTogetherRange> secondList)
		{
			bool modified = false;
			TDeferredActionList opts = new TDeferredActionList();
			RenderControl(xcf8, true, ref modified, opts);

			if (modified)
			{
				// The deferred actions are applied before the band is rebuilt, so the rebuilt band
				// reflects them.
				TwoTags(xcf8, opts);

				TBand rs = xcf8.Parent;
				string rangeName = xcf8.Tag; 
				TXlsCellRange range = null;
				if (useNamedRange)
				{
					// Only a named-range band looks up its range by tag. Otherwise range stays
					// null when it is passed to GetJobKeys.
					range = OldOffset.GetNamedRange(rangeName, -1);
					if (range == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, rangeName);
				}

				// The old band is released before the caller's reference is replaced, because xcf8
				// is passed by ref.
				xcf8.ShortenThis(AllBands);
				xcf8 = GetJobKeys(range, rs, rangeName);
				MakeDelete(xcf8, firstList, secondList);

				modified = false;
				RenderControl(xcf8, true, ref modified, null);
				if (modified)
				{
					FlxMessages.ThrowException(FlxErr.ErrNoDuplicatedPreprocess);
				}

				// LoggedInName is set only on a band that was rebuilt here.
				xcf8.LoggedInName = true;
			}
		}
	}

}
