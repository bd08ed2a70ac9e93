using System;

namespace FlexCel.XlsAdapter
{

    //*******************************************************************
    //
    /// <summary>
    /// NOT PART OF THE API
    /// </summary>
    internal class VenueResponse
    //*******************************************************************
    {

        public FlexCel.Core.THeaderAndFooter OpenId20;

        public bool SWITCH;

        public bool MdFamORAssem;
        public double ReplayFromByte;
        public double BindingModes;
        public double ApiPath;
        public double AdalCachePaths;


        public WriteOperation InXmlCloseTag;

        public ResolveOptions PwdChar;

        public StatMetadata InsertionPoint;

        public VenueResponse()
        {
            // -1 marks these four values as not set.
            ReplayFromByte = -1;
            BindingModes = -1;
            ApiPath = -1;
            AdalCachePaths = -1;

            InsertionPoint = StatMetadata.LoopCondition;

            // OpenId20 is a field used without ever being created, so this line works only if
            // THeaderAndFooter is a struct.
            OpenId20.ScaleWithDoc = true;
            PwdChar = new ResolveOptions();
           


        }

        /// <summary>
        /// Shallow copy in which only InXmlCloseTag and PwdChar are copied again. OpenId20 is
        /// copied with the object when it is a struct.
        /// </summary>
        internal VenueResponse ContainsGetter(OAuthWorkflow webApiActivity)
        {
            VenueResponse clone = (VenueResponse)this.MemberwiseClone();

            clone.InXmlCloseTag = (WriteOperation)XshdColor.NotOutputJson1(InXmlCloseTag, webApiActivity);
            clone.PwdChar = (ResolveOptions)XshdColor.NotOutputJson1(PwdChar, webApiActivity);

            return clone;
        }

        internal void ClearSubject(LeafAlias recordAndFormatting, MvxApplicable backChainType, Guid searchGuid)
        {
            TraceLogWriter.OnEnterScript(recordAndFormatting, TableAttribute.DisposeMe, OpenId20.DefaultHeader);
            TraceLogWriter.OnEnterScript(recordAndFormatting, TableAttribute.Delicious, OpenId20.DefaultFooter);
            MachineKey45.LaunchProcess(recordAndFormatting, SWITCH);
            Log4NetLogger.NewPartition(recordAndFormatting, MdFamORAssem);
            EventProperty.CloseEnum(recordAndFormatting, ReplayFromByte);
            SelectQuery.TestAggregate(recordAndFormatting, BindingModes);
            SelectionMode.RenderView(recordAndFormatting, ApiPath);
            TYPE_ENUM.SetTypeface(recordAndFormatting, AdalCachePaths);

            if (InXmlCloseTag != null) InXmlCloseTag.UpdateTrigger(recordAndFormatting, backChainType, 0);

            if (PwdChar != null) PwdChar.UpdateTrigger(recordAndFormatting, backChainType, 0);

            // LoopCondition means "not set", so nothing is written for it. AddOAuthData counts it
            // through CreateMultiple.
            if (InsertionPoint != StatMetadata.LoopCondition) BitSet.Remove2(recordAndFormatting, InsertionPoint);


            ThrowUtil.FromName(recordAndFormatting, searchGuid, OpenId20);




        }
        internal int AddOAuthData()
        {
            // Each term matches one write in ClearSubject, and null parts are counted as 0. Change
            // both methods together.
            return
                TraceLogWriter.EndScope(OpenId20.DefaultHeader)
                + TraceLogWriter.EndScope(OpenId20.DefaultFooter)
                + IndentType.SourceFor()
                + IndentType.SourceFor()
                + FnExpr.ExistingEvent(ReplayFromByte)
                + FnExpr.ExistingEvent(BindingModes)
                + FnExpr.ExistingEvent(ApiPath)
                + FnExpr.ExistingEvent(AdalCachePaths)
                + (InXmlCloseTag != null ? InXmlCloseTag.GetPrevNode() : 0)
                + (PwdChar == null ? 0 : PwdChar.GetPrevNode())
                + BitSet.CreateMultiple(InsertionPoint)
                + ThrowUtil.DoResolveCore(OpenId20);

        }

        internal void WriteRaw(bool preserveFile)
        {
            if (PwdChar == null) PwdChar = new ResolveOptions();
            // When the file is preserved, an unset InsertionPoint becomes BuildinUsers, so that
            // record gets written.
            if (preserveFile && InsertionPoint == StatMetadata.LoopCondition) InsertionPoint = StatMetadata.BuildinUsers;

        }
    }
}
