/*
 * Holds three independent helpers. MongoFixture reads and writes an element carrying an autoPage
 * flag, a pages text and a list of rangeSet children, and passes range and rename operations to
 * each child. ParentModel creates a TaskCollection root on the first insert and forwards queries
 * to it. ErrorCodes loads a name-keyed table from a compressed embedded resource when the class is
 * first used, parses adj names into TShapeOption values and scales sizes by a fixed factor of
 * 0.216.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
        class MongoFixture
        {
            private string MdPrivate;
            private List<TrustLevel> Customer;
            private bool Postion;

            public MongoFixture()
            {
                Customer = new List<TrustLevel>();
            }
            /// <summary>
            /// Writes the same element MembersBuiltin reads: autoPage is always written, pages only
            /// when non-empty, and rangeSets with its count only when the list has entries.
            /// </summary>
            internal void TestMapBoolean(LazyInit _scale)
            {
                _scale.TestUnset("consolidation");

                _scale.IsFatRange("autoPage", Postion);
                if (!string.IsNullOrEmpty(MdPrivate)) _scale.HybridGcd(MdPrivate);

                if (Customer.Count > 0)
                {
                    _scale.TestUnset("rangeSets");
                    _scale.GetTitle("count", Customer.Count);
                    foreach (TrustLevel rangeSet in Customer) rangeSet.ForbiddenIfNot(_scale);
                    // Pairs with the rangeSets TestUnset; the final Unread pairs with
                    // consolidation.
                    _scale.Unread();
                }

                _scale.Unread();
            }

            internal void MembersBuiltin(ToplevelBlock _stuple)
            {
                // autoPage defaults to false when absent, and it is read before the TargetFolder
                // check, so it is kept either way.
                Postion = _stuple.UpdateSource("autoPage", false);

                // When TargetFolder is set, the element is advanced past and no children are read.
                if (_stuple.TargetFolder)
                {
                    _stuple.JRawValue();
                    return;
                }

                string _actualTag = _stuple.EvenSecondDate();
                if (!_stuple.JRawValue())
                    return;

                while (!_stuple.EndInit(_actualTag))
                {
                    switch (_stuple.ResolveAlias())
                    {
                        case "pages":
                            MdPrivate = _stuple.TestDoc();
                            break;
                        case "rangeSets":
                            Process2(_stuple);
                            break;
                        // Unknown children are consumed with TestDoc so that the loop keeps moving
                        // toward the end tag.
                        default:
                            _stuple.TestDoc();
                            break;
                    }
                }
            }

            private void Process2(ToplevelBlock _namests)
            {
                if (_namests.TargetFolder)
                {
                    _namests.JRawValue();
                    return;
                }

                string _tag = _namests.EvenSecondDate();
                if (!_namests.JRawValue())
                    return;

                while (!_namests.EndInit(_tag))
                {
                    string _clu = _namests.ResolveAlias();
                    switch (_clu)
                    {
                        case "rangeSet":
                            // Customer is never cleared here, so reading twice into one instance
                            // appends the second set of items to the first.
                            Customer.Add(TrustLevel.GetContentType(_namests));
                            break;
                        default:
                            _namests.TestDoc();
                            break;
                    }

                }
            }

            internal void BindProperty(FlexCel.Core.TXlsCellRange _keyImageSource, int _first_simplecoltype,
                int _documentSimpleTypeN, TwoSettings _commentType)
            {
                foreach (TrustLevel rangeSet in Customer)
                    rangeSet.ApplyWithAlpha(_keyImageSource, _first_simplecoltype, _documentSimpleTypeN, _commentType);
            }

            internal void ParsePart(FlexCel.Core.TXlsCellRange _to, int _from, int _delta, TwoSettings _originalIndex)
            {
                foreach (TrustLevel rangeSet in Customer) rangeSet.GetFullText(_to, _from, _delta, _originalIndex);
            }

            internal void Recycle(string _newname, string _dim1Name)
            {
                foreach (TrustLevel rangeSet in Customer) rangeSet.GetAppDomain(_newname, _dim1Name);
            }
        }
    /// <summary>
    /// Holds a TaskCollection root that stays null until the first VerifyString and is cleared by
    /// ListAllAsync.
    /// </summary>
    class ParentModel<T> where T: CommitInfo
    {
        TaskCollection<T> S2dLookupY;

        public void VerifyString(T TargetProperty)
        {
            if (S2dLookupY == null)
            {
                S2dLookupY = new TaskCollection<T>(TargetProperty);
                return;
            }

            // Insertion returns the root to use from now on, which may differ from the old one.
            S2dLookupY = S2dLookupY.VerifyNotRegex(TargetProperty);
        }

        public List<T> Magnitude(int InitHttpRequests, int NSFlags, out CommitInfo Flags)
        {
            // With nothing inserted, both the result and Flags are null.
            if (S2dLookupY == null)
            {
                Flags = null;
                return null;
            }

            return S2dLookupY.TypeForward3(InitHttpRequests, NSFlags, out Flags);
        }

        internal void ListAllAsync()
        {
            S2dLookupY = null;
        }

        internal void TestToJson(int LogInformationMinimal, int requestCount2, int locationInfoExtension, int HttpContext1, bool responseUtf8, Action<T> DoneNonStatic)
        {
            if (S2dLookupY == null) return;

            S2dLookupY.FindSeatType(LogInformationMinimal, requestCount2, locationInfoExtension, HttpContext1, responseUtf8, DoneNonStatic);
        }
    }

    internal static class ErrorCodes
    {
        /// <summary>
        /// Built on first use of the class; an exception while loading surfaces as
        /// TypeInitializationException.
        /// </summary>
        internal static Dictionary<string, ClassMap> BasicName = SetHotkey();

        private static Dictionary<string, ClassMap> SetHotkey()
        {
            Dictionary<string, ClassMap> customPresets = new Dictionary<string, ClassMap>();

            using (Stream Stream = SetInModule())
            using (ToplevelBlock preset = ToplevelBlock.ImportModule(Stream, false))
            {
                preset.OrderedKeys = "";
                preset.JRawValue();

                string _targetIdentifier = preset.EvenSecondDate();
                // The root element must have content; otherwise loading fails with ErrInternal.
                if (!preset.JRawValue()) FlxMessages.ThrowException(FlxErr.ErrInternal);
                Launchpad3 cmRD = new Launchpad3(preset);
                while (!preset.EndInit(_targetIdentifier))
                {
                    string _outerTagName = preset.ResolveAlias();

                    // A repeated tag replaces the earlier entry; one Launchpad3 serves all
                    // entries.
                    customPresets[_outerTagName] = cmRD.WriteLabelList(_outerTagName);
                }
            }
            return customPresets;
        }

        private static Stream SetInModule()
        {
            System.Reflection.Assembly _insAssembly = FlexCel.Core.MouseDevice.EvalException();
            // Disposing the returned GZipStream also disposes the resource stream inside it.
            return new System.IO.Compression.GZipStream(_insAssembly.GetManifestResourceStream("FlexCel.XlsAdapter.PresetShapes.xml.gz"), System.IO.Compression.CompressionMode.Decompress);
        }
        /// <summary>
        /// name must not be null, and its prefix is matched case-insensitively. adj gives
        /// adjustValue; adj1 to adj10 give adjustValue plus 0 to 9; adj0, adj11 or adjx return
        /// false with None. Because NumberStyles.Integer allows a sign and surrounding spaces,
        /// adj+5 gives adjustValue plus 4.
        /// </summary>
        internal static bool StartAt(string name, out TShapeOption inDataSourceOption)
        {
            inDataSourceOption = TShapeOption.None;

            if (!name.StartsWith("adj", StringComparison.OrdinalIgnoreCase)) return false;

            if (name.Length == 3) //adj
            {
                inDataSourceOption = TShapeOption.adjustValue;
                return true;
            }

            int adjN;
            if (!int.TryParse(name.Substring(3), NumberStyles.Integer, CultureInfo.InvariantCulture, out adjN))
                return false;

            if (adjN < 1 || adjN > 10) return false;

            // Relies on the ten adjust values being consecutive in TShapeOption.
            inDataSourceOption = TShapeOption.adjustValue + (adjN - 1);
            return true;
        }

        /// <summary>
        /// Applies the inverse of the 0.216 factor in AreNotEqual, with Convert.ToInt32 rounding
        /// half to even; e.g. 108 gives 500 and 10 gives 46.
        /// </summary>
        internal static int DispatchTo(int SContent, string breakString)
        {
            return Convert.ToInt32(SContent / 0.216);
        }

        /// <summary>
        /// Returns the scaled width and sets _outerHeight per shape, 10800 unless listed below.
        /// E.g. width 1000 gives 216, and width 200000 gives 43200, which is cut to 21600 unless
        /// SetFontStyle accepts the shape and the option is adjust2Value.
        /// </summary>
        internal static long AreNotEqual(TShapeOption TShapeOption, TShapeType _shape, double _width, out long _outerHeight)
        {
            _outerHeight = 10800;
            long _outerWidth = Convert.ToInt64(Math.Round(_width * 0.216));

            if (_outerWidth > 21600)
            {
                if (!TextAlignment.SetFontStyle(_shape) || TShapeOption != TShapeOption.adjust2Value)
                    _outerWidth = 21600;
            }

            switch (_shape)
            {
                case TShapeType.RoundRectangle:
                    _outerHeight = 3424;
                    break;

                case TShapeType.Parallelogram:
                case TShapeType.Trapezoid:
                case TShapeType.Hexagon:
                case TShapeType.Plus:
                case TShapeType.Can:
                case TShapeType.FlowChartMagneticDisk:
                case TShapeType.Trapezoid2007:
                    _outerHeight = 5400;
                    break;

                case TShapeType.FlowChartInputOutput:
                case TShapeType.FlowChartPreparation:
                case TShapeType.FlowChartManualOperation:
                    _outerHeight = 4320;
                    break;

                case TShapeType.Octagon:
                    _outerHeight = 6171;
                    break;

                case TShapeType.SmileyFace:
                    _outerHeight = 17400;
                    // Added after the cap, so a SmileyFace width can exceed 21600.
                    _outerWidth += 16515;
                    break;
            }

            return _outerWidth;
        }
    }
}
