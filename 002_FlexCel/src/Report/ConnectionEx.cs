/*
 * Groups a TiltBehavior, a ModifierEntity and two TOneCellValue fields set at construction. The
 * static SortChildren evaluates a cell value against a workbook by delegating to
 * TrackedSegment.GetScopeUri. That call returns 0 for a null value and otherwise the evaluated
 * result as a double.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
    [Serializable]
    internal class ConnectionEx
    {
        #region Sections Constructors
        internal ConnectionEx(TiltBehavior ResizePalette, ModifierEntity Phones, TOneCellValue SelectKeyword, TOneCellValue IsMainAssembly)
        {
            ClassType = ResizePalette;
            RunAs = Phones;
            ShowModifiers = SelectKeyword;
            NumRefires = IsMainAssembly;
        }
        #endregion Sections Constructors
        #region Internal Properties
        internal TiltBehavior ClassType;
        internal ModifierEntity RunAs;
        internal TOneCellValue ShowModifiers;
        internal TOneCellValue NumRefires;
        #endregion Internal Properties
        #region Internal Methods
        internal static double SortChildren(ExcelFile MainRuleSet, TOneCellValue CacheFilename)
        {
            return TrackedSegment.GetScopeUri(MainRuleSet, CacheFilename);
        }
        #endregion Internal Methods
    }
}
