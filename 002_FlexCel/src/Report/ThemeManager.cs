/*
 * Holds a constant value for a field and writes it, with its type, into the execution state on
 * each output, without calling the base output.
 */
using System;
using FlexCel.Core;
using FlexCel.Render;
using FlexCel.XlsAdapter;
using FlexCel.Shapes;
using FlexCel.Pdf;

namespace FlexCel.Report
{
	#region ReportField
	internal class ThemeManager: ResolveOptions 
	{
		#region Private
		internal object	MultiView1;
		internal ThemeManager(string fieldName, TOneCellValue columnExpresion, object nullRepresentation, int repeat)
            : base(fieldName, TValueType.Property, repeat)
        {
			// Carriage returns in string values become spaces once, here, so every output writes
			// the cleaned value.
			object clone = nullRepresentation;
            string s = clone as string;
            if(s != null && s.IndexOf('\r') >= 0)
                clone = s.Replace('\r', ' ');

            MultiView1 = clone;
        }
		#endregion

		protected override void DumpOptions(int x, int y, int top, int right, ExecutionState state)
		{
            state.OnesComplement = MultiView1;
			state.ConstantsID = AzureAccess;
		}
	}
	#endregion

}
