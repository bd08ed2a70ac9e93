/*
 * Adds a marker setting and a smoothed-line flag to the error bars and trendline kept by
 * SimpleTrigger. These values move in three ways: into another series by TestEditHue2, out to
 * FlexCel.Core.ChartSeriesOptions by ShouldBeSameAs, and back in by Open16.
 */
namespace FlexCel.XlsAdapter
{
        internal class PlainScript : SimpleTrigger
        {
            #region Variables
            internal DeviceRequest Markers;
            internal bool SmoothedLines;

            // The chart writer's (TXlsxChartWriter.RunUpdate) names: marker and smooth of a line series.
            internal ref DeviceRequest udce672148de94dbe882a637987d849d9 => ref Markers;
            internal ref bool b0aea36ff44294f6f9e1c15b4a435ac0e => ref SmoothedLines;
            #endregion

            #region Methods

            /// <summary>
            /// Runs the base copy first, then this class's fields. The target must really be a
            /// PlainScript or the cast throws. When Markers is null the target's Markers is left as
            /// it was, not cleared.
            /// </summary>
            public override void TestEditHue2(TXlsxChartSeries target)
            {
                base.TestEditHue2(target);
                PlainScript dest = ((PlainScript)target);
                if (Markers != null)
                    dest.Markers = Markers.SetSetting();
                dest.SmoothedLines = SmoothedLines;
            }

            /// <summary>
            /// Returns a new PlainScript filled through TestEditHue2, so the copy carries the
            /// base-class fields as well as Markers and SmoothedLines.
            /// </summary>
            public PlainScript EnumToString()
            {
                PlainScript result = new PlainScript();
                this.TestEditHue2(result);
                return result;
            }


            public override TXlsxChartSeries CreateNodes()
            {
                return new PlainScript();
            }


            /// <summary>
            /// SmoothedLines travels in the misc options; its two other flags are always false
            /// here.
            /// </summary>
            protected override FlexCel.Core.ChartSeriesOptions ShouldBeSameAs()
            {
                return FlexCel.Core.ChartSeriesOptions.BinaryRead(-1, AddTaskAsync(SpPr, false), GetTargetUrl(SpPr), null, ProcessNext
                    (Markers),
                    new FlexCel.Core.ChartSeriesMiscOptions(SmoothedLines, false, false), true);

            }

            /// <summary>
            /// SmoothedLines changes only when the options carry misc options; otherwise it keeps
            /// its earlier value.
            /// </summary>
            protected override void Open16(FlexCel.Core.ChartSeriesOptions options)
            {
                base.Open16(options);
                OpenIdButton.TestSort(options, ref Markers);

                if (options.MiscOptions != null)
                {
                    SmoothedLines = options.MiscOptions.SmoothedLines;
                }
            }

            /// <summary>
            /// The base class reads and writes the smoothing flag only through this pair.
            /// </summary>
            protected override bool GetContent()
            {
                return SmoothedLines;
            }

            protected override void SetLastEpoch(bool value)
            {
               SmoothedLines = value;
            }
            #endregion
        }
    }
