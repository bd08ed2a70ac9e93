/*
 * Bubble chart series object for a DataReportBase that adds two flags and an optional
 * AssignableExpr. BeginMethod copies this state into another BaseDto, which Encrypt and
 * CreateAnchor use to make duplicates or blank instances. WriteAttribute packs the flags into
 * ChartSeriesOptions, and TestNestedOr reads them back. PageLeft turns HTBOTTOMRIGHT into a
 * ChartBubbleSeries, and FindAllUsers rebuilds it from one. The DeleteProject, ReadMaxKey,
 * FlushAsync, ResetNotebook, Intersects and ListTables overrides run the base step first, then
 * pass the same arguments on to HTBOTTOMRIGHT when it is set.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <exclude/>
    internal class BaseDto: DataReportBase
    {
        internal bool TypeDict;
        internal AssignableExpr HTBOTTOMRIGHT;
        internal bool PrefixText;

        public override void BeginMethod(AbsFixture InnerRoot)
        {
            base.BeginMethod(InnerRoot);
            // The cast throws InvalidCastException if the target is not a BaseDto; CreateAnchor
            // and Encrypt supply one.
            BaseDto TeamDetails = (BaseDto)InnerRoot;
            TeamDetails.TypeDict = TypeDict;
            if (this.HTBOTTOMRIGHT != null)
            {
                // The target receives the result of ReadLongString instead of the same reference;
                // when this field is null the target's value is left unchanged.
                TeamDetails.HTBOTTOMRIGHT = HTBOTTOMRIGHT.ReadLongString();
            }
            TeamDetails.PrefixText = PrefixText;
        }


        public BaseDto Encrypt()
        {
            BaseDto TeamDetails = new BaseDto();
            // Running BeginMethod on a fresh instance fills it with the base state plus TypeDict,
            // PrefixText and HTBOTTOMRIGHT.
            BeginMethod(TeamDetails);
            return TeamDetails;
        }


        public override AbsFixture CreateAnchor()
        {
            return new BaseDto();
        }

        protected override ChartSeriesOptions WriteAttribute()
        {
            // TypeDict goes to BindNull and PrefixText is the second ChartSeriesMiscOptions
            // argument; TestNestedOr restores them from FillOptions.InvertNegativeValues and
            // MiscOptions.Bubbles3D.
            return ChartSeriesOptions.FillDictionary(-1, BindNull(this.AbandonMessage, TypeDict), this.CreateKeyInput(this.AbandonMessage), null, null, new ChartSeriesMiscOptions(false, PrefixText, false), true);
        }

        protected override void TestNestedOr(ChartSeriesOptions CloseCount)
        {
            base.TestNestedOr(CloseCount);
            // Each flag keeps its current value when its option group is null.
            if (CloseCount.FillOptions != null)
            {
                this.TypeDict = CloseCount.FillOptions.InvertNegativeValues;
            }
            if (CloseCount.MiscOptions != null)
            {
                this.PrefixText = CloseCount.MiscOptions.Bubbles3D;
            }
        }

        protected override bool PromptToDelete()
        {
            return false;
        }

        protected override void FindWord1(bool IsFaulted)
        {
            return;
        }

        public override ChartBubbleSeries PageLeft(ExcelFile DataUnitType, MasterWithList FileID, int CompareToValue, bool AsOfUtc, bool IsSerializable, ProductsModule TargetObject, bool TypeInstance)
        {
            ChartBubbleSeries Ulmod = new ChartBubbleSeries();
            // With no HTBOTTOMRIGHT the series is returned empty.
            if (this.HTBOTTOMRIGHT != null)
            {
                // DataDefinition is only touched when AsOfUtc is set and a Tablename exists; a
                // false PollDelay clears it to null.
                if (AsOfUtc && this.HTBOTTOMRIGHT.Tablename != null)
                {
                    if (this.HTBOTTOMRIGHT.PollDelay)
                    {
                        Ulmod.DataDefinition = AddReference(this.HTBOTTOMRIGHT.Tablename.Anchor, FileID, TargetObject);
                    }
                    else
                    {
                        Ulmod.DataDefinition = null;
                    }
                }
                if (IsSerializable)
                {
                    string[] UUDP;
                    bool SelectAggregate;
                    // UUDP and SelectAggregate are discarded, and MergeIdentical starts false with
                    // its updated value ignored.
                    bool MergeIdentical = false;
                    Ulmod.DataValues = Scanline.AssignTest(this.HTBOTTOMRIGHT, DataUnitType, CompareToValue, true, out UUDP, ref MergeIdentical, TypeInstance, out SelectAggregate);
                }
            }

            return Ulmod;
        }


        public void FindAllUsers(ExcelFile InterestedIn, int MyChild, ChartBubbleSeries GuidValue)
        {
            // Replaces HTBOTTOMRIGHT using the series' definition and values, the reverse
            // direction of PageLeft.
            this.HTBOTTOMRIGHT = Scanline.SkipWhiteSpace(InterestedIn, MyChild, GuidValue.DataDefinition, GuidValue.DataValues, null);
        }
        internal override void DeleteProject(TXlsCellRange Optimisation, int ShowError, int TestClient, MvxImageCache NormalizedUri)
        {
            base.DeleteProject(Optimisation, ShowError, TestClient, NormalizedUri);

            if (this.HTBOTTOMRIGHT != null)
            {
                this.HTBOTTOMRIGHT.ThirdAction(Optimisation, ShowError, TestClient, NormalizedUri);
            }
        }
        internal override void ReadMaxKey(TXlsCellRange OnMissing, int PrimalityTest, int AnythingElse, MvxImageCache BeginCount)
        {
            base.ReadMaxKey(OnMissing, PrimalityTest, AnythingElse, BeginCount);

            if (this.HTBOTTOMRIGHT != null)
            {
                this.HTBOTTOMRIGHT.Log4JXmlTest(OnMissing, PrimalityTest, AnythingElse, BeginCount);
            }
        }
        internal override void FlushAsync(string SpaRoom1, string MojeIme)
        {
            base.FlushAsync(SpaRoom1, MojeIme);
            if (this.HTBOTTOMRIGHT != null)
            {
                this.HTBOTTOMRIGHT.GetBookmark(SpaRoom1, MojeIme);
            }
        }
        internal override void ResetNotebook(MvxImageCache SourceFooValue)
        {
            base.ResetNotebook(SourceFooValue);

            if (this.HTBOTTOMRIGHT != null)
            {
                this.HTBOTTOMRIGHT.EditableTail(SourceFooValue);
            }
        }
        internal override void Intersects()
        {
            base.Intersects();
            if (this.HTBOTTOMRIGHT != null)
            {
                this.HTBOTTOMRIGHT.AddTarget();
            }
        }
        internal override void ListTables(int FlowDirection, int EventFilter, MvxImageCache CreatingStream)
        {
            base.ListTables(FlowDirection, EventFilter, CreatingStream);
            if (this.HTBOTTOMRIGHT != null)
            {
                this.HTBOTTOMRIGHT.PutCodePage(FlowDirection, EventFilter, CreatingStream);
            }
        }
        internal override bool AddData()
        {
            if (base.AddData())
            {
                return true;
            }
            // Short-circuit evaluation means PathCulture is not called when the base already
            // returned true, nor when HTBOTTOMRIGHT is null.
            if (this.HTBOTTOMRIGHT != null && this.HTBOTTOMRIGHT.PathCulture())
            {
                return true;
            }

            return false;
        }
    }
}
