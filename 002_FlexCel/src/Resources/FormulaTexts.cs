/*
 * Maps fixed keys to the literal tokens used in formula text: error literals, boolean words,
 * operators, separators, reference markers and R1C1 markers. GetText is one switch over the key
 * string. Each listed key returns a constant string, and any other key raises an exception that
 * names the key. The class holds no state, so calls can come in any order and from any instance.
 * Several keys share one token, for example "," for the thousands, function, union and
 * array-column separators, so callers must ask by meaning rather than by character.
 */
using System;

namespace FlexCel.Resources
{
        internal class FormulaTexts
        {

                /// <summary>
                /// Matching is exact and case-sensitive because a C# switch on a string uses
                /// ordinal equality, so "fmerrnull" does not match "fmErrNull" and throws. A null
                /// key matches no case and falls to the default branch, where concatenating null
                /// gives just the "Resource not found: " prefix.
                /// </summary>
                internal string GetText(string key)
                {
                                switch (key)
                {
                        // This key is an ordinary entry: asking for it returns its sentence like
                        // any other key, and it takes no part in the other lookups.
                        case "DONT_TRANSLATE_THIS_FILE":
                                return ("If you translate it, your code will become dependent on the translation");
                                        case "fmErrNull":
                                return ("#NULL!");
                                        case "fmErrDiv0":
                                return ("#DIV/0!");
                                        case "fmErrValue":
                                return ("#VALUE!");
                                        case "fmErrRef":
                                return ("#REF!");
                                        case "fmErrName":
                                return ("#NAME?");
                                        case "fmErrNum":
                                return ("#NUM!");
                                        case "fmErrNA":
                                return ("#N/A");
                                        case "fmErrGettingData":
                                return ("#GETTING_DATA");
                                        case "fmErrCalc":
                                return ("#CALC!");
                                        case "fmErrSpill":
                                return ("#SPILL!");
                                        case "fmErrField":
                                return ("#FIELD!");
                                        case "fmErrConnect":
                                return ("#CONNECT!");
                                        case "fmErrBlocked":
                                return ("#BLOCKED!");
                                        case "fmErrPython":
                                return ("#PYTHON!");
                                        case "fmErrTimeout":
                                return ("#TIMEOUT!");
                                        case "fmErrUnknown":
                                return ("#FLEXCEL_UNKNOWN");
                                        // Returns "#", the first character of every error literal
                                        // above, from "#NULL!" through "#FLEXCEL_UNKNOWN".
                                        case "fmErrStart":
                                return ("#");
                                        case "fmTrue":
                                return ("TRUE");
                                        case "fmFalse":
                                return ("FALSE");
                                        // The same "=" is returned here and for "fmEQ", so whether
                                        // it starts a formula or compares values depends on which
                                        // key the caller asks for.
                                        case "fmStartFormula":
                                return ("=");
                                        case "fmFormulaDecimal":
                                return (".");
                                        case "fmFormulaThousands":
                                return (",");
                                        case "fmFunctionSep":
                                return (",");
                                        case "fmUnion":
                                return (",");
                                        case "fmIntersect":
                                return ("");
                                        case "fmOpenArray":
                                return ("{");
                                        case "fmCloseArray":
                                return ("}");
                                        case "fmOpenParen":
                                return ("(");
                                        case "fmCloseParen":
                                return (")");
                                        // Rows of an array constant are split by ";" and columns
                                        // by ",", so {1,2;3,4} reads as two rows of two values
                                        // each.
                                        case "fmArrayRowSep":
                                return (";");
                                        case "fmArrayColSep":
                                return (",");
                                        // "$" marks an absolute part of a reference, as in $A$1,
                                        // and ":" joins the two corners of a range, as in A1:B2.
                                        case "fmAbsoluteRef":
                                return ("$");
                                        case "fmRangeSep":
                                return (":");
                                        case "fmExternalRef":
                                return ("!");
                                        // The same "[" and "]" are returned for the workbook
                                        // brackets and for the R1C1 relative-offset brackets
                                        // further down.
                                        case "fmWorkbookOpen":
                                return ("[");
                                        case "fmWorkbookClose":
                                return ("]");
                                        case "fmTableText":
                                return ("TABLE");
                                        case "fmPlus":
                                return ("+");
                                        case "fmMinus":
                                return ("-");
                                        case "fmMul":
                                return ("*");
                                        case "fmDiv":
                                return ("/");
                                        case "fmPower":
                                return ("^");
                                        case "fmPercent":
                                return ("%");
                                        // The escaped literal is one double-quote character, which
                                        // delimits string constants in a formula.
                                        case "fmStr":
                                return ("\"");
                                        case "fmAnd":
                                return ("&");
                                        case "fmLT":
                                return ("<");
                                        case "fmLE":
                                return ("<=");
                                        case "fmEQ":
                                return ("=");
                                        case "fmGE":
                                return (">=");
                                        case "fmGT":
                                return (">");
                                        case "fmNE":
                                return ("<>");
                                        case "fmSingleQuote":
                                return ("'");
                                        case "fmR1C1_R":
                                return ("R");
                                        case "fmR1C1_C":
                                return ("C");
                                        // With the R and C keys these build a relative R1C1
                                        // reference; for example R[1]C[-2] points one row down and
                                        // two columns left.
                                        case "fmR1C1RelativeRefStart":
                                return ("[");
                                        case "fmR1C1RelativeRefEnd":
                                return ("]");
                        // No fallback text exists: an unknown key such as "fmFoo" throws a plain
                        // System.Exception reading "Resource not found: fmFoo".
                        default:
                                throw new Exception("Resource not found: " + key);
                }
                }



        }

}
