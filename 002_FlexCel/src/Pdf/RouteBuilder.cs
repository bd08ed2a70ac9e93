using System;
using System.Diagnostics;
using System.IO.Compression;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;
using FlexCel.Render;
using FlexCel.Pdf;
using System.Globalization;
using FlexCel.XlsAdapter;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Data;
using FlexCel.VersionControl;
using System.Xml.XPath;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Abstract base for a font written to PDF, built on the data shared through a FakeModel. It
    /// scales font metrics to the 1000-unit PDF scale. Matching writes the font descriptor
    /// dictionary and, when a subset is embedded, calls PeekTriggers to write the hashed font
    /// stream and its length. CheckIsFrozen splits text into runs at kerning pairs. WriteRowCount
    /// walks a fallback chain to find a font that has a given glyph. Subclasses supply the hash and
    /// the glyph encoding.
    /// </summary>
    internal abstract class RouteBuilder : BackingField
    {
        /// <summary>
        /// Taken from the FakeModel passed to the constructor, so every font built on the same
        /// FakeModel refers to the same objects.
        /// </summary>
        [FlexCel.Core.Borrower]
        protected Statement NiSource;
        [FlexCel.Core.Borrower]
        protected HashSet<int> CallbackSwitch;
        [FlexCel.Core.Borrower]
        protected FakeModel LastTicks;

        protected bool VimHost;

        protected TUIFontStyle TraceSwitch;

        protected RouteBuilder(TUIFont TotalHeight, int Quoting, bool UnsavedValue, bool Briefcase, FakeModel ActiveEvals, TUIFontStyle NamespaceName, EnumTypeExpr HeaderView) :
            base(TotalHeight, Quoting, Briefcase, HeaderView)
        {
            VimHost = UnsavedValue;
            LastTicks = ActiveEvals;
            NiSource = ActiveEvals.Scope;
            CallbackSwitch = ActiveEvals.InvalidScope;
            TypeLoaded = ActiveEvals.IsOpen;
            TraceSwitch = NamespaceName;
        }

        protected override TUIFontStyle HttpService
        {
            get
            {
                return TraceSwitch;
            }
        }

        public abstract byte[] HashSmall();

        public bool CurrentContext
        {
            get { return NiSource != null && NiSource.IsCount; }
        }

        public bool NumParams
        {
            get { return NiSource != null && NiSource.NewEndDate; }
        }


        protected string ComputeSum(bool Guilty, bool OnceOnly)
        {
            // The name starts with "/", and the style prefix is added only when both flags are
            // set; for example, bold italic gives "/ABGVBI+" followed by the name.
            string Res = "/";

            if (OnceOnly & Guilty)
            {
                Res += DownloadData();
            }

            Res += NotHandled.TestDistinctId(NiSource.People);
            return Res;
        }

        private string DownloadData()
        {
            // Each bold/italic combination gets its own prefix, so style variants of one font get
            // distinct names.
            if ((TraceSwitch & TUIFontStyle.Italic) != 0)
            {
                if ((TraceSwitch & TUIFontStyle.Bold) != 0)
                {
                    return "ABGVBI+";
                }
                return "ABGVAI+";
            }
            if ((TraceSwitch & TUIFontStyle.Bold) != 0)
            {
                return "ABGVAB+";
            }
            return "ABGVAA+";
        }

        protected abstract byte[] Deregister(string ViewEngines, int FastDecode, int IsRecurContext);

        /// <summary>
        /// Scales a value in font units to a 1000-unit scale, with DataSubtypeId as the divisor;
        /// for example, 1638 with 2048 gives 799.8.
        /// </summary>
        public override double PEVerify()
        {
            return NiSource.CurrentSchemas * 1000.0 / NiSource.DataSubtypeId;
        }
        public override double GetValueText()
        {
            return NiSource.EventBus * 1000.0 / NiSource.DataSubtypeId;
        }
        public override double GetChars()
        {
            return NiSource.Verifier * 1000.0 / NiSource.DataSubtypeId;
        }
        public override double OnInlineBranch()
        {
            return NiSource.DelegateToken * 1000.0 / NiSource.DataSubtypeId;
        }
        public override double SetImportAlias()
        {
            return NiSource.ListDatabases * 1000.0 / NiSource.DataSubtypeId;
        }
        public override double GetLines5()
        {
            return NiSource.NotRequired * 1000.0 / NiSource.DataSubtypeId;
        }
        public override double ClearNextWrite()
        {
            return NiSource.StringValue * 1000.0 / NiSource.DataSubtypeId;
        }

        protected void Matching(SimpleObjectC IsZero, int VaryBy, int CaretOpacity, int KeyUpdates, ArraySeq_bool LockObject, bool ExprClassName, bool Defines)
        {
            // At least one of the two font kinds is required, otherwise writing stops with a
            // font-not-supported error.
            if (!CurrentContext && !NumParams) PdfMessages.ThrowException(PdfErr.ErrFontNotSupported, CorObjectValue);

            // The dictionary is written between SetIsChecked for object VaryBy and the
            // TestBookmark that follows it.
            CV_fldattr.SetIsChecked(LockObject, IsZero, VaryBy);

            ReplayStorage.InferWithType(IsZero);
            ReplayStorage.CreateEventA(IsZero, TPdfToken.TypeName, TPdfToken.FontDescriptorName);
            ReplayStorage.ShowNodes(IsZero, TPdfToken.FontNameName, ComputeSum(ExprClassName, Defines));

            string BBox = TPdfTokens.GetString(TPdfToken.OpenArray) + NiSource.IndexCounters.MakePhoneCall(NiSource.DataSubtypeId) + TPdfTokens.GetString(TPdfToken.CloseArray);
            ReplayStorage.ShowNodes(IsZero, TPdfToken.FontBBoxName, BBox);

            // Metrics are scaled like PEVerify, then rounded to whole numbers.
            ReplayStorage.MultiLanguage(IsZero, TPdfToken.FontAscentName, (int)Math.Round(NiSource.EventBus * 1000.0 / NiSource.DataSubtypeId));
            ReplayStorage.MultiLanguage(IsZero, TPdfToken.FontDescentName, (int)Math.Round(NiSource.Verifier * 1000.0 / NiSource.DataSubtypeId));
            ReplayStorage.MultiLanguage(IsZero, TPdfToken.CapHeightName, (int)Math.Round(NiSource.FieldDirection * 1000.0 / NiSource.DataSubtypeId));
            ReplayStorage.ShowNodes(IsZero, TPdfToken.ItalicAngleName, OAuthProvider.OnErrorMessage(NiSource.OptionalInt));
            ReplayStorage.MultiLanguage(IsZero, TPdfToken.StemVName, 80);

            ReplayStorage.MultiLanguage(IsZero, TPdfToken.FlagsName, NiSource.ProcessedItems);

            if (ExprClassName)
            {
                // CurrentContext picks which of the two token names is used for the font file
                // reference.
                TPdfToken sub = CurrentContext ? TPdfToken.TT2Name : TPdfToken.TT0Name;
                ReplayStorage.ShowNodes(IsZero, sub, CV_fldattr.GetNextBatch(LastTicks.IgnoreProperty(IsZero, LockObject)));
                // The CIDSet reference to object CaretOpacity is written only for an embedded
                // subset.
                if (Defines) ReplayStorage.ShowNodes(IsZero, TPdfToken.CIDSetName, CV_fldattr.GetNextBatch(CaretOpacity));
            }

            ReplayStorage.ForwardEmail(IsZero);
            CV_fldattr.TestBookmark(IsZero);
            LastTicks.CtorNullUri(IsZero, LockObject, VimHost, ComputeSum(ExprClassName, Defines));

            // Objects CaretOpacity and KeyUpdates are written only when both flags are set,
            // matching the references written above.
            if (ExprClassName & Defines) PeekTriggers(IsZero, LockObject, CaretOpacity, KeyUpdates);
        }

        public void PeekTriggers(SimpleObjectC Issued, ArraySeq_bool MetaData, int YesterdayLower, int TargetKeyword)
        {
            // The hash is computed before the stream object is opened.
            byte[] hash = HashSmall();

            CV_fldattr.SetIsChecked(MetaData, Issued, YesterdayLower);
            FieldAccessor.HasAssembly(Issued, TargetKeyword , VimHost);

            // SnapshotTime is read before and after writing, and the difference is the byte count
            // written for the stream data.
            long sIni = Issued.SnapshotTime;
            bool old = Issued.CornerRadius;
            try
            {
                // CornerRadius is switched to VimHost only while the data is written, and restored
                // in finally even if writing throws.
                Issued.CornerRadius = VimHost;
                Issued.GetRuleSet(hash);
            }
            finally
            {
                Issued.CornerRadius = old;
            }
            long sFin = Issued.SnapshotTime;

            FieldAccessor.AddOnce(Issued);
            CV_fldattr.TestBookmark(Issued);

            CV_fldattr.SetIsChecked(MetaData, Issued, TargetKeyword);
            // The length is written as its own object TargetKeyword after the stream, since it is
            // only known once the data has been written.
            TableItem.FindModelType(Issued, (sFin - sIni).ToString(CultureInfo.InvariantCulture));

            CV_fldattr.TestBookmark(Issued);
        }

        public override BackingField WriteRowCount(int FoundAsset, int MaxLevel)
        {
            // Returns this font when it has glyph FoundAsset; otherwise it asks the next font in
            // the chain at level MaxLevel, with the level rising by one at each step, and returns
            // null when the chain ends.
            if (NiSource.AddNonceRow(FoundAsset))
                return this;

            BackingField next = GetYFromValue(MaxLevel);
            if (next != null) return next.WriteRowCount(FoundAsset, MaxLevel + 1);
            return null;
        }

        protected QuartzServer CheckIsFrozen(MyBehavior BlobEndpoint, int MacKey, int DbPath, bool MetaObject)
        {
            // Text is split at kerning pairs only when MetaObject is true and there is at least
            // one glyph; otherwise one run is made.
            if (MetaObject && DbPath > 0)
            {
                NiSource.ReadAsync();
                QuartzServer Res = new QuartzServer();
                int LastStart = 0;
                double LastLen = 0;

                int GlyphCode = NiSource.FindProcedure(BlobEndpoint.ExecuteImpl[MacKey], false, TypeLoaded, CallbackSwitch);
                int LastGlyphCode = 0;

                for (int i = 1; i < DbPath; i++)
                {
                    LastGlyphCode = GlyphCode;
                    GlyphCode = NiSource.FindProcedure(BlobEndpoint.ExecuteImpl[MacKey + i], false, TypeLoaded, CallbackSwitch);

                    // The width of the previous glyph is added to the current run.
                    LastLen += NiSource.Complete1(LastGlyphCode);

                    uint Diffg = RetryEx.TrimRight(LastGlyphCode, GlyphCode);
                    int w;
                    // A kerning entry for the pair (i-1, i) closes the run [LastStart, i) with its
                    // width and the scaled kerning. For example, with three glyphs and kerning
                    // between glyphs 1 and 2, the runs are [0,2) and [2,3).
                    if (NiSource.LastPaletteDir.TryGetValue(Diffg, out w))
                    {
                        Res.Children.Add(new CodeException(NotHandled.ForwardTo(Deregister(BlobEndpoint.ExecuteImpl, MacKey + LastStart, i - LastStart)), 0, 0, LastLen, w * 1000.0 / NiSource.DataSubtypeId, 0, 0));
                        LastStart = i;
                        LastLen = 0;
                    }
                }

                // The last glyph's width completes the final run, which has zero kerning.
                LastLen += NiSource.Complete1(GlyphCode);

                Res.Children.Add(new CodeException(NotHandled.ForwardTo(Deregister(BlobEndpoint.ExecuteImpl, MacKey + LastStart, DbPath - LastStart)), 0, 0, LastLen, 0, 0, 0));
                return Res;
            }

            return new QuartzServer(NotHandled.ForwardTo(Deregister(BlobEndpoint.ExecuteImpl, MacKey, DbPath)), LocalVariable(BlobEndpoint, MetaObject, MacKey, DbPath));
        }
    }
}
