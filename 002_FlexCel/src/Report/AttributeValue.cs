/*
 * Chooses a value from ordered condition/value pairs, in the manner of IFS. PopScanbeam splits the
 * arguments into pairs, keeping each condition's text and compiled form and a compiled value
 * expression. On evaluation MultipleTypes tests the conditions in order and returns the value of
 * the first one that holds. ExpandCapacity writes the N/A error when none holds. Dispose releases
 * the value expressions.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using System.Xml.XPath;

namespace FlexCel.Report
{
    internal sealed class AttributeValue : BrushSorter
    {
        #region Private Methods
        /// <summary>
        /// MD5Checksum becomes the ordered pair list that MultipleTypes walks.
        /// </summary>
        internal AttributeValue(string SimpleValue, TOneCellValue AreSame, TiltBehavior[] MD5Checksum) : base(SimpleValue, TValueType.IFS, -1)
        {
            InnerContext = MD5Checksum;
        }
        #endregion

        #region Static Methods
        /// <summary>
        /// Needs at least two tokens and an even count. For example, four tokens give two pairs:
        /// Tokens[0] and Tokens[2] are conditions, Tokens[1] and Tokens[3] are their values.
        /// </summary>
        internal static AttributeValue PopScanbeam(ExcelFile ImExplicit, Logging VersionFile, int BlobStorage, MockRealm Durable, FlexCelReport Cancelled, TOneCellValue RealmUrl, TRichString MySyntaxErrors, TRichString SomeOtherValue)
        {
            List<TRichString> Tokens = new List<TRichString>();
            DropPlace.SendDelete(MySyntaxErrors, SomeOtherValue, Tokens);
            if (Tokens.Count < 2) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, MySyntaxErrors);

            if (Tokens.Count % 2 != 0) FlxMessages.ThrowException(FlxErr.ErrArgsMustBeEven, MySyntaxErrors);

            TiltBehavior[] Unit = new TiltBehavior[Tokens.Count / 2];

            for (int i = 0; i < Unit.Length; i++)
            {
                Unit[i].Bracket = Tokens[i * 2].ToString();
                Unit[i].ReplayedOtp = new LayerManager(Tokens[i * 2].ToString(), ImExplicit, Durable, Cancelled, VersionFile);
                // A fresh copy of BlobStorage is passed by reference for each value, so what one
                // value parse writes back does not carry into the next.
                int DecimalPlaces = BlobStorage;
                Unit[i].TargetExt = DropPlace.SetJSMode(DropPlace.ToObservable(ImExplicit, Tokens[i * 2 + 1], ref DecimalPlaces), ImExplicit, VersionFile, DecimalPlaces, Durable, Cancelled);
            }

            return new AttributeValue(MySyntaxErrors.ToString(), RealmUrl, Unit);
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Only the value expressions are disposed here; the condition objects are left as they
        /// are.
        /// </summary>
        protected override void Dispose(bool TestLogger)
        {
            try
            {
                if (TestLogger && InnerContext != null)
                {
                    for (int i = 0; i < InnerContext.Length; i++)
                    {
                        if (InnerContext[i].TargetExt != null)
                        {
                            InnerContext[i].TargetExt.Dispose();
                        }
                    }
                }
            }
            finally
            {
                base.Dispose(TestLogger);
            }
        }

        /// <summary>
        /// When no condition matches, the result is the N/A error value and no value expression is
        /// evaluated.
        /// </summary>
        protected override void ExpandCapacity(int Flushes, int ThisName, int ReadWriteProp, int ValueToCompare, RootDest RoleName)
        {
            base.ExpandCapacity(Flushes, ThisName, ReadWriteProp, ValueToCompare, RoleName);
            TOneCellValue a = MultipleTypes(Flushes, ThisName, ReadWriteProp, ValueToCompare, RoleName.RequestRefuse, RoleName.OneByteOpCode);
            if (a == null)
            {
                RoleName.DayMap = TFlxFormulaErrorValue.ErrNA;
                return;
            }

            a.TestSerialize1(Flushes, ThisName, ReadWriteProp, ValueToCompare, RoleName);
        }

        /// <summary>
        /// The first matching pair wins, so later pairs are never tested. When TestString is given,
        /// the matched condition text is passed to it through CalcMD5.
        /// </summary>
        internal override TOneCellValue MultipleTypes(int IsNonUserCode, int PropInt, int BrushWidth, int ListStore, MyEnum TestString, int MouseSelection)
        {
            for (int i = 0; i < InnerContext.Length; i++)
            {
                if (InnerContext[i].ReplayedOtp.WriteFooter(IsNonUserCode, PropInt, BrushWidth, ListStore, TestString, MouseSelection))
                {
                    if (TestString != null) TestString.CalcMD5(InnerContext[i].Bracket, true);
                    return InnerContext[i].TargetExt;
                }
            }

            return null;
        }
        #endregion

        #region Private Fields
        private TiltBehavior[] InnerContext;
        #endregion
    }
}
