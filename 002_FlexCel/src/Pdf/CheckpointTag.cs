/*
 * Abstract font entry backed by loaded font data (a TextAnchorNode taken from a shared
 * CustomerDTO), whose metrics it converts to 1000-unit values by dividing by KeyValue. EmptyUrl
 * writes the font descriptor dictionary and, when the file is included and overrides are enabled,
 * ForwardTo writes the bytes from Open16 as a stream with a separate length object. WriteFile
 * follows the PoolFiber chain from the base class until it finds an entry whose font data accepts
 * a given value. NoSemiColon3 breaks a character range into runs wherever the font's pair table
 * has an entry, and records each run's width and adjustment.
 */
using System;
using FlexCel.Core;
using System.Collections.Generic;
using System.Globalization;

namespace FlexCel.Pdf
{
    internal abstract class CheckpointTag : AffectedEntity
    {
        /// <summary>
        /// Font data taken from the CustomerDTO. Every metric accessor and descriptor value divides
        /// by its KeyValue.
        /// </summary>
        [Borrower]
        protected TextAnchorNode GenderLabel;
        /// <summary>
        /// Set passed to GetJobNames each time a character is mapped in NoSemiColon3.
        /// </summary>
        [Borrower]
        protected HashSet<int> RequestTimeout;
        [Borrower]
        protected CustomerDTO RouteTries;
        /// <summary>
        /// Passed to ImportSpan and MakeSingular, and set as the writer's Wrapper value while
        /// stream bytes are written.
        /// </summary>
        protected bool MongoDefault;
        /// <summary>
        /// Style given to the constructor. It is returned as NewRangeStart and chooses the name
        /// prefix in TriggersFired.
        /// </summary>
        protected TUIFontStyle PixelDepth;
        public abstract byte[] Open16();
        protected abstract byte[] AllHeaderKeys(string IsRemoveOn, int IsoDateUtc, int HandlerDef);
        protected override TUIFontStyle NewRangeStart { get { return PixelDepth; } }
        /// <summary>
        /// Both flags read false when there is no font data, and EmptyUrl throws unless at least
        /// one of them is true.
        /// </summary>
        public bool NumberToLimit { get { return GenderLabel != null && GenderLabel.ArrayIndex; } }
        public bool FormattingType { get { return GenderLabel != null && GenderLabel.Discount; } }
        protected CheckpointTag(TUIFont AllowedMethods, int AlphaBlending, bool Resident, bool ExpectedTag, CustomerDTO FaultedMessage, TUIFontStyle HandlerType, PoolFiber CountChanged)
            : base(AllowedMethods, AlphaBlending, ExpectedTag, CountChanged)
        {
            MongoDefault = Resident;
            RouteTries = FaultedMessage;
            GenderLabel = FaultedMessage.TransactionId;
            RequestTimeout = FaultedMessage.TextBoxes;
            Deserializers = FaultedMessage.Verbatim;
            PixelDepth = HandlerType;
        }

        /// <summary>
        /// Builds "/" plus the name from LoadClass, and inserts a style prefix only when both flags
        /// are true. With bold only, the prefix is "ABGVAB+".
        /// </summary>
        protected string AddEntities(bool UserID, bool BaseReader)
        {
            string Response = "/";
            if (BaseReader & UserID) Response += TriggersFired();

            Response += PropertyKey.LoadClass(GenderLabel.CultureName);
            return Response;
        }

        private string TriggersFired()
        {
            if ((PixelDepth & TUIFontStyle.Italic) != 0)
            {
                if ((PixelDepth & TUIFontStyle.Bold) != 0) return "ABGVBI+";
                return "ABGVAI+";
            }
            if ((PixelDepth & TUIFontStyle.Bold) != 0) return "ABGVAB+";
            return "ABGVAA+";
        }

        /// <summary>
        /// Converts font units to 1000 per unit of KeyValue: StrokeShape 1024 with KeyValue 2048
        /// gives 500.
        /// </summary>
        public override double CommitMany() { return GenderLabel.StrokeShape * 1000.0 / GenderLabel.KeyValue; }
        public override double RedirectAction() { return GenderLabel.Quotes * 1000.0 / GenderLabel.KeyValue; }
        public override double TestAsBsonNull() { return GenderLabel.AverageRating * 1000.0 / GenderLabel.KeyValue; }
        public override double NameToCode() { return GenderLabel.MetaWriteRole * 1000.0 / GenderLabel.KeyValue; }
        public override double AddWidget() { return GenderLabel.AssemblyId * 1000.0 / GenderLabel.KeyValue; }
        public override double Orientation() { return GenderLabel.CurrentTab * 1000.0 / GenderLabel.KeyValue; }
        public override double CreateQuery() { return GenderLabel.AsRegex * 1000.0 / GenderLabel.KeyValue; }

