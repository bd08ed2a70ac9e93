/*
 * Holds conditional-format value objects as parsed formulas, and ordered lists of them. Instance2
 * converts to and from the public TConditionalFormatValueObject by printing or parsing the formula
 * text. It can also turn its type plus a range's minimum, maximum and values into a numeric
 * threshold; SetAll computes and caches that result, and PaserBoolean reads it back later.
 * InputTypeIs keeps an ordered list of Instance2 that it copies, compares and hashes, and it fills
 * or reads that list from a TConditionalFormatValueList, optionally skipping leading entries.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using FlexCel.Core;
using FlexCel.Pdf;
using FlexCel.Render;
using System.Linq;

namespace FlexCel.XlsAdapter
{
    ///<summary>
    ///A conditional format value object, whose value is stored as a parsed formula.
    ///</summary>
    internal class Instance2
    {
        /// <summary>
        /// Carries the public object's GreaterThanOrEqual flag both ways.
        /// </summary>
        public bool ServiceUri;
        /// <summary>
        /// Kind of threshold; it decides in GetClassLayout whether the formula is evaluated or the
        /// minimum or maximum is used.
        /// </summary>
        public TCfvoType RemoveBraces;
        /// <summary>
        /// Parsed formula, null when no value string was given.
        /// </summary>
        public CodeMappings TcpPortCmd;
        public bool Mapper;

        /// <summary>
        /// Cached success and value of the last SetAll; they stay false and 0 until it runs.
        /// </summary>
        private bool MultiView;
        private double Division;

        public Instance2()
        {
        }

        /// <summary>
        /// Constructor that creates a Value from a formula.
        /// </summary>
        /// <param name="ValueString">Value string in the formula language. It accepts a single constant, or full continuos formulas.</param>
        public Instance2(ExcelFile xls, bool Function, TCfvoType ConfigDir, string ValueString, int FakeContainer,
            int KeyMaker, bool Studio)
        {
            ServiceUri = Function;
            RemoveBraces = ConfigDir;
            // Parses only a non-empty ValueString; otherwise TcpPortCmd stays null.
            RemoveFolder(xls, ValueString, FakeContainer, KeyMaker, Studio);
        }

        public Instance2(bool DynaVal, TCfvoType DataEdit, CodeMappings PortNum, bool MatchingRecord)
        {
            TcpPortCmd = PortNum;
            RemoveBraces = DataEdit;
            ServiceUri = DynaVal;
            Mapper = MatchingRecord;
        }

        public Instance2 ClassCleanup()
        {
            CodeMappings f = null;
            // The copy keeps the flags and type and gets the formula from TestEditRed, but not the
            // evaluation cached by SetAll.
            if (TcpPortCmd != null) f = TcpPortCmd.TestEditRed();

            return new Instance2(ServiceUri, RemoveBraces, f, Mapper);
        }
        public override bool Equals(object obj)
        {
            Instance2 v = obj as Instance2;
            if (v == null) return false;
            // Equality compares only the formula, ServiceUri and RemoveBraces; Mapper and the
            // cached evaluation are ignored, and GetHashCode hashes the same three fields.
            if (TcpPortCmd == null)
            {
                if (v.TcpPortCmd != null) return false;
            }
            else
            {
                if (v.TcpPortCmd == null) return false;
                if (!TcpPortCmd.Test1x0x0(v.TcpPortCmd)) return false;
            }
            return (v.ServiceUri == ServiceUri && v.RemoveBraces == RemoveBraces);
        }

        public override int GetHashCode()
        {
            return Executor.TestMapField(new object[] { TcpPortCmd, RemoveBraces, ServiceUri });
        }

        internal void RemoveFolder(ExcelFile xls, string ValueString, int XOffset, int YOffset, bool HasPrefix)
        {
            if (string.IsNullOrEmpty(ValueString)) return;
            string s = HasPrefix ? TFormulaMessages.TokenString(TFormulaToken.fmStartFormula) : ""; //we add = so "Power-up" is recognized as "=Power-up" and not as "Power -up".

            // Parses against the active sheet; the offsets go to CallFunction, and Mapper records
            // what Unmap2 reports on the finished formula.
            FlexCel.Core.LinqToMongo p = new FlexCel.Core.LinqToMongo(xls, xls.ActiveSheet, true, s + ValueString, true, true);
            if (HasPrefix) p.EscapesQuotes(null);
            p.SemErr();
            p.CallFunction(XOffset, YOffset);
            p.SerializeUTC();
            TcpPortCmd = p.HasReaders();
            Mapper = TypeSpecTable.Unmap2(TcpPortCmd, false);
        }

        internal string GetTypeSpec(NLogApiMerger Invoked, bool Quality)
        {
            // No formula prints as an empty string.
            if (TcpPortCmd == null) return "";

            return EnumType.HandleResize(TcpPortCmd, 0, 0, Invoked, Invoked.EventSourcing, FlxConsts.Max_FormulaStringConstant,
                Quality, true, false, false, LateBoundCtor.DatabaseName);
        }


        internal TConditionalFormatValueObject AddHorzJoin(NLogApiMerger Caching)
        {
            return new TConditionalFormatValueObject(ServiceUri, RemoveBraces, GetTypeSpec(Caching, false));
        }


        internal static Instance2 OnTextCopied(ExcelFile xls, TConditionalFormatValueObject v)
        {
            // Reverses AddHorzJoin: the text is parsed with zero offsets and no start token
            // prepended.
            return new Instance2(xls, v.GreaterThanOrEqual, v.VoType, v.Value, 0, 0, false);
        }

        internal void SetAll(FlexCel.Core.ExcelFile MaxDistance, int MaxLines, double IndentCaseBody, double TranslationKey, List<double> CurrentPalette)
        {
            MultiView = GetClassLayout(MaxDistance, MaxLines, IndentCaseBody, TranslationKey, CurrentPalette, out Division);
        }

        private bool GetClassLayout(FlexCel.Core.ExcelFile IsSparse, int StringB, double Twitter, double ActionMethod, List<double> Mapped1, out double PhotoId)
        {
            PhotoId = 0;
            double n;

            // Twitter and ActionMethod are the range's minimum and maximum; false means no
            // threshold could be derived.
            switch (RemoveBraces)
            {
                case TCfvoType.Num:
                    return LoadType(IsSparse, StringB, 0, 0, out PhotoId);

                case TCfvoType.Percent:
                    if (!LoadType(IsSparse, StringB, 0, 0, out n)) return false;
                    if (n < 0 || n > 100) return false;
                    // E.g. minimum 10, maximum 30 and 25 percent give 10 + 20 * 25 / 100 = 15.
                    PhotoId = Twitter + (ActionMethod - Twitter) * n / 100;
                    return true;

                case TCfvoType.Max:
                    PhotoId = ActionMethod;
                    return true;

                case TCfvoType.Min:
                    PhotoId = Twitter;
                    return true;

                case TCfvoType.Formula:
                    return LoadType(IsSparse, StringB, 0, 0, out PhotoId);

                case TCfvoType.Percentile:
                    if (!LoadType(IsSparse, StringB, 0, 0, out n)) return false;
                    if (n < 0 || n > 100) return false;
                    if (Mapped1.Count < 1) return false;
                    // Interpolates between neighbouring positions of Mapped1 taken as the ordered
                    // values: 5 values at 30 percent give index 1.2, so 0.8 of Mapped1[1] plus 0.2
                    // of Mapped1[2]; 100 percent gives exactly index 4.
                    double i_double = (Mapped1.Count - 1) * n / 100;
                    int i = (int)i_double;
                    if (i == i_double)
                    {
                        PhotoId = Mapped1[i];
                        return true;
                    }

                    int i1 = i + 1;
                    if (i1 >= Mapped1.Count)
                    {
                        PhotoId = Mapped1[i];
                        return true;
                    }
                    PhotoId = Mapped1[i] * (i1 - i_double) + Mapped1[i1] * (i_double - i);
                    return true;

                case TCfvoType.AutoMin:
                    // Pins the bound at zero unless the data go below it: a minimum of 5 gives 0,
                    // while -3 gives -3.
                    PhotoId = Math.Min(0, Twitter);
                    return true;

                case TCfvoType.AutoMax:
                    PhotoId = Math.Max(0, ActionMethod);
                    return true;

                default:
                    return false;
            }
        }

        private bool LoadType(FlexCel.Core.ExcelFile StartCalled, int IntoVariable, int CustomType, int FollowUpDays, out double SmtpServer)
        {
            // A missing formula counts as 0 and success.
            if (TcpPortCmd == null)
            {
                SmtpServer = 0;
                return true;
            }

            double FieldJavaName;
            FlexCel.Core.Purchase ExecutionPath = new FlexCel.Core.Purchase(StartCalled, IntoVariable, 0, 0, 0, 0, CustomType, FollowUpDays, true);
            // Evaluated with the offsets passed in (0, 0 from GetClassLayout); an empty result is
            // also 0 and success, but a non-numeric one is 0 and failure.
            object SmtpPort = MockData.MixinImportant(TcpPortCmd, ExecutionPath);
            if (SmtpPort == null)
            {
                SmtpServer = 0;
                return true;
            }

            if (!FlxUtils.IsValType(SmtpPort, out FieldJavaName))
            {
                SmtpServer = 0;
                return false;
            }

            SmtpServer = FieldJavaName;
            return true;
        }

        internal bool PaserBoolean(out double Property3)
        {
            Property3 = Division;
            return MultiView;
        }
    }

    /// <summary>
    /// Ordered list of value objects; order matters to Equals and to the start index of
    /// ReplyTryAgain.
    /// </summary>
    internal class InputTypeIs
    {
        readonly List<Instance2> DayOfYear = new List<Instance2>();
        public int SnapshotAge
        {
            get { return DayOfYear.Count; }
        }

        public InputTypeIs TestRoundtrip(FooLayout JobStoreType)
        {
            InputTypeIs q = new InputTypeIs();
            for (int i = 0; i < DayOfYear.Count; i++)
            {
                // Each entry is copied through ClassCleanup, and the copy's formula, if any, is
                // passed to TypeSpecTable.InitializeTest with JobStoreType.
                q.InstallPackage(DayOfYear[i].ClassCleanup());
                if (q[i].TcpPortCmd != null) TypeSpecTable.InitializeTest(q[i].TcpPortCmd, JobStoreType);
            }

            return q;
        }

        public override bool Equals(object obj)
        {
            InputTypeIs v = obj as InputTypeIs;
            if (v == null) return false;
            // Equal only with the same count and pairwise equal entries in the same order.
            if (v.SnapshotAge != SnapshotAge) return false;
            for (int i = 0; i < v.SnapshotAge; i++)
            {
                if (!object.Equals(DayOfYear[i], v.DayOfYear[i])) return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            // The hash is based on the list contents that Equals compares, so two equal lists
            // give the same hash.
            unchecked
            {
                int Result = SnapshotAge;
                foreach (Instance2 v in DayOfYear)
                {
                    Result = Result * 31 + v.RemoveBraces.GetHashCode() * 2 + (v.ServiceUri ? 1 : 0);
                }
                return Result;
            }
        }

        public void InstallPackage(Instance2 CursorID)
        {
            // Nulls are dropped, so indexes stay dense and Equals and GetHashCode never meet a
            // null.
            if (CursorID == null) return;
            DayOfYear.Add(CursorID);
        }

        public Instance2 this[int RightMost]
        {
            get { return DayOfYear[RightMost]; }
        }

        public void GetLeaseId(InputTypeIs MaxDocuments)
        {
            if (MaxDocuments == null || MaxDocuments.DayOfYear == null) return;
            // Replaces the contents with the other list's entries; the Instance2 objects are
            // shared, not copied, so a change to one shows in both lists.
            DayOfYear.Clear();
            for (int i = 0; i < MaxDocuments.SnapshotAge; i++)
            {
                DayOfYear.Add(MaxDocuments.DayOfYear[i]);
            }

        }

        internal void ReplyTryAgain(NLogApiMerger LivePreview, TConditionalFormatValueList HttpPort, int ConfigManager)
        {
            // The output is always cleared; entries before index ConfigManager are skipped, so
            // starting at or past SnapshotAge leaves it empty.
            HttpPort.Clear();
            for (int i = ConfigManager; i < SnapshotAge; i++)
            {
                HttpPort.Add(DayOfYear[i].AddHorzJoin(LivePreview));
            }
        }

        internal void TrimEnd(ExcelFile VirtualPaths, TConditionalFormatValueList ChildRules, bool IdProperty)
        {
            if (ChildRules == null) return;
            // True replaces the list and false appends to it; a null ChildRules leaves it
            // untouched either way.
            if (IdProperty) DayOfYear.Clear();

            for (int i = 0; i < ChildRules.Count; i++)
            {
                DayOfYear.Add(Instance2.OnTextCopied(VirtualPaths, ChildRules[i]));
            }
        }
    }
}
