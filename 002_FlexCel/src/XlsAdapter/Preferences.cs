/*
 * Declares the abstract members a subclass must supply, several of which take a cell range, a
 * RenderStatus or a HorzJoinRec. The optional members get default bodies that do nothing or return
 * 0, false, null or AzureADClaims.AllVisualLines. CurrentBundle links an instance to one
 * SetUpFixture.
 */
namespace FlexCel.XlsAdapter
{
    internal abstract class Preferences
    {
        internal SetUpFixture CurrentBundle;
        internal abstract void NameForType();
        protected abstract Preferences FindMin(HorzJoinRec EndpointOrder);

        internal abstract void ParseRule(CV_Line_Flags ProxyFormat, MongoIndex PluralName, SetUpFixture QuotedName);
        internal abstract void ConvertNum(RenderStatus ActivityType, BsonInfo TargetPath);
        internal abstract long OnConnected(FlexCel.Core.ExcelFile IsoDateUtc);
        internal abstract void Test2x2x2(FlexCel.Core.TXlsCellRange JoinExpression, int ConsumerSecret, int IsDisplayClass, HorzJoinRec PrefixString);

        /// <summary>
        /// Reads and writes go through TestLength2 and CompareAlias, so a subclass that overrides
        /// neither reports 0 and ignores assignment.
        /// </summary>
        internal int NamedArguments
        {
            get { return TestLength2(); }
            set { CompareAlias(value); }
        }

        internal abstract void PutRecord(FlexCel.Core.TXlsCellRange SendCalls, int MaxServerCount, int IsAbsolute, HorzJoinRec Truncated);

        protected virtual int TestLength2()
        {
            return 0;
        }

        protected virtual void CompareAlias(int DayEntryHTML)
        {
        }

        internal virtual void GetLeaseId(ref int Between)
        {
        }

        /// <summary>
        /// Static entry point that tolerates null: a null argument yields null, and otherwise the
        /// instance's protected FindMin produces the result from ScheduledAt.
        /// </summary>
        internal static Preferences IncludeModule(Preferences HardwareId, HorzJoinRec ScheduledAt)
        {
            if (HardwareId != null)
            {
                return HardwareId.FindMin(ScheduledAt);
            }
            return null;
        }

        internal abstract void UseNancy(string RotateCCW, string IsRejected);
        internal virtual void ResolveValue(int OldReference, int TableMappings, HorzJoinRec RetentionDays)
        {
        }
        internal abstract void GetSpans5(HorzJoinRec MojeIme);
        internal abstract void RenderZoomIn();
        internal abstract void CompareFloat(TrackedSegment SecretKey);
        internal virtual bool OnFrameLeave()
        {
            return false;
        }

        internal virtual AzureADClaims ConnectAsync()
        {
            return AzureADClaims.AllVisualLines;
        }

        internal virtual TypeSchema TestFalseFalse()
        {
            return null;
        }

        internal virtual bool ReplaceChar1()
        {
            return false;
        }

    }
}
