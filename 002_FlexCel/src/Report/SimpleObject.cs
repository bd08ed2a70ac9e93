/*
 * Extends PluginLoader's character handling to recognise report tags. When the base handling does
 * not accept a character, it checks whether the pending text starts with a tag opener. If so, it
 * locates the tag's end and compiles the tag into a cell value. It then consumes those characters
 * and passes a ScheduledTask wrapping the value to SetModuleProps.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class SimpleObject : PluginLoader
	{

		private MethodSpec DataConverter;
		private FlexCelReport ParentReport;
		private LeafOEM2 Globals;

		internal SimpleObject(ExcelFile xls, string aInclude, MethodSpec aDataConverter, FlexCelReport aReport, LeafOEM2 globals)
            : base(xls, xls.ActiveSheet, false, aInclude, true)
		{
			ControlCTrap = ushort.MaxValue;
		    DataConverter = aDataConverter;
		    ParentReport = aReport;
		    Globals = globals;
		}

		protected override bool WriteInternal(char c)
		{
			if (base.WriteInternal(c)) return true;

			string s = GroupKeyword;
			int i = 0;
			// The length check rejects text that holds no more than an opener and a closer. After
			// ListSections, i is used as the index of the tag's last character, so i + 1
			// characters are compiled and consumed.
			if (s.Length > ReportTag.StrOpen.Length + ReportTag.StrClose.Length && s.StartsWith(ReportTag.StrOpen, StringComparison.Ordinal))
			{
				JsonPosition.ListSections(s, ref i, true);
				TOneCellValue tf = JsonPosition.FromInt64(s.Substring(0, i + 1), ShowSpaces, Globals, -1, DataConverter, ParentReport);

				for (int n = 0; n < i + 1; n++)
				{
					SelectMany();
				}

				SetModuleProps(new ScheduledTask(tf));
				return true;
			}
			return false;
		}
	}
}
