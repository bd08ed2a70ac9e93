/*
 * Evaluates a function that yields true only when every argument, including each cell of an array
 * argument, converts to true. Arguments are read from Transient one at a time. The first error
 * value found is returned at once, and a value that KeywordCompare cannot convert gives ErrValue.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
    internal sealed class FakeView : BuiltInFunctionTable
    {
        internal FakeView(int KeyType, TComparisonToken BirthYear, InstanceCache Representation) : base(KeyType, BirthYear, Representation) { }

        internal override object EvalTop(FromString Transient, RouteBuilder ByKeyword, ThingTwo CanRedo, MetroWindow Selected, SampleSignaler Managed)
        {
            bool Result = true;
            // All arguments are still read after a false one, so a later error or unconvertible
            // value still wins over a false result.
            for (int i = 0; i < WebSocketFunc; i++)
            {
                object o = Transient.ReadPointers(ByKeyword, HeapBuffer.ExecuteSubject, Selected, Managed);

                if (o is TFlxFormulaErrorValue)
                    return o;
                object[,] arr = o as object[,];
                if (arr != null)
                {
                    // Cells are scanned row by row, and the first error cell stops the whole
                    // evaluation.
                    for (int ix = 0; ix < arr.GetLength(0); ix++)
                        for (int iy = 0; iy < arr.GetLength(1); iy++)
                        {
                            if (arr[ix, iy] is TFlxFormulaErrorValue)
                                return arr[ix, iy];

                            bool b;
                            if (!KeywordCompare(arr[ix, iy], out b))
                                return TFlxFormulaErrorValue.ErrValue;
                            
                            if (!b)
                            Result = false;
                        }
                }
                else
                {
                    bool b;
                    if (!KeywordCompare(o, out b))
                        return TFlxFormulaErrorValue.ErrValue;
                    
                    Result = Result && b;
                }
            }
            return Result;
        }
    }

}
