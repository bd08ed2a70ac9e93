/*
 * Base for a collection of child items that round-trips one XML element. GetPosts captures the
 * element's attributes from a reader, and PutBlobRequest writes them back followed by each child
 * item. Range edits are forwarded in list order to every non-null item in UnicodeClass.
 * FExtraAttributes stays null until GetPosts runs, so writing before reading outputs nothing.
 * Subclasses supply Referrer, whose value replaces any stored cacheId attribute on output.
 */
using System.Collections.Generic;

using System.Diagnostics.CodeAnalysis;

using FlexCel.Core;





namespace FlexCel.XlsAdapter
{
    internal abstract class AlwaysTrue<T> where T : MockSmtpClient
    {
        /// <summary>
        /// Attributes kept from the last GetPosts call, in output order; null means PutBlobRequest
        /// writes no element at all.
        /// </summary>
        private ViewActions[] FExtraAttributes;
        protected List<T> UnicodeClass;

        internal abstract long Referrer
        {
            get;
        }

        protected AlwaysTrue()
        {
            UnicodeClass = new List<T>();
        }

        /// <summary>
        /// Rebuilds the attribute snapshot: the invalid flag, when set, goes first, followed by the
        /// reader's attributes except id, invalid, refreshOnLoad and upgradeOnRefresh. The two
        /// refresh attributes are dropped because PutBlobRequest adds them itself from its refresh
        /// argument, so keeping them would write them twice.
        /// </summary>
        protected void GetPosts(BsonNull reader, bool invalid)
        {
            List<ViewActions> attributes = new List<ViewActions>();
            if (invalid)
            {
                attributes.Add(new ViewActions("", "invalid", "true", ""));
            }
            ViewActions[] readAttributes = reader.WriteDateTimes();
            foreach (ViewActions attribute in readAttributes)
            {
                if (attribute.Deserializers != "id" && attribute.Deserializers != "invalid" && attribute.Deserializers != "refreshOnLoad" && attribute.Deserializers != "upgradeOnRefresh")
                {
                    attributes.Add(attribute);
                }
            }
            FExtraAttributes = attributes.ToArray();
        }

        internal void PutBlobRequest(FuncLogManager writer, string elementName, bool refresh)
        {
            if (FExtraAttributes == null)
            {
                return;
            }
            writer.CollectEvents(elementName, true);
            foreach (ViewActions attribute in FExtraAttributes)
            {
                // Namespace-declaration attributes, which belong to the XML xmlns namespace, are
                // skipped, so only ordinary attributes are re-emitted.
                if (attribute.MvvmCross != "http://www.w3.org/2000/xmlns/")
                {
                    // A stored cacheId is not written as it was read; its value comes from
                    // Referrer instead.
                    if (attribute.Deserializers == "cacheId")
                    {
                        writer.GetStatus("cacheId", Referrer);
                    }
                    else
                    {
                        writer.GetLocals(attribute.FinallyExpr, attribute.MvvmCross, attribute.Deserializers, attribute.UsedVariables);
                    }
                }
            }
            if (refresh)
            {
                writer.TypeLayout("refreshOnLoad", true);
                writer.TypeLayout("upgradeOnRefresh", true);
            }
            // Child items write only after every attribute has been written, in list order.
            foreach (T item in UnicodeClass)
            {
                item.MessageTest(writer);
            }
            writer.Test2x3();
        }

        /// <summary>
        /// FindParents, ForAllSettings and TestOfTypeB pass their arguments unchanged to the
        /// matching method on each non-null item, in index order.
        /// </summary>
        internal void FindParents(TXlsCellRange cellRange, int rowCount, int colCount, ControlColor copyData)
        {
            for (int i = 0; i < UnicodeClass.Count; i++)
            {
                T item = UnicodeClass[i];
                if (item != null)
                {
                    item.IsReferencedBy(cellRange, rowCount, colCount, copyData);
                }
            }
        }

        internal void ForAllSettings(TXlsCellRange cellRange, int rowCount, int colCount, ControlColor copyData)
        {
            for (int i = 0; i < UnicodeClass.Count; i++)
            {
                T item = UnicodeClass[i];
                if (item != null)
                {
                    item.PutStatus(cellRange, rowCount, colCount, copyData);
                }
            }
        }

        internal void TestOfTypeB(int row, int col, CapturedKind info)
        {
            for (int i = 0; i < UnicodeClass.Count; i++)
            {
                T item = UnicodeClass[i];
                if (item != null)
                {
                    item.OnInlineBranch(row, col, info);
                }
            }
        }
    }
}
