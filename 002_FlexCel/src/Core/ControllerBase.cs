/*
 * Holds three flags, each copied by the constructor from the parameter in the same position;
 * nothing here reads or changes them afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace FlexCel.Core;

internal class ControllerBase
{
    internal bool Framesize;
    internal bool Direct;
    internal bool SavedStates;
    internal ControllerBase(bool HasBody, bool Immediate, bool SelectLambda)
    {
        Framesize = HasBody;
        Direct = Immediate;
        SavedStates = SelectLambda;
    }
}
