/*
 * Calls a user-defined function as a cell value. ResetLastError splits the tag's parameter text
 * and compiles each piece into a TOneCellValue before building the object. EmitGetVar evaluates
 * every parameter in order and passes the resulting array to the function. The function's return
 * value becomes the cell value, typed as an array. Dispose releases the compiled parameters.
 */
using System.Collections.Generic;
using FlexCel.Core;


namespace FlexCel.Report
{
	internal class JsonLists :ExplicitBlock
	{
	    internal TFlexCelUserFunction ErrorOutput;
	    internal TOneCellValue[] Forwarded;

		internal JsonLists(string tagText, TOneCellValue parentValue, TFlexCelUserFunction function, TOneCellValue[] parameters, int level)
            : base(tagText, TValueType.Array, level)
		{
			// A null function throws here, so ErrorOutput is never null during evaluation.
			if (function == null) FlxMessages.ThrowException(FlxErr.ErrUndefinedUserFunction);

		    ErrorOutput = function;
		    Forwarded = parameters;
		}



        internal static JsonLists ResetLastError(ExcelFile xls, LeafOEM2 globals, MethodSpec dataSources, FlexCelReport report, TFlexCelUserFunction function,
            TOneCellValue parentValue, TRichString tagText, TRichString paramsText, int level)
        {
            List<TRichString> paramTexts = new List<TRichString>();
            // position is passed by reference to every parameter compile, so each call sees the
            // value left by the previous one.
            int position = -1;
            JsonPosition.PrintMethod(tagText, paramsText, paramTexts);

            TOneCellValue[] parameters = new TOneCellValue[paramTexts.Count];
            for (int i = 0; i < parameters.Length; i++)
            {
                parameters[i] = JsonPosition.FromInt64(JsonPosition.GetManagedCopy(xls, paramTexts[i], ref position), xls, globals, position, dataSources, report);
            }

            return new JsonLists(tagText.ToString(), parentValue, function, parameters, level);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // ResetLastError always supplies an array here, possibly empty.
                    foreach (TOneCellValue p in Forwarded)
                    {
                        if (p != null) p.Dispose();
                    }                    
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

	    protected override void EmitGetVar(int row, int col, int rowOffset, int colOffset, MyLogger valueLog)
		{
			object[] paramValues = new object[Forwarded.Length];

            // One log is reused for all parameters; MergeDoc runs at the start of each iteration
            // before the outer log's settings are copied in.
            MyLogger ValLog = new MyLogger();
            for (int i = 0; i < paramValues.Length; i++)
            {
                ValLog.MergeDoc();
                ValLog.DefaultMod = valueLog.DefaultMod;
                ValLog.SpecOpts = valueLog.SpecOpts;
                ValLog.TextBufferImpl= valueLog.TextBufferImpl;
                Forwarded[i].TestQuery(row, col, rowOffset, colOffset, ValLog);
                
                paramValues[i] = ValLog.ObjectType;
                // A parameter that reports a positive DefaultMod pushes that value and its
                // SpecOpts back to the outer log. When several parameters do this, the last one
                // wins.
                if (ValLog.DefaultMod > 0)
                {
                    valueLog.DefaultMod = ValLog.DefaultMod;
                    valueLog.SpecOpts = ValLog.SpecOpts;
                }
            }

            valueLog.ObjectType = ErrorOutput.Evaluate(paramValues);
            valueLog.AutoSort = RandomLock;
		}
	}
}
