using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
    internal class AddSeats: Publicize
    {
        internal AddSeats(int InvalidDSig, OperationType DataContext, TableBehaviors Parents)
            :base (InvalidDSig, DataContext, Parents)
        {
        }

        internal override object TestDistinctId(ReadAllEvents SelectionLayer, DateTimeUtils Assistant, DataDirectory HasIntent, ArgModel Expect, ComplexItem IfNoneMatch)
        {
            // Records the stack height just above the current top, so the Win32Error gets the
            // position to start from.
            int oldStackHeight = SelectionLayer.ForceRetry() + 1;
            SelectionLayer.ExistsAsync(oldStackHeight);
            if (!SelectionLayer.NotACmd()) return TFlxFormulaErrorValue.ErrNA;

            return new Win32Error(SelectionLayer, oldStackHeight, Expect.Nesting);
        }

		internal TFlxFormulaErrorValue Diamond(ReadAllEvents SecondaryColor, DateTimeUtils BoolProperty, DataDirectory LongValue, ArgModel IntRange, ComplexItem SkipDbVerify)
		{
			int stackHeight = SecondaryColor.ForceRetry();

            try
            {
                // Binding with no nesting level gives ErrCalc.
                if (IntRange.Nesting.Valuefff == 0) return TFlxFormulaErrorValue.ErrCalc;
                // Supplying more values than the declared parameters (EventNumber - 1) gives
                // ErrValue.
                if (IntRange.Nesting.IfUrlEquals() > EventNumber - 1) return TFlxFormulaErrorValue.ErrValue;

                SecondaryColor.LinkClicked();

                OPWrapper2[] args = new OPWrapper2[EventNumber - 1];
                int dim1 = 0;
                // Parameters are popped last-first, so they are filled from the highest index
                // down.
                for (int i = EventNumber - 2; i >= 0; i--)
                {

                    OPWrapper2 teIndex = SecondaryColor.EvaluateTest() as OPWrapper2;

                    if (teIndex == null) return TFlxFormulaErrorValue.ErrNA;

                    args[i] = teIndex;
                    if (teIndex.HoistedThis) dim1++;
                }


                // Supplied values plus parameters flagged HoistedThis must cover every parameter.
                if (IntRange.Nesting.IfUrlEquals() + dim1 < EventNumber - 1) return TFlxFormulaErrorValue.ErrValue;

                for (int i = 0; i < args.Length; i++)
                {
                    IntRange.Nesting.DeleteObject(i, args[i].ClientName, args[i].HoistedThis);
                }
            }
            finally
            {
                // The stack height is restored even on an early error return.
                SecondaryColor.ExistsAsync(stackHeight);
            }

            // The value 255 means success.
            return (TFlxFormulaErrorValue)255;
		}

        internal object ResolveGetter(ReadAllEvents DataType, DateTimeUtils IsWin32, DataDirectory ArrowVisible, ArgModel IsImport, ComplexItem Whatever)
        {
			TFlxFormulaErrorValue error = this.Diamond(DataType, IsWin32, ArrowVisible, IsImport, Whatever);
        	if (error != (TFlxFormulaErrorValue)255) return error;
			
			DateTimeUtils tokenState = IsWin32.Comment();
			tokenState.Window = true;
			return DataType.ClearDirtyFlag(tokenState, IsImport, Whatever);
        }

        public Matcher[] CompileScript(ReadAllEvents AddressFamily, MyModel DoubleNull)
        {
            // Parameter names are compared without regard to case.
            HashSet<string> myArgs = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            int stackHeight1 = AddressFamily.ForceRetry();
            AddressFamily.LinkClicked();

            for (int i = EventNumber - 2; i >= 0; i--)
            {

                OPWrapper2 teIndex = AddressFamily.EvaluateTest() as OPWrapper2;

                if (teIndex == null) return CustomLanguage.AppendLabel<Matcher>();
                myArgs.Add(teIndex.ClientName);
            }

			int stackHeight2 = AddressFamily.ForceRetry();
            AddressFamily.ExistsAsync(stackHeight1);

            // The copy covers every stack entry between the two heights, inclusive.
            Matcher[] replacedFunctions = new Matcher[stackHeight1 - stackHeight2 + 1];

            for (int stack = stackHeight2; stack <= stackHeight1; stack++)
            {
                Matcher v = AddressFamily.ValidateIndex(stack);
                CombinerFunc createVar = v as CombinerFunc;
                if (createVar != null)
                {
                    replacedFunctions[stack - stackHeight2] = createVar.IsCorlib(myArgs, DoubleNull);
                }
                else
                {
                    replacedFunctions[stack - stackHeight2] = v.ValidateBytes();
                }
            }
            return replacedFunctions;
        }
    }
}
