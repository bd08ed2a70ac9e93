using System;
using System.Text;


using FlexCel.Core;
using System.Globalization;

#if MONOTOUCH
using Color = FlexCel.Core.TFlxColor;
#else
using Color = System.Drawing.Color;
#endif

namespace FlexCel.Pdf
{
    #region ConfigLog
    internal abstract class ConfigLog : IComparable
    {
        #region Privates
        protected readonly int CcRecipient;
        
        #endregion
        #region Protected
        protected double[] LoggerType;
        protected double[] Virtual;

        protected ConfigLog(int ShowLogo, double[] Percent, double[] ValueUser)
        {
            CcRecipient = ShowLogo;
            LoggerType = Percent;
            Virtual = ValueUser;
        }

        #endregion
        #region IComparable Members

        public virtual int CompareTo(object MyLookup)
        {
            ConfigLog that = MyLookup as ConfigLog;
            if (that == null) return 1;

            int result = this.CcRecipient.CompareTo(that.CcRecipient);
            if (result != 0) return result;

            result = FlxUtils.CompareArray(this.LoggerType, that.LoggerType);
            if (result != 0) return result;

            result = FlxUtils.CompareArray(this.Virtual, that.Virtual);
            if (result != 0) return result;

            return 0;
        }

        #endregion


        public override bool Equals(object SubjectFormat)
        {
            return CompareTo(SubjectFormat) == 0;
        }

        protected static int ShouldBeSelect(double[] DebugMessages)
        {
            if (DebugMessages == null) return 0;
            int Result = DebugMessages.Length;
            foreach (double d in DebugMessages) Result = unchecked(Result * 31 + d.GetHashCode());
            return Result;
        }

        public override int GetHashCode()
        {
            return AudienceScope.Precalculate(CcRecipient.GetHashCode(), ShouldBeSelect(LoggerType), ShouldBeSelect(Virtual));
        }
        public int HandlerType;



        public void DeleteTestCase(PortFinder Passives, SimpleMessage OrderedNodes, bool SmtpPort)
        {
            GetDocumentId(OrderedNodes);
            ZoomTool.CreateAsync(OrderedNodes, Passives, this.HandlerType);
            CaseStatement.ResumeJob(Passives);

            CaseStatement.EnterRunning(Passives, TPdfToken.FunctionTypeName, CcRecipient);
            if (LoggerType != null) CaseStatement.EnumTest(Passives, TPdfToken.DomainName, ParameterData.DefaultSort(LoggerType, true));
            if (Virtual != null) CaseStatement.EnumTest(Passives, TPdfToken.RangeName, ParameterData.DefaultSort(Virtual, true));

            GetRules(Passives, OrderedNodes, SmtpPort);

            CaseStatement.ChooseNextTest(Passives);
            RandomShuffle(Passives, OrderedNodes, SmtpPort);

            ZoomTool.TestFindModulo(Passives);
        }

        protected abstract void GetRules(PortFinder XmlNamespace, SimpleMessage OrderType, bool Slider);
        protected virtual void RandomShuffle(PortFinder CallbackUri, SimpleMessage OnlyInB, bool Derived)
        {
        }

        internal void GetDocumentId(SimpleMessage TimeLocked)
        {
            if (HandlerType == 0)
            {
                HandlerType = TimeLocked.GitLocalConfig();
            }
        }
    }
    #endregion

    #region RedBranchVal

    internal class RedBranchVal : ConfigLog
    {
        private readonly byte[] TimeSpanField;
        private readonly byte[] ReadShort;
        private readonly int DbPathDefault;
        private readonly int[] Collection;

        internal RedBranchVal(double[] MessagesSent, double[] FromFormat, byte[] Filename, int MaximumItems, int[] SqlDbType)
            : base(0, MessagesSent, FromFormat)
        {
            this.TimeSpanField = Filename;
            this.ReadShort = PortFinder.ExceptionGuard(Filename);
            this.DbPathDefault = MaximumItems;
            this.Collection = SqlDbType;
        }

        #region IComparable Members

        public override int CompareTo(object UrlCategory)
        {
            int result = base.CompareTo(UrlCategory);
            if (result != 0) return result;

            RedBranchVal that = UrlCategory as RedBranchVal;

            result = FlxUtils.CompareArray(this.TimeSpanField, that.TimeSpanField);
            if (result != 0) return result;

            result = FlxUtils.CompareArray(this.Collection, that.Collection);
            if (result != 0) return result;

            result = this.DbPathDefault.CompareTo(that.DbPathDefault);
            return result;
        }

        #endregion

        public override int GetHashCode()
        {
            return AudienceScope.GetEvent(CcRecipient.GetHashCode(), ShouldBeSelect(LoggerType), ShouldBeSelect(Virtual), TimeSpanField.Length, DbPathDefault.GetHashCode());
        }

        private byte[] OnLeave(bool Myself)
        {
            if (TestGroup(Myself)) return ReadShort;
            return TimeSpanField;
        }

        private bool TestGroup(bool SubMissing)
        {
            return SubMissing && TimeSpanField.Length > ReadShort.Length + 30;
        }

