/*
 * Applies rule sets chosen by the first value of an OpenIdLogin sequence. Setup calls
 * EnumMemberRefs, then TextView1 for each set, then VerifyHost for each rule, with optional
 * mappers supplied by GetName, Teardown and WriteCodedRID. ListFiles and WriteLiteralTo pick a set
 * through GetGraphAsync and try its rules in order with CallMoveNext from position 1. The first
 * rule that matches has its SharpenData list applied by the WeirdEndPoint helpers.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class ReadPage : WeirdEndPoint
    {
        #region Variables
        /// <summary>
        /// Mappers passed to CallMoveNext for the backward part, the forward part and the part
        /// after; AddKeywordRole also picks the rule set when it is present.
        /// </summary>
        DateTimeParser AndAlso;
        DateTimeParser AddKeywordRole;
        DateTimeParser FnDo20;
        /// <summary>
        /// When true, CallMoveNext compares mapped values instead of raw ones.
        /// </summary>
        readonly bool EngineWrapper;
        OperatorMethod[][] Repositories;
        #endregion

        #region Constructors
        public ReadPage(bool MediaPath)
        {
            EngineWrapper = MediaPath;
        }
        #endregion
    
        #region Public Methods

        internal void GetName(DateTimeParser HtmlAttributes)
        {
            AndAlso = HtmlAttributes;
        }

        internal void Teardown(DateTimeParser RegexType)
        {
            AddKeywordRole = RegexType;
        }

        internal void WriteCodedRID(DateTimeParser TextLines)
        {
            FnDo20 = TextLines;
        }

       
        internal void EnumMemberRefs(int AcceptUrl)
        {
            Repositories = new OperatorMethod[AcceptUrl][];
        }

        internal void TextView1(int IsReadonly, int MetaInfo)
        {
            Repositories[IsReadonly] = new OperatorMethod[MetaInfo];
        }

        internal void VerifyHost(int MsGraphToken, int Twitter, ushort[] Messaging, ushort[] Iterations, ushort[] ExternalHttpIp, SharpenData[] IsOther)
        {
            // Every slot of every set must be filled this way before matching, because ListFiles
            // calls CallMoveNext on each entry without a null check.
            Repositories[MsGraphToken][Twitter] = new OperatorMethod();
            Repositories[MsGraphToken][Twitter].IsDebuggable = Messaging;
            Repositories[MsGraphToken][Twitter].GetActiveRoute = Iterations;
            Repositories[MsGraphToken][Twitter].OriginalValue = ExternalHttpIp;
            Repositories[MsGraphToken][Twitter].Shift = IsOther;
        }

        #endregion

        #region Abstract Methods

        public override bool ListFiles(OpenIdLogin FalseBool, WorkerRole FloatGlobalId, int IsEmptyChanged, PixelOp Fullscreen, ushort InStream)
        {
            int id;
            if (!GetGraphAsync(FalseBool, out id)) return false;
            OperatorMethod[] meth = Repositories[id];
            for (int i = 0; i < meth.Length; i++)
            {
                int SpaPackage;
                // GetGraphAsync has already accepted position 0, so the match starts at 1, and
                // SpaPackage counts the positions from 0 through the last forward match.
                if (meth[i].CallMoveNext(FalseBool, 1, AndAlso, AddKeywordRole, FnDo20, EngineWrapper, Fullscreen, InStream, out SpaPackage))
                {
                    // Only the first matching rule is applied, and the rules after it are not
                    // tried.
                    GetStackValue(meth[i].Shift, FalseBool, FloatGlobalId, IsEmptyChanged, SpaPackage, Fullscreen);
                    return true;
                }
            }
            return false;
        }

        public override bool WriteLiteralTo(OpenIdLogin IsPrimitive, WorkerRole Boundary, int BaseStream, int[] Mappings, int ItemBox, PixelOp IsMacro, ushort Bundles)
        {
            int id;
            if (!GetGraphAsync(IsPrimitive, out id)) return false;
            OperatorMethod[] meth = Repositories[id];
            for (int i = 0; i < meth.Length; i++)
            {
                int SpaPackage;
                if (meth[i].CallMoveNext(IsPrimitive, 1, AndAlso, AddKeywordRole, FnDo20, EngineWrapper, IsMacro, Bundles, out SpaPackage))
                {
                    // Works like ListFiles but applies the rule through AddSeats, which also takes
                    // SpaPackage, Mappings and ItemBox.
                    AddSeats(meth[i].Shift, IsPrimitive, Boundary, BaseStream, SpaPackage, Mappings, ItemBox, IsMacro);
                    return true;
                }
            }
            return false;
        }

        private bool GetGraphAsync(OpenIdLogin Browser, out int DummyDataTable)
        {
            // A negative DocInfo result rejects the sequence even when AddKeywordRole is present.
            // With AddKeywordRole the set number comes from its mapping; without it, the set
            // number is the DocInfo result.
            DummyDataTable = Verisign.DocInfo(Browser.LookupAlias(0));
            if (DummyDataTable < 0) return false;
            if (AddKeywordRole != null) DummyDataTable = AddKeywordRole.OnConnection(Browser.LookupAlias(0));
            // After mapping, the ushort result cannot be negative, so only the upper bound can
            // reject it.
            if (DummyDataTable < 0 || DummyDataTable >= Repositories.Length) return false;
            return true;
        }
        #endregion
    }
}
