/*
 * Resolves a reference string to a SettingsObject. A reference starting with "\" holds a 1-based
 * top-level index, then backslash-separated child indexes. One starting with "@" or "|" is a name
 * looked up through ExcExpr, and the found object's DefaultWidth is returned. Otherwise the
 * HasEquals argument alone picks the top-level entry. After that, RotateImageCCW and
 * NameStartsWith walk the rest of the path recursively, carrying the original string for error
 * reports.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal static class BindableBase
    {
        internal static SettingsObject UrlPathEncode(CFLAGSYM_FLAGS IsUserDefined, int HasEquals, string ColorReference)
        {
            // RangeName keeps the reference as passed, because TestGetIndexes rewrites
            // ColorReference and error reports must show the caller's text.
            string RangeName = ColorReference;
            FlexCel.Core.AMapEntry m;
            SettingsObject Memento;

            if (ColorReference != null)
            {
                if (ColorReference.StartsWith("\\", StringComparison.Ordinal))
                {
                    TestGetIndexes(ref HasEquals, ref ColorReference);
                }
                else if (ColorReference.StartsWith("@", StringComparison.Ordinal))
                {
                    FakeView FakeView = IsUserDefined.ExcExpr.HandleCommand(ColorReference.Substring(1));
                    if (FakeView == null)
                    {
                        CurvesData.EnsureValue(XlsErr.ErrObjectNotFound, RangeName);

                    }
                    return FakeView.DefaultWidth;

                }
                else if (ColorReference.StartsWith("|", StringComparison.Ordinal))
                {
                    FakeView FakeView = IsUserDefined.ExcExpr.LoadEditText(ColorReference.Substring(1));
                    if (FakeView == null)
                    {
                        CurvesData.EnsureValue(XlsErr.ErrObjectNotFound, RangeName);

                    }
                    return FakeView.DefaultWidth;
                }
            }

            // HasEquals is 0-based at this point; an out-of-range value reports ErrObjectNotFound
            // with the original reference.
            if (HasEquals < 0 || HasEquals >= IsUserDefined.LoBounds.InheritsType) CurvesData.EnsureValue(XlsErr.ErrObjectNotFound, RangeName);
            m = IsUserDefined.LoBounds.RemoveLine(HasEquals).TestSaturation();


            Memento = m as SettingsObject;
            if (Memento == null) return null;

            return RotateImageCCW(Memento, ColorReference) as SettingsObject;
        }


        /// <summary>
        /// Splits off the first segment: strips the leading "\", parses the text up to the next "\"
        /// as a 1-based index stored 0-based, and keeps the rest as the path. With no further "\",
        /// the whole text is the index and the path becomes null. Example: "\3\2" gives index 2 and
        /// path "2"; unparsable text gives -1, then -2, which fails the range check in
        /// UpdatePathEncode's caller.
        /// </summary>
        static void TestGetIndexes(ref int AddNewLines, ref string NumberUpdated)
        {
            NumberUpdated = NumberUpdated.Substring(1);
            int CommaDelimIndex = NumberUpdated.IndexOf("\\", StringComparison.Ordinal);
            if (CommaDelimIndex >= 0)
            {
                if (!FoldingMargin.ToColorBgra(NumberUpdated.Substring(0, CommaDelimIndex), out AddNewLines)) AddNewLines = -1;
                AddNewLines--;
                NumberUpdated = NumberUpdated.Substring(CommaDelimIndex + 1);
            }
            else
            {
                if (!FoldingMargin.ToColorBgra(NumberUpdated, out AddNewLines)) AddNewLines = -1;
                AddNewLines--;
                NumberUpdated = null;
            }
        }

        internal static FlexCel.Core.AMapEntry RotateImageCCW(SettingsObject Decimal1, string Important)
        {
            return NameStartsWith(Decimal1, Important, Important);
        }

        /// <summary>
        /// Takes one child index per segment and recurses on the remainder. These indexes are not
        /// decremented, so "\3\2" picks top-level entry 3 (1-based) and then its child at position
        /// 2. A null or empty remainder returns the current object.
        /// </summary>
        private static FlexCel.Core.AMapEntry NameStartsWith(SettingsObject MemberNames, string ImExplicit, string BuiltinType)
        {
            if (ImExplicit == null || ImExplicit.Length == 0) return MemberNames;

            int CommaDelimIndex = ImExplicit.IndexOf("\\", StringComparison.Ordinal);
            string TabInfo = ImExplicit;
            string ChangeData = null;
            if (CommaDelimIndex >= 0)
            {
                TabInfo = ImExplicit.Substring(0, CommaDelimIndex);
                ChangeData = ImExplicit.Substring(CommaDelimIndex + 1);
            }

            int n;
            if (!FoldingMargin.ToColorBgra(TabInfo, out n)) n = -1;
            if (n < 0 || n >= MemberNames.IsByReference.Advanced) CurvesData.EnsureValue(XlsErr.ErrObjectNotFound, BuiltinType);
            SettingsObject Current = MemberNames.IsByReference[n] as SettingsObject;

            if (Current == null) CurvesData.EnsureValue(XlsErr.ErrObjectNotFound, BuiltinType);
            return NameStartsWith(Current, ChangeData, BuiltinType);
        }
    }
}
