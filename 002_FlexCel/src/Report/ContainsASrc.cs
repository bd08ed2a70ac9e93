/*
 * Runs a user-defined function from a USERFUNCTION(...) tag. ReadXmlString compiles each argument,
 * and the constructor stores the function, which must not be null. AppendLabel evaluates the
 * arguments into an object array and passes it to Evaluate. Dispose releases the compiled
 * arguments.
 */
#region Using Directives

using System; using FlexCel.Core;using System.Collections;
using System.Collections.Generic;

#endregion

namespace FlexCel.Report
{
	internal class ContainsASrc: EnumSerializer
	{
		#region FlxCore.Classes.FlxMetroParser implementation
		
		/// <summary>
		/// A null function raises ErrUndefinedUserFunction before any field is set.
		/// </summary>
		internal ContainsASrc(string OptionValue /*not null*/, TOneCellValue ReportTitle, TFlexCelUserFunction Caption, TOneCellValue[] MiscInfo, int ToDoWrite):base(OptionValue, TValueType.Array, ToDoWrite)
		{
			if (Caption == null) FlxMessages.ThrowException(FlxErr.ErrUndefinedUserFunction);
			YDisplayOffset = Caption;
			DeltaBackoff = MiscInfo;
		}

		internal TFlexCelUserFunction YDisplayOffset;
		internal TOneCellValue[] DeltaBackoff;

		///USERFUNCTION(...);
		internal static ContainsASrc ReadXmlString(ExcelFile xls, MetroImage timerFile, Charge ds, FlexCelReport br, TFlexCelUserFunction o, TOneCellValue report, TRichString tag, TRichString PassThrough, int ToDoWrite3)
		{
			List<TRichString> Polygon = new List<TRichString>();
			int charsparsed = -1;
			PanoramaGroup.BaseTestMethod(tag, PassThrough, Polygon);
            
			TOneCellValue[] repeatItems = new TOneCellValue[Polygon.Count];
			for (int i = 0; i < repeatItems.Length; i++)
			{
				repeatItems[i] = PanoramaGroup.StringifyHtml(PanoramaGroup.TransformToCss(xls, Polygon[i], ref charsparsed), xls, timerFile, charsparsed, ds, br);
			}

			return new ContainsASrc(tag.ToString(), report, o, repeatItems, ToDoWrite3);
		}

		/// <summary>
		/// Each argument that is not null is disposed only when disposing is true. The base Dispose
		/// runs in finally, so it still happens if an argument throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					foreach (TOneCellValue par in DeltaBackoff)
					{
						if (par != null) par.Dispose();
					}
				}
			}
			finally
			{
				base.Dispose(disposing);
			}

		}

		/// <summary>
		/// The scanner shared by the arguments gets WButton, TimerHandle and ReadKey from proc each
		/// time. When an argument reports a WButton above 0, that value and its TimerHandle are
		/// copied back to proc, so the last such argument wins.
		/// </summary>
		protected override void AppendLabel(int RowOffset, int ColOffset, int CountRow, int CountCol, JsonScanner proc)
		{
			object[] pars = new object[DeltaBackoff.Length];

			JsonScanner par1 = new JsonScanner();
			for (int i = 0; i < pars.Length; i++)
			{
				par1.PreventInput1();
				par1.WButton = proc.WButton;
				par1.TimerHandle = proc.TimerHandle;
				par1.ReadKey = proc.ReadKey;

				DeltaBackoff[i].FlushTest(RowOffset, ColOffset, CountRow, CountCol, par1);

				if (par1.WButton > 0)
				{
					proc.WButton = par1.WButton;
					proc.TimerHandle = par1.TimerHandle;
				}

				pars[i] = par1.TestLogger;
			}

			proc.TestLogger = YDisplayOffset.Evaluate(pars);
			proc.Insertion = CurrentTable;
		}
        #endregion
	}
}
