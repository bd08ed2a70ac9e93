/*
 * Holds a workbook, a string, an int, a cell range array, an HttpCookie and a flag, all set once
 * by the constructor. GetSubSystem creates a new TChartStyleElement on each call from the supplied
 * writer and the stored AllLayouts string.
 */
using System.IO;
using FlexCel.Core;

#nullable disable warnings

namespace FlexCel.Render
{
    internal class NullIdChecker
    {
        [Borrower]
            internal ExcelFile NoRecurVar;
        internal int Grammar;
        internal TXlsCellRange[] DoShowTasks;
        internal HttpCookie Outlining;
        internal string AllLayouts;
        internal bool PapePolicies;

        internal NullIdChecker(ExcelFile VisualElement, string DateFormat, int ViewDispatcher, TXlsCellRange[] LocalVarToken, HttpCookie SkipPhrases, bool IsConstructor)
        {
            NoRecurVar = VisualElement;
            AllLayouts = DateFormat;
            Grammar = ViewDispatcher;
            DoShowTasks = LocalVarToken;
            Outlining = SkipPhrases;
            PapePolicies = IsConstructor;
        }

        internal TChartStyleElement GetSubSystem(TextWriter IncludeNdc)
        {
            return new TChartStyleElement(IncludeNdc, AllLayouts);
        }

    }
}
