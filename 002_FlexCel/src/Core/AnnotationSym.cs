/*
 * Holds a sequence of ints inside an InstanceOfExpr, stored as uint: TestMapField appends, the
 * indexer reads and replaces by position, and MessageLog gives the count. DragSize and Allocations
 * sit beside it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace FlexCel.Core;

internal class AnnotationSym
{
    private readonly InstanceOfExpr OpacitySlider = new InstanceOfExpr();
    internal int DragSize;
    internal int Allocations;
    internal int MessageLog {
        get
        {
            return OpacitySlider.Count;
        }
    }
    internal int this[int ConventionPack] {
        get
        {
            return (int)OpacitySlider[ConventionPack];
        }
        set
        {
            OpacitySlider[ConventionPack] = (uint)value;
        }
    }
    internal void TestMapField(int EscapedValue)
    {
        OpacitySlider.Add((uint)EscapedValue);
    }
}
