/*
 * A FixedField node that picks a rule table from the RestClient's first value and tries the rules
 * in order. BuildPartial maps that value through LogicNot, remaps it through EpochTime when
 * EpochTime is set, and rejects indexes outside IpString. Each rule's AsJavaScript check receives
 * the three CaseStatement fields and the flag. The first matching rule hands its VBDemo list, with
 * the offset it reports, to GetPosition or SetJSMode. GetCommitPoint, PerformEnter and EmptyBlob
 * must build IpString before either override runs.
 */
namespace FlexCel.Pdf
{
    #region Using Directives

    using System;
    using FlexCel.Core;
    #endregion

    #region Class MsfDirectory

    internal class MsfDirectory : InputTypeModel
    {
        private CaseStatement SelfId;
        private CaseStatement EpochTime;
        private CaseStatement TestTemplate;
        private bool LocalMarkD;
        /// <summary>
        /// One rule array per index from BuildPartial. The overrides read every slot, so EmptyBlob
        /// must fill each one first.
        /// </summary>
        private RgbFunction[][] IpString;
        public MsfDirectory(bool IsVariadic)
        {
            LocalMarkD = IsVariadic;
        }

        internal void CsvNonAgnostic(CaseStatement IsRetargetable) { SelfId = IsRetargetable; }
        internal void SetShowCmd(CaseStatement EventStreamId) { EpochTime = EventStreamId; }
        internal void CreatePointer(CaseStatement ReleaseDate) { TestTemplate = ReleaseDate; }

        internal void GetCommitPoint(Int32 RegexValidator) { IpString = new RgbFunction[RegexValidator][]; }
        internal void PerformEnter(Int32 EventId, Int32 Component2) { IpString[EventId] = new RgbFunction[Component2]; }
        /// <summary>
        /// Creates the rule at [EmptyTemplate][SourceTypes]. The VBDemo list stored here is what a
        /// match later dispatches.
        /// </summary>
        internal void EmptyBlob(Int32 EmptyTemplate, Int32 SourceTypes, UInt16[] EmployeeId, UInt16[] AsBsonDateTime, UInt16[] FavoriteCheese, VBDemo[] Representation)
        {
            IpString[EmptyTemplate][SourceTypes] = new RgbFunction();
            IpString[EmptyTemplate][SourceTypes].ViewedSegment = EmployeeId;
            IpString[EmptyTemplate][SourceTypes].BindingMode = AsBsonDateTime;
            IpString[EmptyTemplate][SourceTypes].IsExpandedForm = FavoriteCheese;
            IpString[EmptyTemplate][SourceTypes].WebSocketFunc = Representation;
        }

        #region Overrides

        public override bool EndOfLine(RestClient IsBsonNull, BadJob1 ExitFlag, int RotationZ, SparkleGit NonSerialized, UInt16 ExternalUrl)
        {
            int n;

            // A false return lets the caller go on to the tag's next node.
            if (!BuildPartial(IsBsonNull, out n)) return false; //if the case statement does not match the value


            RgbFunction[] ruleTable = IpString[n];

            for (int i = 0; i < ruleTable.Length; i++)
            {
                int outer;
                // The first rule that matches ends the search with true, even if the dispatch it
                // starts finds no node.
                if (ruleTable[i].AsJavaScript(IsBsonNull, 1, SelfId, EpochTime, TestTemplate, LocalMarkD, NonSerialized, ExternalUrl, out outer))
                {
                    GetPosition(ruleTable[i].WebSocketFunc, IsBsonNull, ExitFlag, RotationZ, outer, NonSerialized);
                    return true;
                }
            }
            return false;

        }

        public override bool CreationImpl(RestClient PreviousUrl, BadJob1 TheBool2, int Quoting, int[] CollectionName, int SourceProjects, SparkleGit BlobName, UInt16 MessageFactory)
        {
            int n;

            if (!BuildPartial(PreviousUrl, out n)) return false; //if the case statement does not match the value


            RgbFunction[] ruleTable = IpString[n];

            for (int i = 0; i < ruleTable.Length; i++)
            {
                int outer;
                if (ruleTable[i].AsJavaScript(PreviousUrl, 1, SelfId, EpochTime, TestTemplate, LocalMarkD, BlobName, MessageFactory, out outer))
                {
                    SetJSMode(ruleTable[i].WebSocketFunc, PreviousUrl, TheBool2, Quoting, outer, CollectionName, SourceProjects, BlobName);
                    return true;
                }
            }
            return false;
        }

        #endregion

        private bool BuildPartial(RestClient RootPath, out int ViewPath)
        {
            // A negative result from LogicNot means the first value is not covered, so neither
            // override applies.
            ViewPath = LogicNot.TestFreeze(RootPath.OddPow(0));
            if (ViewPath < 0) return false; //if the case statement does not match the value


            // When EpochTime is set, its result replaces the LogicNot index, and LogicNot then
            // acts only as a membership test.
            if (EpochTime != null) ViewPath = EpochTime.ConvertCall(RootPath.OddPow(0));
            if (ViewPath < 0 || ViewPath >= IpString.Length) return false;
            return true;
        }
    }
    #endregion
}
