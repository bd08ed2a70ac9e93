/*
 * Evaluates a SWITCH: the first argument is the expression, then case/value pairs follow, and a
 * final unpaired value is the default. TestPing compiles the expression and the pairs. On
 * evaluation MultipleTypes computes the expression once and compares it with each case in order.
 * ExpandCapacity evaluates the chosen value, or writes N/A when nothing matches. Dispose releases
 * the expression and every value.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using System.Xml.XPath;

namespace FlexCel.Report
{
    internal sealed class ResponseFlags : BrushSorter
    {
        #region Private Methods
        internal ResponseFlags(string OffsetLayer, TOneCellValue PropertyList, TOneCellValue OptionalInt, TiltBehavior[] Locale)
            : base(OffsetLayer, TValueType.SWITCH, -1)
        {
            DirectoryRoot = OptionalInt;
            Initialised = Locale;
        }

        #endregion

        #region Static Methods
        /// <summary>
        /// Fewer than three tokens throws. Tokens.Count / 2 units are built. With expr, c1, v1, c2,
        /// v2 that makes two units, c1→v1 and c2→v2. With expr, c1, v1, def the second unit has no
        /// case, is labelled "(default)" and takes def.
        /// </summary>
        internal static ResponseFlags TestPing(ExcelFile EditMode, Logging FillColor, int PurgingStorage, MockRealm SizeOfToken, FlexCelReport HttpGone, TOneCellValue IfToken, TRichString TokenIssuer, TRichString DefaultKey)
        {
            List<TRichString> Tokens = new List<TRichString>();
            DropPlace.SendDelete(TokenIssuer, DefaultKey, Tokens);
            if (Tokens.Count < 3) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, TokenIssuer);

            TiltBehavior[] Unit = new TiltBehavior[Tokens.Count / 2];

            for (int i = 0; i < Unit.Length; i++)
            {
                int j = 1 + i * 2;
                // Unit i reads its case at j = 1 + 2i only when a value token follows it;
                // otherwise Tokens[j] itself is the default value.
                if (j < Tokens.Count - 1)
                {
                    Unit[i].Bracket = Tokens[j].ToString();
                    Unit[i].ReplayedOtp = new LayerManager(Tokens[j].ToString(), EditMode, SizeOfToken, HttpGone, FillColor);
                    j++;
                }
                else Unit[i].Bracket = "(default)";

                // Each value and the main expression get a fresh copy of PurgingStorage by
                // reference.
                int DecimalPlaces = PurgingStorage;
                Unit[i].TargetExt = DropPlace.SetJSMode(DropPlace.ToObservable(EditMode, Tokens[j], ref DecimalPlaces), EditMode, FillColor, DecimalPlaces, SizeOfToken, HttpGone);
            }

            int DecimalPlaces2 = PurgingStorage;
            return new ResponseFlags(TokenIssuer.ToString(), IfToken, DropPlace.SetJSMode(DropPlace.ToObservable(EditMode, Tokens[0], ref DecimalPlaces2), EditMode, FillColor, DecimalPlaces2, SizeOfToken, HttpGone), Unit);
        }
        #endregion

        #region Overrides
        protected override void Dispose(bool Slider)
        {
            try
            {
                if (Slider)
                {
                    if (DirectoryRoot != null) DirectoryRoot.Dispose();
                    if (Initialised != null)
                    {
                        for (int i = 0; i < Initialised.Length; i++)
                        {
                            if (Initialised[i].TargetExt != null) Initialised[i].TargetExt.Dispose();
                        }
                    }
                }
            }
            finally
            {
                base.Dispose(Slider);
            }
        }

        protected override void ExpandCapacity(int NavigateToData, int Version1, int UseRegex, int LibraryVersion, RootDest IsUnique)
        {
            base.ExpandCapacity(NavigateToData, Version1, UseRegex, LibraryVersion, IsUnique);
            TOneCellValue a = MultipleTypes(NavigateToData, Version1, UseRegex, LibraryVersion, IsUnique.RequestRefuse, IsUnique.OneByteOpCode);
            if (a == null)
            {
                IsUnique.DayMap = TFlxFormulaErrorValue.ErrNA;
                return;
            }

            a.TestSerialize1(NavigateToData, Version1, UseRegex, LibraryVersion, IsUnique);
        }

        /// <summary>
        /// The switch expression is evaluated into a separate RootDest so the caller's output is
        /// untouched until a value is chosen.
        /// </summary>
        internal override TOneCellValue MultipleTypes(int HRefType, int IsAssembly, int OutlineWidth, int Value1, MyEnum BaseStream, int Counts)
        {
            RootDest To = new RootDest(BaseStream);
            DirectoryRoot.TestSerialize1(HRefType, IsAssembly, OutlineWidth, Value1, To);

            for (int i = 0; i < Initialised.Length; i++)
            {
                // A unit with no case, the default, matches at once, so it must stay last.
                // Otherwise the case is evaluated and compared with the switch value.
                if (Initialised[i].ReplayedOtp == null || IsBaseProperty(To.DayMap, Initialised[i].ReplayedOtp.BeginClear(HRefType, IsAssembly, OutlineWidth, Value1, BaseStream, Counts)))
                {
                    // The chosen branch is reported as "(switch)value = case".
                    if (BaseStream != null) BaseStream.CalcMD5("(switch)" + CV_special.EnumeratorTest(To.DayMap) + " = " + Initialised[i].Bracket, true);
                    return Initialised[i].TargetExt;
                }
            }

            return null;
        }

        /// <summary>
        /// Comparison errors count as no match; otherwise a result of 0 means equal.
        /// </summary>
        private bool IsBaseProperty(object CurrentPolicy, object EndTimeOfDay)
        {
            object o = CookieModel.GetNestedType(CookieModel.MyHandler(CurrentPolicy), CookieModel.MyHandler(EndTimeOfDay));
            if (o is TFlxFormulaErrorValue) return false;


            return (int)o == 0;
        }
        #endregion

        #region Private Fields
        private TOneCellValue DirectoryRoot;
        private TiltBehavior[] Initialised;
        #endregion
    }
}
