using System;

#if (MONOTOUCH || ANDROID || WINDOWS_UWP)
using FlexCel.Render;
#else
#endif


using FlexCel.Core;
#if COREFX
#else
#endif

namespace FlexCel.Report
{
	internal class Numbers: TextSourceView
	{
		private TOneCellValue SubKey;

		internal Numbers(string script, TOneCellValue innerFactory, TOneCellValue leftShift, int gotStuckOn): 
			base(script, TValueType.Equal, gotStuckOn)
		{
			SubKey = leftShift;
		}

		#region Creation
		internal static Numbers MergeTo(ExcelFile xls, MixinsFixture context, int index, THtmlMode paging, FlexCelReport currentObject, string aliasFormat, TOneCellValue isLiteral, TRichString format, int gotStuckOn)
		{
			string source = format.ToString();

			int CurrentSheet = xls.ActiveSheet;
			try
			{
				//if cell belongs to another sheet we must set it active before calling GetCell, which will resolve the name as being the current sheet.
				string externalRef = TFormulaMessages.TokenString(TFormulaToken.fmExternalRef).ToString();
				int ext = source.IndexOf(externalRef, StringComparison.Ordinal);
				if (ext >= 0)
				{
					xls.ActiveSheetByName = source.Substring(0, ext);
					source = source.Substring(ext + 1);
				}

				TCellAddress ca = new TCellAddress(source);
				string searchFor = xls.SheetName.ToUpperInvariant() + externalRef + ca.CellRef;
				if (context.DbProvider.ContainsKey(searchFor)) FlxMessages.ThrowException(FlxErr.ErrCircularReference, searchFor);
				context.DbProvider.Add(searchFor, searchFor);
				try
				{
					return new Numbers(aliasFormat, isLiteral, OutputCache.ProcessEvent(xls.GetCellValue(ca.Row, ca.Col), xls, context, index, paging, currentObject), gotStuckOn);
				}
				finally
				{
					context.DbProvider.Remove(searchFor);
				}
			}
			finally
			{
				xls.ActiveSheet = CurrentSheet;
			}
		}
		#endregion

		#region Dispose
		protected override void Dispose(bool e)
		{
			try
			{
				if (e && SubKey != null) SubKey.Dispose();
			}
			finally
			{
				base.Dispose(e);
			}
		}
		#endregion

		#region Abstract Implementation
		protected override void GetArgCount(int Offset, int c2, int c3, int c4, DotClass d)
		{
			d.AllocSize = ImportCss;

			SubKey.PutRecord(Offset, c2, c3, c4, d);
		}

		internal override TOneCellValue AskUser(int c1, int c2, int c3, int c4, Commit c5, int c6)
		{
			return SubKey;
		}
		#endregion
	}
}
