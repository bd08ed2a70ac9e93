/*
 * Builds the PDF logical-structure tree for an exported workbook through the IPdfTagActions
 * callbacks. For each sheet, the caller sets type and size with AddAfterSelf, feeds content
 * through SpeedTest and CheckGuidMatch into a lazily created Interceptor, and calls HttpRequest
 * when the sheet ends. TagsInPage, called for each page, reserves object ids, creates the sheet's
 * OrderSeat, flushes pending content into it and closes it when flagged. Each closed sheet's id
 * collects in Amazon, and TagsTeardown hangs them under one Workbook tag.
 */
using System; using System.Collections.Generic; using System.Text; using System.IO; using FlexCel.Core; using System.Reflection; using System.Drawing;using System.Drawing.Drawing2D; using System.Linq; using System.Linq.Expressions; using System.Diagnostics; using System.Drawing.Imaging; using System.Runtime.InteropServices; 
using FlexCel.Pdf;
namespace FlexCel.Render 
{ 
    internal class Scenarios: IPdfTagActions 
    { 
        private Interceptor XmlnsProperty; 
        private OrderSeat TableCount; 
        private int MasterKey; 
        private bool UNCHECKED; 
        private bool Types;
        private TSheetType Caret;

        private int ConnectionName = -1; 
        private List<int> Amazon = new List<int>();

        public Scenarios(bool IsRejected)
        {
            Types = IsRejected; 
        }

        #region IPdfTagActions Members

        public void TagsInPage(int OpenCount, IPdfPageTagger IsListening)
        {
            // The workbook root id is reserved once, on the first page. It stays -1 until then,
            // which TagsTeardown uses to tell that no page was tagged.
            if (ConnectionName <= 0)
            {
                ConnectionName = IsListening.GetObjectIds(1);
            }

            if (TableCount == null)
            {
                int Document = IsListening.GetObjectIds(1);
                // Groups the sheet's MasterKey items by the size TraceHelper.SetForeground
                // returns; for example, 250 items in groups of 100 give 249/100+1 = 3. With
                // MasterKey 0 the expression is -1/d+1, which is 0 when d is 1, hence the floor of
                // 1.
                int MaxHeaderValueLength = (MasterKey - 1) / TraceHelper.SetForeground(Types) + 1;
                if (MaxHeaderValueLength < 1) MaxHeaderValueLength = 1;
                // Chart sheets get no group ids, which is marked by -1.
                int RecentConnectionCount = Caret == TSheetType.Chart ? -1 : IsListening.GetObjectIds(MaxHeaderValueLength);
                int number = IsListening.GetObjectIds(MasterKey);
                TableCount = new OrderSeat(Document, RecentConnectionCount, MaxHeaderValueLength, number, MasterKey, Types, Caret);
            }

            if (XmlnsProperty != null)
            {
                // Pending content is flushed before a flagged close, so it lands in the sheet it
                // belongs to.
                XmlnsProperty.RequestStart(TableCount, IsListening);
                XmlnsProperty = null;
            }

            // HttpRequest only sets the flag; the sheet is actually closed here, on the next page
            // callback.
            if (UNCHECKED)
            {
                TableCount.CreateObject(ConnectionName, IsListening);
                Amazon.Add(TableCount.JobtypeField);
                TableCount = null;
                UNCHECKED = false;
            }
        }

        public void TagsTeardown(IPdfTeardownTagger Expand)
        {
            if (ConnectionName < 0) return;

            if (TableCount != null)
            {
                TableCount.CreateObject(ConnectionName, Expand);
                Amazon.Add(TableCount.JobtypeField);
            }

            Expand.AddStructTag(ConnectionName, -1, Amazon, "Workbook", null);
        }

        public void DefineRoles(IPdfRoleTag ErrorStream)
        {
            ErrorStream.AddRole("Chart", "Figure");
            ErrorStream.AddRole("Chartsheet", "Sect");
            ErrorStream.AddRole("Diagram", "Figure");
            ErrorStream.AddRole("Dialogsheet", "Sect");
            ErrorStream.AddRole("Macrosheet", "Sect");
            ErrorStream.AddRole("TextBox", "Art");
            ErrorStream.AddRole("Workbook", "Document");
            ErrorStream.AddRole("Worksheet", "Sect");
        }

        internal void HttpRequest()
        {
            UNCHECKED = true;
        }

        internal void AddAfterSelf(TSheetType FullJobName, int ReferenceCount)
        {
            MasterKey = ReferenceCount;
            Caret = FullJobName;
        }

        internal void SpeedTest(int TableMappings, string ImplClassName, Whatever LessSource)
        {
            EnumFields();
            XmlnsProperty.DrawBorder(TableMappings, ImplClassName, LessSource);
        }

        private void EnumFields()
        {
            if (XmlnsProperty == null)
            {
                XmlnsProperty = new Interceptor();
            }
        }

        internal void CheckGuidMatch(int CreatedDate, int PossiblyEmpty, int SaveAll)
        {
            EnumFields();
            XmlnsProperty.EnsureDateTime(CreatedDate, PossiblyEmpty, SaveAll);
        }
        #endregion
    }
}
