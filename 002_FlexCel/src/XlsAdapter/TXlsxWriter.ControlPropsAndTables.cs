/*
 * Writes the worksheet-level xlsx content for form-control properties and for tables. The control
 * writer reads a drawing object's record data and emits one attribute per property, choosing which
 * ones apply to the object's type through a small membership test. Table writing walks a sheet's
 * tables and bumps table and query-table counters that the caller passes by reference. For each
 * table it registers the part path and content type, then writes the table element, and finally
 * gives any attached query table its own part. Small helpers turn enums into attribute strings,
 * join a record with its continue chain, and compute a flag from a sheet's type and drawing
 * objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal partial class TXlsxWriter
	{
		/// <summary>
		/// Spin data is fetched only when SiteName() is true. The later attributes dx, inc,
		/// max/min, page and val each check it for null, so controls without it skip all of them.
		/// </summary>
		private void rc9d71ab1f0074f909af4d6d8c862a713(TSheet workbook, TShapeOptionsRecord drawingObject)
		{
			TObjRecordData props = drawingObject.ToRegex();

			TSpinProperties spin = null;
			
			if (props.SiteName())
			{
				spin = props.UpdateCurrent();
			}

			LeafPad listProps = props.NullCheck();

			// objectType is written for every control, before any other attribute. A type that
			// n0bb54410cf7c4674ae0ed931873b3094 does not map throws an internal error, so the rest
			// of this method never runs for it.
			fWriter.LoadBindings("objectType", n0bb54410cf7c4674ae0ed931873b3094(props.of6dbfdf7e5f641c98426b87a702f2939));

			if (q596245f033cc4ec7adeef5a3ba0e0019(props.of6dbfdf7e5f641c98426b87a702f2939, TObjectType.CheckBox, TObjectType.OptionButton))
			{
				// The state is mapped by rd45a355d362d4575a4365fd8a75cd7fc: Checked gives
				// "Checked", Indeterminate gives "Mixed", and any other state gives an empty
				// string.
				fWriter.LoadBindings("checked", rd45a355d362d4575a4365fd8a75cd7fc(props.GenProto()));
			}

			// dropLines is written only for combo boxes whose list properties exist and hold a
			// count above zero; a count of 0 or a missing list record writes nothing.
			if (listProps != null && listProps.zae2c32864ec34f40844f0c1e90b6a15a > 0 && q596245f033cc4ec7adeef5a3ba0e0019(props.of6dbfdf7e5f641c98426b87a702f2939, TObjectType.ComboBox))
			{
				fWriter.FormatList("dropLines", listProps.zae2c32864ec34f40844f0c1e90b6a15a, 8);
			}

			if (q596245f033cc4ec7adeef5a3ba0e0019(props.of6dbfdf7e5f641c98426b87a702f2939, TObjectType.ComboBox))
			{
				fWriter.LoadBindings("dropStyle", "combo");
			}

			if (spin != null)
			{
				fWriter.WhatIWantToDo("dx", spin.Dx);
			}

			// firstButton is set only on option buttons for which AtomDigits() returns true.
			if (q596245f033cc4ec7adeef5a3ba0e0019(props.of6dbfdf7e5f641c98426b87a702f2939, TObjectType.OptionButton) && props.AtomDigits())
			{
				fWriter.ClassStart("firstButton", true);
			}

			if (q596245f033cc4ec7adeef5a3ba0e0019(props.of6dbfdf7e5f641c98426b87a702f2939, TObjectType.CheckBox, TObjectType.OptionButton, TObjectType.ScrollBar, TObjectType.Spinner, TObjectType.ComboBox, TObjectType.ListBox))
			{
				// The link formula is resolved against the workbook's names source. A null result
				// means the control has no link, so no fmlaLink attribute is written.
				string linkFormula = props.TestRemoveAt(workbook.FindContact);
				if (linkFormula != null)
				{
					fWriter.LoadBindings("fmlaLink", linkFormula);
				}
			}

			if (q596245f033cc4ec7adeef5a3ba0e0019(props.of6dbfdf7e5f641c98426b87a702f2939, TObjectType.ComboBox, TObjectType.ListBox))
			{
				string rangeFormula = props.FreeCachedData(workbook.FindContact);
				if (rangeFormula != null)
				{
					fWriter.LoadBindings("fmlaRange", rangeFormula);
				}
			}

			if (q596245f033cc4ec7adeef5a3ba0e0019(props.of6dbfdf7e5f641c98426b87a702f2939, TObjectType.Label, TObjectType.EditBox))
			{
				// The text formula needs both a text object and a non-empty formula. A null text
				// object or an empty string leaves fmlaTxbx out.
				TTextObjectData textBox = drawingObject.SetupCookies();
				if (textBox != null)
				{
					string textFormula = textBox.CreateAnswer(workbook.FindContact, Globals);
					if (!String.IsNullOrEmpty(textFormula))
					{
						fWriter.LoadBindings("fmlaTxbx", textFormula);
					}
				}
			}

			if (q596245f033cc4ec7adeef5a3ba0e0019(props.of6dbfdf7e5f641c98426b87a702f2939, TObjectType.ScrollBar) && spin != null && spin.IsHorizontal)
			{
				fWriter.ClassStart("horiz", true);
			}

			if (q596245f033cc4ec7adeef5a3ba0e0019(props.of6dbfdf7e5f641c98426b87a702f2939, TObjectType.ScrollBar, TObjectType.Spinner) && spin != null)
			{
				fWriter.FormatList("inc", spin.Incr, 1);
			}

			// The helper returns false when the drawing object has no text object, so lockText is
			// only set when text data exists and its flag is on.
			if (q596245f033cc4ec7adeef5a3ba0e0019(props.of6dbfdf7e5f641c98426b87a702f2939, TObjectType.Button, TObjectType.OptionButton, TObjectType.CheckBox, TObjectType.Label) && hf5ff250aa42a47caa50b5a63237c2180(drawingObject.SetupCookies()))
			{
				fWriter.ClassStart("lockText", true);
			}

			if (q596245f033cc4ec7adeef5a3ba0e0019(props.of6dbfdf7e5f641c98426b87a702f2939, TObjectType.ScrollBar, TObjectType.Spinner) && spin != null)
			{
				fWriter.FormatList("max", spin.Max, 0);
				fWriter.FormatList("min", spin.Min, 0);
			}

			// multiSel applies only to list boxes in Multi selection mode. It is skipped when the
			// joined index list comes back empty, which happens for a null array or one with
			// nothing selected.
			if (q596245f033cc4ec7adeef5a3ba0e0019(props.of6dbfdf7e5f641c98426b87a702f2939, TObjectType.ListBox) && listProps != null && listProps.b493932bc42f8420b995e94fed225291b == TListBoxSelectionType.Multi)
			{
				string multiSel = ua639ef783b1e48c686ac3ea2d859af1a(props.EditWikiPage());
				if (!String.IsNullOrEmpty(multiSel))
				{
					fWriter.LoadBindings("multiSel", multiSel);
				}
			}

			// noThreeD is the negation of AssertHelper(), so it is written only when that call
			// returns false.
			if (q596245f033cc4ec7adeef5a3ba0e0019(props.of6dbfdf7e5f641c98426b87a702f2939, TObjectType.CheckBox, TObjectType.OptionButton, TObjectType.GroupBox, TObjectType.ScrollBar, TObjectType.ComboBox, TObjectType.ListBox, TObjectType.Spinner) && !props.AssertHelper())
			{
				fWriter.ClassStart("noThreeD", true);
			}

			if (spin != null && q596245f033cc4ec7adeef5a3ba0e0019(props.of6dbfdf7e5f641c98426b87a702f2939, TObjectType.ScrollBar, TObjectType.Spinner))
			{
				fWriter.WhatIWantToDo("page", spin.Page);
			}

			if (listProps != null && q596245f033cc4ec7adeef5a3ba0e0019(props.of6dbfdf7e5f641c98426b87a702f2939, TObjectType.ListBox, TObjectType.ComboBox))
			{
				// sel is written for every list or combo box that has list properties. seltype is
				// added only for list boxes whose mode is not Single.
				fWriter.WhatIWantToDo("sel", props.SwitchChunk());
				if (q596245f033cc4ec7adeef5a3ba0e0019(props.of6dbfdf7e5f641c98426b87a702f2939, TObjectType.ListBox) && listProps.b493932bc42f8420b995e94fed225291b != TListBoxSelectionType.Single)
				{
					fWriter.LoadBindings("seltype", GetSelectionTypeLowerCase(listProps.b493932bc42f8420b995e94fed225291b));
				}
			}

			if (spin != null)
			{
				// val is written only for controls with spin data, using TestPushAll(false, -1).
				int value = props.TestPushAll(false, -1);
				fWriter.WhatIWantToDo("val", value);
			}
		}

		/// <summary>
		/// Builds a comma-separated list of the 1-based positions of true entries, walking from the
		/// last element down, so the numbers come out in descending order. For example, {true,
		/// false, true} checks i=2 first and gives "3", then i=0 gives "3, 1". A null array returns
		/// "".
		/// </summary>
		private string ua639ef783b1e48c686ac3ea2d859af1a(bool[] selected)
		{
			if (selected == null)
			{
				return "";
			}

			var sb
				= new StringBuilder();
			for (int i = selected.Length - 1; i >= 0; i--)
			{
				if (selected[i])
				{
					if (sb.Length > 0)
					{
						sb.Append(", ");
					}

					sb.Append((i + 1).ToString());
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// A missing text object counts as not locked, so callers can pass the result of
		/// SetupCookies() straight in without a null check.
		/// </summary>
		private bool hf5ff250aa42a47caa50b5a63237c2180(TTextObjectData textBox)
		{
			if (textBox == null)
			{
				return false;
			}

			return textBox.k1a1a5356f4fa4f8f830a10fa4d833354;
		}

		private string rd45a355d362d4575a4365fd8a75cd7fc(TCheckboxState state)
		{
			switch (state)
			{
				case TCheckboxState.Checked:
					return "Checked";
				case TCheckboxState.Indeterminate:
					return "Mixed";
				default:
					return "";
			}
		}

		/// <summary>
		/// Linear scan of the params array that returns on the first match. An empty list always
		/// gives false.
		/// </summary>
		private bool q596245f033cc4ec7adeef5a3ba0e0019(TObjectType objType, params TObjectType[] types)
		{
			for (int i = 0; i < types
				.Length; i++)
			{
				if (objType == types[i])
				{
					return true;
				}
			}

			return false;
		}

		private string n0bb54410cf7c4674ae0ed931873b3094(TObjectType objType)
		{
			switch (objType)
			{
				case TObjectType.DialogBox:
					return "Dialog";
				case TObjectType.CheckBox:
					return "CheckBox";
				case TObjectType.OptionButton:
					return "Radio";
				case TObjectType.GroupBox:
					return "GBox";
				case TObjectType.Button:
					return "Button";
				case TObjectType.ComboBox:
					return "Drop";
				case TObjectType.ListBox:
					return "List";
				case TObjectType.Label:
					return "Label";
				case TObjectType.EditBox:
					return "Edit";
				case TObjectType.Spinner:
					return "Spin";
				case TObjectType.ScrollBar:
					return "Scroll";
				default:
					// ThrowException is expected to throw. The return after it only satisfies the
					// compiler, which cannot see that the call never returns.
					FlxMessages.ThrowException(FlxErr.ErrInternal);
					return "";
			}
		}

		/// <summary>
		/// Returns true at once when ReferenceRef is set and inFunction is true, or for chart
		/// sheets. Otherwise a null drawing gives false, and any non-null object accepted by
		/// TDrawingMLWriter.MaskAvg gives true. Null entries in the drawing are skipped.
		/// </summary>
		private bool vfd93903b62184dae8d22c05e1b8a4d7c(TSheetType sheetType, TDrawing objects, bool inFunction)
		{
			if (fNamespaces.ReferenceRef && inFunction)
			{
				return true;
			}

			if (sheetType == TSheetType.Chart)
			{
				return true;
			}

			if (objects == null)
			{
				return false;
			}

			for (int i = 0; i < objects.z1a3203751b0e4209ab5c2426a3502de9; i++)
			{
				TShapeOptionsRecord obj = objects.Switches(i);
				if (obj != null && TDrawingMLWriter.MaskAvg(sheetType, obj.ToRegex(), obj, fNamespaces.ReferenceRef))
				{
					return true;
				}
			}

			return false;
		}

		private byte[] tb3d6a15c215f43b59d5de7c54bba68b2(WriteOperation record)
		{
			// Without continue records, the record's own array is returned as is, with no copy.
			if (record.NextContinue == null)
			{
				return record.RecordData;
			}
			// Concatenates the main data and each continue record in chain order into a new array.
			// For example, 10 bytes followed by continues of 4 and 6 bytes gives a 20-byte result.
			using (var ms = new MemoryStream())
			{
				ms.Write(record.RecordData, 0, record.RecordData.Length);
				for (TContinueRecord part = record.NextContinue; part != null; part = part.NextContinue)
				{
					ms.Write(part.RecordData, 0, part.RecordData.Length);
				}

				return ms.ToArray();
			}
		}

		private void q89421158298f41a9a646584265c1fd91(TSheet workbook, Service1 tables, ComponentDTO sheetPart, ref int tableId, ref int queryTableId)
		{
			for (int i = 0; i < tables.v7f59a32aae4446cd9b1ba96dfa25bac2; i++)
			{
				// The counter is bumped before use, so a counter starting at 0 names the first
				// table table1.xml. Because it is passed by ref, numbering carries on across calls
				// that share the same counter.
				tableId++;
				String tablePath = j6af098d8e67f4f168d6bf98ce86f3e47(tableId);
				fWriter.ExistsAsync(tablePath, "application/vnd.openxmlformats-officedocument.spreadsheetml.table+xml");
				fWriter.Keypad2(sheetPart.KnownTypeTable, fNamespaces.ParsedFiles);
				// The table XML is written after its part is registered and related to the sheet
				// part. Any query table follows, so it gets the next query-table number.
				j52bd75cdfa3645578fd75223683a8a32(workbook, tables[i]);
				if (tables[i].l21c7aab91a9b43dfab78bab0c4a707bd != null)
				{
					p92062df4a4fb414d94286fe37077f0d3(tables[i].l21c7aab91a9b43dfab78bab0c4a707bd, ref queryTableId);
				}
			}
		}

		private static String j6af098d8e67f4f168d6bf98ce86f3e47(int tableId)
		{
			// Uses the invariant culture so the digits never depend on the current locale. For
			// example, id 3 gives "/xl/tables/table3.xml".
			return "/xl/tables/table" + tableId.ToString(System.Globalization.CultureInfo.InvariantCulture) + ".xml";
		}

		private void p92062df4a4fb414d94286fe37077f0d3(EnumMapper queryTable, ref int queryTableId)
		{
			queryTableId++;
			// If EndNodeDict is null, the null-conditional yields null, which concatenates as an
			// empty prefix. With query-table id 2 the path is the prefix followed by "2.xml".
			String queryTablePath = TXlsxNamespaces.EndNodeDict?.ToString() + queryTableId.ToString(System.Globalization.CultureInfo.InvariantCulture) + ".xml";
			// The relationship is registered before the content type, and the query-table XML is
			// written only after both are in place.
			fWriter.GetSpanSafe(queryTablePath, Person.UriRouter, fNamespaces.BlobsElement);
			fWriter.ExistsAsync(queryTablePath, "application/vnd.openxmlformats-officedocument.spreadsheetml.queryTable+xml");
			WriteQueryTable(queryTable);
		}

		private void j52bd75cdfa3645578fd75223683a8a32(TSheet workbook, TTable table)
		{
			fWriter.UnboundType("table", false);
			fWriter.FormatList("id", table.d067438d507ee47f8815b0e84fd2dc06f, -1);
			fWriter.LoadBindings("name", table.TableName);
			fWriter.XMLBody("displayName", table.TableDisplayName, false);
			fWriter.LoadBindings("comment", table.icd02b5db973a459b81244fda820c5174);

			// Rejects tables with no data row. If FirstRow plus i87656e7f41ea45f697e73736add7313c
			// plus the header row count is greater than LastRow, the write stops. For example,
			// FirstRow 5, LastRow 5, one header row and 0 for the other value gives 6 > 5 and
			// throws, while LastRow 6 passes.
			if (table.FirstRow + table.i87656e7f41ea45f697e73736add7313c + table.u268e09711a4c4180901fcb47de8bf904 > table.LastRow)
			{
				XlsMessages.ThrowException(XlsErr.TablesMustHaveAtLeastOneRow, table.TableName);
			}

			fWriter.NotifyPaused("ref", table.h29b4afa446bc40ae982837d15df976d6(), false);
			fWriter.LoadBindings("tableType", SourceTypeToString(table.de91839323dfc4879b3806d2836bf0672));
			fWriter.FormatList("headerRowCount", table.u268e09711a4c4180901fcb47de8bf904, 1);
			fWriter.RemoveByName("insertRow", table.s93cdd04762f049dc8ee5c931c25815a9, false);
			fWriter.RemoveByName("insertRowShift", table.y165c0fc0d652411ab02107742faa86a3, false);
			fWriter.FormatList("totalsRowCount", table.q346b7980025b46378beb70251754ef22, 0);
			fWriter.RemoveByName("totalsRowShown", table.ddc3a7a9cff3840aca74524d0d690e242, true);
			fWriter.RemoveByName("published", table.u688885756ad44cc7b92102afd0bf5cf3, false);
			fWriter.FormatList("headerRowDxfId", table.y7c29a38204404222819471e0027e2f6f, -1);
			fWriter.FormatList("dataDxfId", table.bca2fdb9b940b4ec3b47cfb0f324768bc, -1);
			fWriter.FormatList("totalsRowDxfId", table.n4e7bc41bdcd04b14acd38e5c29275a1e, -1);
			fWriter.FormatList("headerRowBorderDxfId", table.fa569a4517b1b4f0a95683f09f41b7e30, -1);
			fWriter.FormatList("tableBorderDxfId", table.n97a0c22b20424f0a9a7ea30141da5fcb, -1);
			fWriter.FormatList("totalsRowBorderDxfId", table.bc8a549bbbf6342b898ddaffae1c7c15f, -1);
			fWriter.LoadBindings("headerRowCellStyle", table.l8b8c851fca2b46ecafe02ed594b5d8de);
			fWriter.LoadBindings("dataCellStyle", table.za9b8e8228d1a4587ae3aa892116fad18);
			fWriter.LoadBindings("totalsRowCellStyle", table.k9b2ba8b0b57f4872a356fcabc2fc9884);
			fWriter.FormatList("connectionId", table.fdf5f7003d91b4942b59b082ffe15c410, -1);

			// Child elements follow a fixed order: autoFilter, then sortState, then the
			// always-present tableColumns, then style info, then extensions, and only then is the
			// table element closed.
			if (table.m38dbbe21ea504bf1b1bbb9f6ee311281 != null)
			{
				ac2c7ac41918549acade267cd795090a5(table.m38dbbe21ea504bf1b1bbb9f6ee311281);
			}

			if (table.u8f4d2fb6c7974dea86c3813ad1bc60cf != null)
			{
				kd019d917d3c14639904f217d3bf326ff(table.u8f4d2fb6c7974dea86c3813ad1bc60cf);
			}

			x588203ee15d947b0973bfc0ce014d82c(table.ya4447dc7252a49a0a3a22b9ef1773b79, workbook.FindContact);

			if (table.y3efce61421d84878828527feb3d35002 != null)
			{
				OptFlexCelMutatingCurrency(table.y3efce61421d84878828527feb3d35002);
			}

			fWriter.TestCNoId(table.y8aee332e017944d287f331261466e51f);

			fWriter.GetLocals();
		}

		private void ac2c7ac41918549acade267cd795090a5(MessageOpcode autoFilter)
		{
			// The ref attribute is written before the filter-column children, and any sort state
			// is nested inside the autoFilter element before its extensions.
			fWriter.Test1747("autoFilter");
			fWriter.NotifyPaused("ref", autoFilter.aeabe0d616c2e43a1b09e671b24dfc05a, false);

			for (int i = 0; i < autoFilter.x0736f616bd96494e93009db4cdd9ce2d.Count; i++)
			{
				x609fc21b0bf648fdbd30613bc523fe2a(autoFilter.x0736f616bd96494e93009db4cdd9ce2d[i]);
			}

			if (autoFilter.debc12ccae9cd4294823572d83448094d != null)
			{
				kd019d917d3c14639904f217d3bf326ff(autoFilter.debc12ccae9cd4294823572d83448094d);
			}

			fWriter.TestCNoId(autoFilter.sd347e152542a409f974e35f6e524f1e9);
			fWriter.BothWays();
		}

		private void x609fc21b0bf648fdbd30613bc523fe2a(CSharpUtil filterColumn)
		{
		}

		private void kd019d917d3c14639904f217d3bf326ff(Action3 sortState)
		{
			fWriter.Test1747("sortState");
			fWriter.BothWays();
		}

		private void x588203ee15d947b0973bfc0ce014d82c(DynamicUtils columns, ISharedFormulaSource names)
		{
			// The count attribute is the same value that bounds the loop, so it always matches the
			// number of tableColumn children written.
			fWriter.FindNextTool("tableColumns", false);
			fWriter.WhatIWantToDo("count", columns.d8b18d0872d944f88a7e2b7a60f5a2250);

			for (int i = 0; i < columns.d8b18d0872d944f88a7e2b7a60f5a2250; i++)
			{
				af0a0d52c5ba94e78bdf9bfb8a86a8c36(columns[i], names);
			}

			fWriter.BothWays();
		}

		private void af0a0d52c5ba94e78bdf9bfb8a86a8c36(TTableColumn column, ISharedFormulaSource names)
		{
			fWriter.FindNextTool("tableColumn", false);
			fWriter.FormatList("id", column.xb98c233da6c64492ab42dd5ba2da565f, 0);
			fWriter.LoadBindings("uniqueName", column.hda2a8d49f2c94e08bc449e0f13bcde5f);
			fWriter.LoadBindings("name", column.jfbb17450c0cf40ce900cd4dffae29f37);
			fWriter.LoadBindings("totalsRowFunction", TotalsFunctionToString(column.u19286a75788b4335885c8b9bf04eba54));
			fWriter.LoadBindings("totalsRowLabel", column.a51690088bab342c3b281381499a91926);
			fWriter.FormatList("queryTableFieldId", column.b539e7873f77c4ded8b8b4599b97d5ee6, -1);
			fWriter.FormatList("headerRowDxfId", column.l5703a03ab333474ab30e7c5b949cf245, -1);
			fWriter.FormatList("dataDxfId", column.u676629246b084504957e93df98028b53, -1);
			fWriter.FormatList("totalsRowDxfId", column.w39225417b8ae4b47830704935bca6df3, -1);
			fWriter.LoadBindings("headerRowCellStyle", column.z45f2a4b312b7428bb4b814da69fe4018);
			fWriter.LoadBindings("dataCellStyle", column.r08ce931fd411416fa7ec1fbc5c6eb646);
			fWriter.LoadBindings("totalsRowCellStyle", column.n93c11c3bc09240eca86026d6e83b00d8);
			// Both the calculated-column and totals-row formulas are rendered through the names
			// source passed in from the sheet, so name references resolve against that sheet's
			// workbook.
			WriteFormula("calculatedColumnFormula", column.f1b5630b246034890a4acfc0f36bfa92b, names);
			WriteFormula("totalsRowFormula", column.v26d021ed5969497ab17ef6de1f225b43, names);

			if (column.n65c565bda68f4059b39951e062e625c7 != null)
			{
				SerializedPairsKubeSyncing(column.n65c565bda68f4059b39951e062e625c7);
			}

			fWriter.TestCNoId(column.ef94efcad242141c1ac97d20155e2ff30);

			fWriter.BothWays();
		}
	}
}
