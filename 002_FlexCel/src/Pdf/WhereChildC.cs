/*
 * Collects the resources a content stream uses and writes them as one resources dictionary. Fonts
 * are stored by key. Each other kind of item goes into its own list, kept sorted and free of
 * duplicates, so adding an equal item twice has no effect. MultiModules writes the resources key
 * and dictionary brackets and passes the fonts and lists to ContextStrings helpers in between.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;
using FlexCel.Pdf;
namespace FlexCel.Pdf
{
    internal class WhereChildC
    {
        #region Tools
        #region Nighttime.cs (Tool)
        public void TestPushTwice(string Key, OptionsRoute Font)
        {
            Fonts[Key] = Font;
        }

        internal void GenerateKind(TypeVisitor Item)
        {
            // BinarySearch with a null comparer uses Comparer<T>.Default, so items must be
            // comparable, and a negative result is the complement of the insertion point. With [A,
            // C], adding B returns ~1 and inserts at 1 for [A, B, C], while adding C again finds
            // index 1 and changes nothing.
            int p = TypeVisitors.BinarySearch(0, TypeVisitors.Count, Item, null);
            if (p < 0)
                TypeVisitors.Insert(~p, Item);
        }

        internal void CreateForm(MvxStorePage Item)
        {
            // This is the same sorted, duplicate-free insert as GenerateKind, for store pages.
            int p = StorePages.BinarySearch(0, StorePages.Count, Item, null);
            if (p < 0)
                StorePages.Insert(~p, Item);
        }

        internal void CountAggregate(ExprClass Item)
        {
            int p = ExprClasses.BinarySearch(0, ExprClasses.Count, Item, null);
            if (p < 0)
                ExprClasses.Insert(~p, Item);
        }

        internal void ClearContext(DoubleLiteral Item)
        {
            int p = DoubleLiterals.BinarySearch(0, DoubleLiterals.Count, Item, null);
            if (p < 0)
                DoubleLiterals.Insert(~p, Item);
        }

        internal void IndexerAccess(RedBranch Item)
        {
            int p = RedBranches.BinarySearch(0, RedBranches.Count, Item, null);
            if (p < 0)
                RedBranches.Insert(~p, Item);
        }

        internal void GetRowType(ConfigLog Item)
        {
            int p = ConfigLogs.BinarySearch(0, ConfigLogs.Count, Item, null);
            if (p < 0)
                ConfigLogs.Insert(~p, Item);
        }

        internal void MultiModules(PortFinder DataStream, SimpleMessage Xref, ref int ObjId)
        {
            CaseStatement.FromExpression(DataStream, TPdfTokens.GetString(TPdfToken.ResourcesName));
            CaseStatement.ResumeJob(DataStream);
            ContextStrings.WeakSubscribe(DataStream, Xref, Fonts);
            ContextStrings.LoadSchemaSet(DataStream, Xref, TypeVisitors);
            // ObjId is passed by ref, so any value SetProperties assigns reaches the caller.
            ContextStrings.SetProperties(DataStream, Xref, StorePages, ExprClasses, DoubleLiterals, ref ObjId);
            ContextStrings.TestMapString(DataStream, Xref, RedBranches);
            CaseStatement.ChooseNextTest(DataStream);
        }
        #endregion


        #endregion

        readonly SymbolWriter Fonts = new SymbolWriter();
        readonly System.Collections.Generic.List<TypeVisitor> TypeVisitors = new System.Collections.Generic.List<TypeVisitor>();
        readonly System.Collections.Generic.List<MvxStorePage> StorePages = new System.Collections.Generic.List<MvxStorePage>();
        readonly System.Collections.Generic.List<ExprClass> ExprClasses = new System.Collections.Generic.List<ExprClass>();
        readonly System.Collections.Generic.List<DoubleLiteral> DoubleLiterals = new System.Collections.Generic.List<DoubleLiteral>();
        readonly System.Collections.Generic.List<ConfigLog> ConfigLogs = new System.Collections.Generic.List<ConfigLog>();
        readonly System.Collections.Generic.List<RedBranch> RedBranches = new System.Collections.Generic.List<RedBranch>();
    }
}
