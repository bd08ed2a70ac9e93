/*
 * Carries a language code and a culture to whoever receives them; the code is fixed at
 * construction, while the culture can be replaced afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace FlexCel.Core;

public class CultureCreatingEventArgs
{
    private readonly int ProbingMode;
    private CultureInfo MockScheduler;
    public CultureCreatingEventArgs(int aLanguageCode, CultureInfo aCulture)
    {
        ProbingMode = aLanguageCode;
        MockScheduler = aCulture;
    }
    public int LanguageCode {
        get
        {
            return ProbingMode;
        }
    }
    /// <summary>
    /// The setter lets a receiver substitute another culture for the one passed to the constructor.
    /// </summary>
    public CultureInfo Culture {
        get
        {
            return MockScheduler;
        }
        set
        {
            MockScheduler = value;
        }
    }
}
