/*
 * Builds and runs an include value. GetStore splits the tag into up to five arguments and
 * evaluates the first three. It asks the report's OnGetInclude handler for the data, falling back
 * to TableBehaviors.AppendMethod when none is supplied, and then validates the static/dynamic and
 * rows/cols options. ProcessStream runs the base step and passes the node's SomeUtcTime target a
 * SecondEnum carrying the include, both coordinates plus one, and both flags.
 */
using System;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Report
{
	//inserts a copy of another workbook in the formula. The copy is resolved at runtime.
	internal class Model5 : Model3
	{
		/// <summary>
		/// Owned by this value and released in Dispose.
		/// </summary>
		internal TableBehaviors TypeGen;
		private readonly bool ModeKindImpl;
		private readonly bool Multiline;

		internal Model5(string FN, TOneCellValue FileList, TableBehaviors CopyAllData, bool InSchemaExpand, bool InRowView)
			:base(FN, TValueType.Include, -1)
		{
			TypeGen = CopyAllData;
			ModeKindImpl = InSchemaExpand;
			Multiline = InRowView;
		}


		internal static Model5 GetStore(ExcelFile FormulaNameScope, UnquoteReader IsCond, People FieldIdentitySet, FlexCelReport WebClient1, TOneCellValue NewState, TRichString NextLevel, TRichString Items)
		{
			TRichString[] NumCols = new TRichString[5];

			AddFilesTo7Zip.WhenCompleteDo(NextLevel, Items, NumCols, true);

			//fileName
			for (int i = 0; i < 3; i++)
			{
				// The first three arguments are mandatory. Each one that parses to an expression
				// is evaluated once at zero coordinates and replaced by its result text, so
				// literals and expressions both end up as plain strings.
				if (NumCols[i] == null) FlxMessages.ThrowException(FlxErr.ErrNullParameter, "<#include>[" + i.ToString(CultureInfo.InvariantCulture) + "]");

                TOneCellValue Exp = AddFilesTo7Zip.TestLengthTwo(NumCols[i].ToString(), FormulaNameScope, IsCond, -1, FieldIdentitySet, WebClient1);
				if (Exp != null)
				{
					FieldRVATable evNode = new FieldRVATable();
					Exp.SetProperties(0, 0, 0, 0, evNode);
					if (evNode != null) NumCols[i] = new TRichString(Convert.ToString(evNode.Initobj, CultureInfo.CurrentCulture));
				}
			}
			// When the handler supplies the data itself, FileName is cleared; otherwise the data
			// is loaded from the resolved file name.
			GetIncludeEventArgs event2 = new GetIncludeEventArgs(FormulaNameScope, NumCols[0].ToString(), null);
			WebClient1.OnGetInclude(event2);

			if (event2.IncludeData == null) event2.IncludeData = TableBehaviors.AppendMethod(event2, FormulaNameScope);
			else event2.FileName = string.Empty;

			string StaticInclude = NumCols[3] == null ? string.Empty :  NumCols[3].ToString(CultureInfo.InvariantCulture);
			bool inSchemaExpand = string.Equals(StaticInclude, ReportTag.StrStaticInclude, StringComparison.OrdinalIgnoreCase);
			// An empty fourth argument counts as dynamic. Any text other than the two keywords
			// throws, with comparison ignoring case.
			bool inRowView = StaticInclude.Length == 0 || string.Equals(StaticInclude, ReportTag.StrDynamicInclude, StringComparison.OrdinalIgnoreCase);
			if (!inSchemaExpand && !inRowView) FlxMessages.ThrowException(FlxErr.ErrInvalidIncludeStatic, StaticInclude, ReportTag.StrStaticInclude, ReportTag.StrDynamicInclude);

			string RowCol = NumCols[4] == null ? string.Empty : NumCols[4].ToString(CultureInfo.InvariantCulture);

			// An empty fifth argument sets neither flag, and the rows-and-cols keyword sets both.
			bool t1 = string.Equals(RowCol, ReportTag.StrCopyRows, StringComparison.OrdinalIgnoreCase);
			bool t2 = string.Equals(RowCol, ReportTag.StrCopyCols, StringComparison.OrdinalIgnoreCase);
			bool t12 = string.Equals(RowCol, ReportTag.StrCopyRowsAndCols, StringComparison.OrdinalIgnoreCase);
			if (RowCol.Length > 0 && !t1 && !t2 && !t12) FlxMessages.ThrowException(FlxErr.ErrInvalidIncludeRowCol, RowCol, ReportTag.StrCopyRows, ReportTag.StrCopyCols, ReportTag.StrCopyRowsAndCols);

			// The fourth argument's static choice becomes ModeKindImpl, and the row/column
			// keywords become Multiline and the final flag.
			return new Model5(NextLevel.ToString(), NewState, 
				new TableBehaviors(event2.IncludeData, NumCols[1].ToString(), AddFilesTo7Zip.WriteRsrc(NumCols[2].ToString(), NextLevel.ToString()), FieldIdentitySet, Items.ToString(), WebClient1.IpAddress + 1 ,WebClient1.SetHeader(), event2.FileName, inSchemaExpand, WebClient1), 
				t1 || t12, t2 || t12);
		}

		protected override void Dispose(bool Access)
		{
			try
			{
				if (Access)
				{
					if (TypeGen != null) TypeGen.Dispose();
					// Cleared after disposal so a repeated Dispose call does not dispose it twice.
					TypeGen = null;
				}
			}
			finally
			{
				base.Dispose(Access);
			}
		}

		protected override void ProcessStream(int PurgingStore, int EndTimeOfDay, int TestContext, int StateReason, FieldRVATable ItemType)
		{
			base.ProcessStream(PurgingStore, EndTimeOfDay, TestContext, StateReason, ItemType);
			if (ItemType.SomeUtcTime != null) ItemType.SomeUtcTime.GetBaseImage(new SecondEnum(TypeGen, PurgingStore + 1, EndTimeOfDay + 1, ModeKindImpl, Multiline));
		}
	}
}