        /// <summary>
        /// Opens object CrossStreet and writes the descriptor entries in order. When FileFound is
        /// set, it adds a file reference to the object from RunCommandAs, and with HasOverrides
        /// also a CIDSet reference to UpdateObject. It then closes the object and lets RouteTries
        /// write its own data. With both flags set, ForwardTo writes the stream at UpdateObject and
        /// its length at Arbiters.
        /// </summary>
        protected void EmptyUrl(AbstractParser IntroSent, int CrossStreet, int UpdateObject, int Arbiters, LayerActions IsCSSHack, bool FileFound, bool HasOverrides)
        {
            if (!NumberToLimit && !FormattingType) PdfMessages.ThrowException(PdfErr.ErrFontNotSupported, FormKey);

            Refund.EndBreakLease(IsCSSHack, IntroSent, CrossStreet);
            NamingStyle.GetPort(IntroSent);
            NamingStyle.GetBlobStorage(IntroSent, TPdfToken.TypeName, TPdfToken.FontDescriptorName);
            NamingStyle.WriteName(IntroSent, TPdfToken.FontNameName, AddEntities(FileFound, HasOverrides));

            string FontBBox2 = CommandBinder.GetAccessToken(TPdfToken.OpenArray) + GenderLabel.ViewData.TraceDataTests(GenderLabel.KeyValue) + CommandBinder.GetAccessToken(TPdfToken.CloseArray);
            NamingStyle.WriteName(IntroSent, TPdfToken.FontBBoxName, FontBBox2);

            // Rounded after scaling: Quotes 1854 with KeyValue 2048 gives 905.27, which is written
            // as 905.
            NamingStyle.CreateTypeface(IntroSent, TPdfToken.FontAscentName, (int)System.Math.Round(1000.0 * GenderLabel.Quotes / GenderLabel.KeyValue));
            NamingStyle.CreateTypeface(IntroSent, TPdfToken.FontDescentName, (int)System.Math.Round(1000.0 * GenderLabel.AverageRating / GenderLabel.KeyValue));
            NamingStyle.CreateTypeface(IntroSent, TPdfToken.CapHeightName, (int)System.Math.Round(1000.0 * GenderLabel.OrderType / GenderLabel.KeyValue));

            NamingStyle.WriteName(IntroSent, TPdfToken.ItalicAngleName, PInvoke.GetMethodInfo(GenderLabel.IsListCreated));

            NamingStyle.CreateTypeface(IntroSent, TPdfToken.StemVName, 80); //StemV is the average stem width in an horizontal stem; a fixed valid value is used.
            NamingStyle.CreateTypeface(IntroSent, TPdfToken.FlagsName, GenderLabel.HasNext);
            if (FileFound)
            {
                // NumberToLimit selects which of two key tokens names the font file reference.
                TPdfToken Byte = (TPdfToken)(NumberToLimit ? 155 : 154);
                NamingStyle.WriteName(IntroSent, Byte, Refund.Selector(RouteTries.RunCommandAs(IntroSent, IsCSSHack)));

                if (HasOverrides) NamingStyle.WriteName(IntroSent, TPdfToken.CIDSetName, Refund.Selector(UpdateObject));
            }
            NamingStyle.AddParameter(IntroSent);

            Refund.SpeedTest(IntroSent);
            RouteTries.ImportSpan(IntroSent, IsCSSHack, MongoDefault, AddEntities(FileFound, HasOverrides));

            if (FileFound & HasOverrides) ForwardTo(IntroSent, IsCSSHack, UpdateObject, Arbiters);
        }

