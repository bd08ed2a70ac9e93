/*
 * Wraps a call to a user-defined function inside a report expression. The factory splits the
 * parameter text into pieces and turns each one into a TOneCellValue through MockBuilder. At
 * evaluation time each argument is evaluated in order into an object array, and that array is
 * passed to the function's Evaluate. The result and the Array value type are written into the
 * caller's TimerMessage. The argument values belong to this object and are disposed with it.
 */
using FlexCel.Core;
using System;
using System.Collections.Generic;


using FlexCel.Report;
using FlexCel.Render;


namespace FlexCel.Report
{
	internal class ArgumentHelper: SkipException
	{
		[Borrower]
        internal TFlexCelUserFunction ModifierRole;
        internal TOneCellValue[] TaggerSource;
		internal ArgumentHelper(string ClientName, TOneCellValue BaseAdress, TFlexCelUserFunction LayoutName, TOneCellValue[] SpaRoom5, int TestStream): base(ClientName, TValueType.Array, TestStream)
        {
            // A null function is rejected here, so ExecuteResult can call Evaluate without
            // checking for null.
            if (LayoutName == null) FlxMessages.ThrowException(FlxErr.ErrUndefinedUserFunction);
            ModifierRole = LayoutName;

	        TaggerSource = SpaRoom5;
        }

        internal static ArgumentHelper TestWhereBNot(ExcelFile LocalInstance, FuncUtil ObjectCount, PowerSetting Discount, FlexCelReport VariableType, TFlexCelUserFunction HttpBadGateway, TOneCellValue RequestDate, TRichString IsExtracted, TRichString PrivateData, int FaultedMessage)
		{
			var v = new List<TRichString>();
			// rowOffset is passed by ref through ShowMenu for every argument, so a value one call
			// sets carries into the next call.
			int rowOffset = -1;
			MockBuilder.TestOfTypeB(IsExtracted, PrivateData, v);
			
			var vals = new TOneCellValue[v.Count];
            for (int i = 0; i < vals.Length; i++)
                vals[i] = MockBuilder.ReadGuid(MockBuilder.ShowMenu(LocalInstance, v[i], ref rowOffset), LocalInstance, ObjectCount, rowOffset, Discount, VariableType);

            return new ArgumentHelper(IsExtracted.ToString(), RequestDate, HttpBadGateway, vals, FaultedMessage);
        }
        protected override void Dispose(bool IsAmbiguous)
        {
            try
            {
                if (IsAmbiguous)
                {
                    // Entries are disposed only when IsAmbiguous is true, and null entries are
                    // skipped; base.Dispose sits in finally so it still runs if an element's
                    // Dispose throws.
                    foreach (TOneCellValue v in TaggerSource)
                        if (v != null)
                            v.Dispose();
                }
            }
            finally
            {
                base.Dispose(IsAmbiguous);
            }
        }


        protected override void ExecuteResult(int RouteUrl, int CallMethod, int BaseDirectory, int SomeField2, TimerMessage RootVisual)
        {
            object[] args = new object[TaggerSource.Length];
            // One TimerMessage is reused for all arguments: TestOneMinKey is called before each
            // use, and Floating, EqualTo and TimesTriggered are copied from the caller every time.
            var v = new TimerMessage();
            for (int i = 0; i < args.Length; i++)
            {
                v.TestOneMinKey();
                v.Floating = RootVisual.Floating;
                v.EqualTo = RootVisual.EqualTo;
                v.TimesTriggered = RootVisual.TimesTriggered;

                TaggerSource[i].OpenSCManager(RouteUrl, CallMethod, BaseDirectory, SomeField2, v);

                args[i] = v.Committed2;
                // An argument with a positive Floating overwrites the caller's Floating and
                // EqualTo, so when several arguments report one, the last such argument wins.
                if (v.Floating > 0)
                {
                    RootVisual.Floating = v.Floating;
                    RootVisual.EqualTo = v.EqualTo;
                }
            }

            RootVisual.Committed2 = ModifierRole.Evaluate(args);
            RootVisual.ConvertVisitor = AdtTokenHeader;
        }
	}
}