        protected override void GetRules(PortFinder IsProcessing, SimpleMessage ExitKindToken, bool BookMeeting)
        {
            CaseStatement.EnumTest(IsProcessing, TPdfToken.LengthName, OnLeave(BookMeeting).Length.ToString(CultureInfo.InvariantCulture));
      
            if (TestGroup(BookMeeting)) GoodDest.SaveStreamHead(IsProcessing);

            CaseStatement.EnumTest(IsProcessing, TPdfToken.SizeName, ParameterData.Get2CDigit(Collection, true));
            CaseStatement.EnterRunning(IsProcessing, TPdfToken.BitsPerSampleName, DbPathDefault);
        }

        protected override void RandomShuffle(PortFinder StockCount, SimpleMessage ParentGroup, bool AssemblyNames)
        {
            GoodDest.NDCBottomTest(StockCount);
            StockCount.Generate(OnLeave(AssemblyNames));
            GoodDest.GenerateClass(StockCount);
        }
    }

    #endregion


    #region IconCache
    internal class IconCache : ConfigLog  
    {
        private readonly double[] NestingLevel;
        private readonly double[] MessageType;
        private readonly double ExpectedOutput;

        internal IconCache(double[] ImplClassName, double[] InExpression, double[] GenericList, double[] RequestFormat, double AutoShowDelay)
            :
            base(2, ImplClassName, InExpression)
        {
            this.NestingLevel = GenericList;
            this.MessageType = RequestFormat;
            this.ExpectedOutput = AutoShowDelay;
        }

        #region IComparable Members

        public override int CompareTo(object ArrowVisible)
        {
            int result = base.CompareTo(ArrowVisible);
            if (result != 0) return result;

            IconCache that = ArrowVisible as IconCache;

            result = FlxUtils.CompareArray(this.NestingLevel, that.NestingLevel);
            if (result != 0) return result;

            result = FlxUtils.CompareArray(this.MessageType, that.MessageType);
            if (result != 0) return result;

            result = this.ExpectedOutput.CompareTo(that.ExpectedOutput);
            return result;
        }

        #endregion

        public override int GetHashCode()
        {
            return AudienceScope.GetOccurrences(this.CcRecipient, ShouldBeSelect(LoggerType), ShouldBeSelect(Virtual), ShouldBeSelect(NestingLevel), ShouldBeSelect(MessageType), ExpectedOutput.GetHashCode());
        }

        protected override void GetRules(PortFinder SubType, SimpleMessage SpaRoom13, bool BoundType)
        {
            CaseStatement.EnumTest(SubType, TPdfToken.C0Name, ParameterData.DefaultSort(NestingLevel, true));
            CaseStatement.EnumTest(SubType, TPdfToken.C1Name, ParameterData.DefaultSort(MessageType, true));
            CaseStatement.EnumTest(SubType, TPdfToken.NName, ParameterData.ProblemsFor(ExpectedOutput));
        }

    }
    #endregion

    #region LeafOEM
    internal class LeafOEM : ConfigLog  
    {
        private readonly ConfigLog[] JobDetail;
        private readonly double[] SrcPtrs;
        private readonly double[] OrgAdmin;

        internal LeafOEM(double[] ActionName, double[] Shortened, ConfigLog[] EndLocation, double[] UseSsl, double[] FormatVersion)
            :
            base(3, ActionName, Shortened)
        {
            this.JobDetail = EndLocation;
            this.SrcPtrs = UseSsl;
            this.OrgAdmin = FormatVersion;
        }

        #region IComparable Members

        public override int CompareTo(object CommandScript)
        {
            int result = base.CompareTo(CommandScript);
            if (result != 0) return result;

            LeafOEM that = CommandScript as LeafOEM;

            result = this.JobDetail.Length.CompareTo(that.JobDetail.Length);
            if (result != 0) return result;

            for (int i = 0; i < JobDetail.Length; i++)
            {
                result = JobDetail[i].CompareTo(that.JobDetail[i]);
                if (result != 0) return result;
            }

            result = FlxUtils.CompareArray(this.SrcPtrs, that.SrcPtrs);
            if (result != 0) return result;

            result = FlxUtils.CompareArray(this.OrgAdmin, that.OrgAdmin);
            return result;
        }

        #endregion

        public override int GetHashCode()
        {
            return AudienceScope.GetOccurrences(this.CcRecipient,
                ShouldBeSelect(LoggerType), ShouldBeSelect(Virtual), this.JobDetail.Length, ShouldBeSelect(SrcPtrs), ShouldBeSelect(OrgAdmin));
        }

        protected override void GetRules(PortFinder SpaceId, SimpleMessage FieldOfView, bool ScrolledWindow)
        {
            CaseStatement.EnumTest(SpaceId, TPdfToken.FunctionsName, TPdfTokens.GetString(TPdfToken.OpenArray) + EndOfLine1(SpaceId, FieldOfView) + TPdfTokens.GetString(TPdfToken.CloseArray));
            CaseStatement.EnumTest(SpaceId, TPdfToken.BoundsName, ParameterData.DefaultSort(SrcPtrs, true));
            CaseStatement.EnumTest(SpaceId, TPdfToken.EncodeName, ParameterData.DefaultSort(OrgAdmin, true));
        }

        private string EndOfLine1(PortFinder UnsavedValue, SimpleMessage IsMapReduce)
        {
            StringBuilder sb = new StringBuilder(JobDetail.Length * 10);
            foreach (ConfigLog y in JobDetail)
            {
                y.GetDocumentId(IsMapReduce);
                sb.Append(ZoomTool.TriggerFired(y.HandlerType));
                sb.Append(' ');
            }

            return sb.ToString();
        }
    }
    #endregion

}