        /// <summary>
        /// The stream's byte count is known only after writing, so it is taken from the difference
        /// in OnFailure before and after, and written as a separate object AssetsDir after the
        /// stream closes. The finally block restores the caller's Wrapper even if writing throws.
        /// </summary>
        public void ForwardTo(AbstractParser DrawFrame, LayerActions HasOperators, int AccessorFirst, int AssetsDir)
        {
            byte[] BlowsOffAll = Open16();
            Refund.EndBreakLease(HasOperators, DrawFrame, AccessorFirst);

            TwitterStream.MakeSingular(DrawFrame, AssetsDir, MongoDefault);
            long Left3 = DrawFrame.OnFailure;
            bool Dély = DrawFrame.Wrapper;
            try
            {
                DrawFrame.Wrapper = MongoDefault;
                DrawFrame.GetPredicate(BlowsOffAll);
            }
            finally
            {
                DrawFrame.Wrapper = Dély;
            }
            long Écouteurs8 = DrawFrame.OnFailure;
            TwitterStream.SetFullName(DrawFrame);
            Refund.SpeedTest(DrawFrame);

            Refund.EndBreakLease(HasOperators, DrawFrame, AssetsDir);
            ChaserCaughtUp.EmitDispose(DrawFrame, (Écouteurs8 - Left3).ToString(CultureInfo.InvariantCulture));
            Refund.SpeedTest(DrawFrame);
        }

        /// <summary>
        /// Returns this when the font data accepts IdConvention. Otherwise it asks the entry at
        /// level Caching and goes on with Caching + 1, and returns null once Start2 has nothing
        /// more.
        /// </summary>
        public override AffectedEntity WriteFile(int IdConvention, int Caching)
        {
            if (GenderLabel.GetTokenSecret(IdConvention)) return this;

            AffectedEntity Taxing = Start2(Caching);
            if (Taxing != null) return Taxing.WriteFile(IdConvention, Caching + 1);
            return null;
        }

        /// <summary>
        /// With IsWrapper set and a positive count, each run closes when the pair of adjacent
        /// glyphs is found in Acquired, and the run stores its accumulated width and the scaled
        /// pair value. For three characters with a pair only between 1 and 2, the runs are
        /// characters 0–1 and then 2, and the last run always gets a zero adjustment. Otherwise a
        /// single run gets its width from StopEditing.
        /// </summary>
        protected CSharp542 NoSemiColon3(TokenRegistry AbsolutePath, int InpcProperty, int NewScreenshot, bool IsWrapper)
        {
            if (IsWrapper && NewScreenshot > 0)
            {
                GenderLabel.TestMinLocal();

                CSharp542 CrInput = new CSharp542();
                int Run = 0;
                double Subscriptions3 = 0;


                int Dispatching4 = GenderLabel.GetJobNames(AbsolutePath.Hypothesis[InpcProperty], false, Deserializers, RequestTimeout);

                int Disposables4 = 0;

                for (int i = 1; i < NewScreenshot; i++)
                {
                    Disposables4 = Dispatching4;
                    Dispatching4 = GenderLabel.GetJobNames(AbsolutePath.Hypothesis[InpcProperty + i], false, Deserializers, RequestTimeout);
                    // Adds the width of the previous glyph, so each run's width covers exactly its
                    // own characters.
                    Subscriptions3 += GenderLabel.QueryCommits(Disposables4);

                    uint Disposable2 = ValueSet.SetModuleProps(Disposables4, Dispatching4);
                    int Descriptor;
                    if (GenderLabel.Acquired.TryGetValue(Disposable2, out Descriptor))
                    {
                        CrInput.CustomPath.Add(new LogDelegate(PropertyKey.VerifyNotRegex(AllHeaderKeys(AbsolutePath.Hypothesis, InpcProperty + Run, i - Run)), 0.0, 0.0, Subscriptions3, Descriptor * 1000.0 / GenderLabel.KeyValue, 0.0, 0.0));
                        Run = i;
                        Subscriptions3 = 0;
                    }
                }

                // The last glyph is added after the loop because the loop adds only previous
                // glyphs.
                Subscriptions3 += GenderLabel.QueryCommits(Dispatching4);

                CrInput.CustomPath.Add(new LogDelegate(PropertyKey.VerifyNotRegex(AllHeaderKeys(AbsolutePath.Hypothesis, InpcProperty + Run, NewScreenshot - Run)), 0.0, 0.0, Subscriptions3, 0, 0.0, 0.0));
                return CrInput;
            }

            return new CSharp542(PropertyKey.VerifyNotRegex(AllHeaderKeys(AbsolutePath.Hypothesis, InpcProperty, NewScreenshot)), StopEditing(AbsolutePath, IsWrapper, InpcProperty, NewScreenshot));
        }
    }
}
