/*
 * Holds one chart axis's settings and converts its range values between linear and logarithmic
 * space. When MaxYear is false every conversion returns its input unchanged. When it is true,
 * DoResolveBase takes the logarithm in base HInstance and IsEmptyString raises HInstance to a
 * power, so each undoes the other. Three properties keep linear fields and expose logs, while
 * IconFile and MinimumValue keep logs and expose linear values. Every conversion reads MaxYear and
 * HInstance at call time, so set both before values pass through the properties.
 */
namespace FlexCel.Render
{
    internal class MongoMessage
    {
        internal double MergeChunks;
        internal double LoopContinue;
        internal double PngContentType;
        internal double PromptTags;
        internal bool FindConditions;
        internal bool FileBlobType;
        internal bool TpType;
        internal double EnvPrefix;
        internal double SubType;
        internal bool Temporary;
        internal FlexCel.Core.TFlxChartFont IsBlocked;
        internal string BsonType;
        internal string PipelineItems;
        [FlexCel.Core.Borrower]
        internal FlexCel.Core.TAxisLineOptions ThreadRandom;
        [FlexCel.Core.Borrower]
        internal FlexCel.Core.TAxisTickOptions RealmLabel;
        [FlexCel.Core.Borrower]
        internal FlexCel.Core.TAxisRangeOptions PendingWaits;
        internal bool OpcodeBase;
        internal bool SystemCore;
        internal bool MaxYear;
        internal double HInstance;
        internal bool Nternal;
        internal FlexCel.Core.TDateUnits DirectCall;
        internal FlexCel.Core.TDateUnits LoopBegin;
        internal FlexCel.Core.TDateUnits SourceSpan;
        internal bool Repository;
        internal bool NonceLength;
        internal FlexCel.Core.TUIRectangle EventMessage;
        internal object[] Repositories;
        internal FlexCel.Core.TDataLabel OriginalSize;
        internal double? RecOEM;
        internal double? BlockSize;
        internal double? SavedLocation;
        internal double? IsFatalEnabled;
        public bool InsertCommand;
        public bool IsVirtual;
        public bool IListOfT;
        public bool Active;
        public bool UserBinPath;
        public bool DefinesEnv;
        /// <summary>
        /// Stores the first four values raw, without log conversion; the remaining fields keep
        /// their defaults until they are set directly.
        /// </summary>
        internal MongoMessage(double MovedItems, double DefaultWidth, double InferenceScore, double IsProbingOnly, bool FillColor, bool Sprites, bool Renderer, bool ListenPrefixes)
        {
            this.MergeChunks = MovedItems;
            this.LoopContinue = DefaultWidth;
            this.PngContentType = InferenceScore;
            this.PromptTags = IsProbingOnly;
            this.FindConditions = FillColor;
            this.TpType = Sprites;
            this.FileBlobType = Renderer;
            this.NonceLength = ListenPrefixes;
        }

        internal double DoResolveBase(double LocalVariable)
        {
            if (!this.MaxYear) return LocalVariable;
            // Base 10 uses Log10 directly and any other base uses Math.Log(x, base), so 1000 with
            // base 10 gives 3.
            if (this.HInstance == 10) return System.Math.Log10(LocalVariable);
            return System.Math.Log(LocalVariable, this.HInstance);
        }

        internal double IsEmptyString(double ShortName)
        {
            if (!this.MaxYear) return ShortName;
            // Inverse of DoResolveBase: with base 10, an input of 3 gives 1000.
            return System.Math.Pow(this.HInstance, ShortName);
        }

        internal double RetentionDays
        {
            // Reads EnvPrefix back as a log and stores a given log as a linear value, so with base
            // 10, setting 2 stores 100.
            get { return this.DoResolveBase(this.EnvPrefix); }
            set { this.EnvPrefix = this.IsEmptyString(value); }
        }

        internal double HookFormSubmit
        {
            get { return this.DoResolveBase(this.MergeChunks); }
            set { this.MergeChunks = this.IsEmptyString(value); }
        }

        internal double IsCheckable
        {
            get { return this.DoResolveBase(this.LoopContinue); }
            set { this.LoopContinue = this.IsEmptyString(value); }
        }

        internal double IconFile
        {
            get { return this.IsEmptyString(this.PromptTags); }
            set
            {
                // A value below the base is raised to the base, so its log is stored as 1. With
                // base 10, setting 5 stores 1 and reads back as 10, while setting 1000 stores 3.
                if (this.MaxYear && value < this.HInstance)
                {
                    this.PromptTags = this.DoResolveBase(this.HInstance);
                    return;
                }
                this.PromptTags = this.DoResolveBase(value);
            }
        }

        internal double MinimumValue
        {
            get { return this.IsEmptyString(this.PngContentType); }
            set
            {
                // Same clamp as IconFile: on a log axis no value below the base is stored.
                if (this.MaxYear && value < this.HInstance)
                {
                    this.PngContentType = this.DoResolveBase(this.HInstance);
                    return;
                }
                this.PngContentType = this.DoResolveBase(value);
            }
        }
    }
}
