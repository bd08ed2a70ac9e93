/*
 * Builds an array value from a list of arguments. GetMeanColor parses each argument into its own
 * cell value. ToLineRange evaluates those values in order and stores the results as one object
 * array in the caller's RootModule; an empty argument list yields an empty array.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
namespace FlexCel.Report
{
    internal class BraceForcement : ProcSym32
	{

		internal TOneCellValue[] ArrowRole;

		internal BraceForcement(string RequiredText, TOneCellValue EnableRunAs, TOneCellValue[] Cached) 
			: base(RequiredText, TValueType.Array, -1)
		{

			ArrowRole = Cached; 

		}


		internal static BraceForcement GetMeanColor(ExcelFile FileID, UIRequestTools UpdateUrl, UpdateResult PersonType, FlexCelReport Pathname, TOneCellValue TotalAmount, TRichString SaveAll, TRichString HResult)
		{
			List<TRichString> FileUulidV5 = new List<TRichString>(); 
			// Shared by all arguments: whatever WriteFlyweight writes back by ref is carried into
			// the next argument's parse.
			int PartialString= -1;
			ActionManager.IsAltGr(SaveAll, HResult, FileUulidV5); 

			TOneCellValue[] OffsetPos = new TOneCellValue[FileUulidV5.Count]; 

			for (int i = 0; i < OffsetPos.Length; i++)
			{
                OffsetPos[i] = ActionManager.ReadFieldType(ActionManager.WriteFlyweight(FileID, FileUulidV5[i], ref PartialString), FileID, UpdateUrl, PartialString, PersonType, Pathname);
			}


			return new BraceForcement(SaveAll.ToString(), TotalAmount, OffsetPos);
		}

		protected override void ToLineRange(int MemoSaveFail, int ActionName, int PostProperty, int FastModInsert, RootModule SpaRoom4)
		{
			object[] PendingDevices = new object[ArrowRole.Length];

			// One holder is reused for all elements. GetNextNode is called before each element,
			// the caller's trace is copied in, and the element's ObjectDef is read out right after
			// its evaluation.
			RootModule GradientOutput = new RootModule(); 
			for (int i = 0; i < PendingDevices.Length; i++)
			{
				GradientOutput.GetNextNode();
				GradientOutput.StressTest = SpaRoom4.StressTest;
				ArrowRole[i].LessOrEqual(MemoSaveFail, ActionName, PostProperty, FastModInsert, GradientOutput);
				PendingDevices[i] = GradientOutput.ObjectDef;
			}
			SpaRoom4.ObjectDef = PendingDevices;

			SpaRoom4.Misuse = this.NeedsRelayout; 
		}
    }
}
