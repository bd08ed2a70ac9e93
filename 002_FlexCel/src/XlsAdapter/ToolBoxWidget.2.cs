/*
 * Base class for nodes that keep a list of child elements and an optional filtered attribute
 * array. AwaitInForEach builds that array from the attributes of a FieldSpec. It drops entries
 * named id, invalid, refreshOnLoad and upgradeOnRefresh, and can put an "invalid"/"true" entry
 * first. ShouldContain later passes the attributes, then the children, to a CreateBundles object,
 * so it does nothing until AwaitInForEach has run. TestMatches, AsDictionary and GetSplitValues
 * forward their arguments to each non-null child.
 */
using System;
using System.Collections.Generic;


namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// This is the Base class for nodes.
    /// </summary>
    /// <typeparam name="T">Type of indexer used for this list.</typeparam>
    internal abstract class ToolBoxWidget<T> where T: UriElement
    {
        #region variables
        /// <summary>
        /// Stays null until AwaitInForEach runs. While it is null, ShouldContain returns at once.
        /// </summary>
        private CompileAsset[] ForceDescr;
        protected List<T> EmptyRopeNode;
        #endregion

        #region Properties
        /// <summary>
        /// ShouldContain passes this value for any cacheId attribute.
        /// </summary>
        internal abstract long MethodFlags { get;}
        #endregion

        #region Methods
        protected ToolBoxWidget()
        {
            EmptyRopeNode = new List<T>();
        }

        protected void AwaitInForEach(FieldSpec DivisibleBy, bool ControlName)
        {
            List<CompileAsset> CoherenceJobs = new List<CompileAsset>();

            // When ControlName is true, the extra entry is added before any copied attribute, so
            // it comes first in the stored array.
            if (ControlName)
            {
                CoherenceJobs.Add(new CompileAsset("", "invalid", "true", ""));
            }

            CompileAsset[] PatcherList = DivisibleBy.GetTest();

            foreach (CompileAsset Atts in PatcherList)
            {
                // These four names are never copied. Only refreshOnLoad and upgradeOnRefresh come
                // back, and only when ShouldContain receives JoinIdentifier as true.
                if (Atts.Isrestrict != "id" && Atts.Isrestrict != "invalid" && Atts.Isrestrict != "refreshOnLoad" && Atts.Isrestrict != "upgradeOnRefresh") CoherenceJobs.Add(Atts);
            }

            ForceDescr = CoherenceJobs.ToArray();

        }
       
        internal void ShouldContain(CreateBundles IsCharSetAnsi, string HttpsRequired, bool JoinIdentifier)
        {
            // With no prior AwaitInForEach call nothing is emitted, not even the opening
            // DoActivated or the closing GetNativeCode call.
            if (ForceDescr == null) return;

            IsCharSetAnsi.DoActivated(HttpsRequired, true);

            foreach (CompileAsset Atts in ForceDescr)
            {
                // Attributes in the standard XML namespace-declaration namespace are skipped.
                if (Atts.ForKeywordRole == "http://www.w3.org/2000/xmlns/") continue;
                // A cacheId attribute goes through ShowErrorBox with MethodFlags, not through
                // ForceSync with its stored fields.
                if (Atts.Isrestrict == "cacheId")
                {
                    IsCharSetAnsi.ShowErrorBox("cacheId",  MethodFlags);                    
                    continue;
                }

                IsCharSetAnsi.ForceSync(Atts.Assertion, Atts.ForKeywordRole, Atts.Isrestrict, Atts.StateText);
            }

            if (JoinIdentifier)
            {
                IsCharSetAnsi.TryPrepare("refreshOnLoad", true);
                IsCharSetAnsi.TryPrepare("upgradeOnRefresh", true);
            }

            UriElement Link;
            // Children are written after all attributes, in list order.
            foreach (T Col in EmptyRopeNode)
            {
                Link = Col;
                Link.UpdateToken(IsCharSetAnsi);
            }

            // This call comes last and closes the sequence opened by DoActivated at the start of
            // the method.
            IsCharSetAnsi.GetNativeCode();
        }

        internal void TestMatches(FlexCel.Core.TXlsCellRange ShowTitleBar, int SecretColumn, int HasArglist, UnfocusEffect AliasToken)
        {
            for (int Col = 0; Col < EmptyRopeNode.Count; Col++)
            {
                T Link = EmptyRopeNode[Col];
                // Null children are skipped.
                if (Link != null) Link.CreateRequests(ShowTitleBar, SecretColumn, HasArglist, AliasToken);
            }
        }

        internal void AsDictionary(FlexCel.Core.TXlsCellRange SelectedText, int WriteSymbols, int IsEverAssigned, UnfocusEffect InfoMessages)
        {
            for (int Col = 0; Col < EmptyRopeNode.Count; Col++)
            {
                T Link = EmptyRopeNode[Col];
                if (Link != null) Link.Instantiate(SelectedText, WriteSymbols, IsEverAssigned, InfoMessages);
            }

        }

        internal void GetSplitValues(int SelectionPath, int ShowBaseTypes, CorSymVarFlag AllowedMethods)
        {
            for (int Col = 0; Col < EmptyRopeNode.Count; Col++)
            {
                T Link = EmptyRopeNode[Col];
                if (Link != null) Link.MeasureCore(SelectionPath, ShowBaseTypes, AllowedMethods);
            }
        }

        #endregion
    }
}
