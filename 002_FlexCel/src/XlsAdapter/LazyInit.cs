/*
 * LazyInit<K,T> holds a list of LeafVFuncOff<K> nodes and forwards four operations to each
 * non-null node. Each node in turn forwards them to its own list of K children. LeafVFuncOff also
 * keeps an optional array of extra XML attributes: ResolveDispChanged captures them and
 * RunInternal writes them back. Cloning works in two levels: DeepClone calls Keypad1 on each node,
 * and Keypad1 builds the new node through the subclass's WritePages and then clones the children
 * through ItemsSample.CreateMatch. UserSource is an AspNetResponse built from a MemberCache.
 */
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
    internal class LazyInit<K, T> 
        where K: AspNetResponse
        where T : LeafVFuncOff<K>
    {
        /// <summary>
        /// Never null after construction. Entries may be null, and every loop below skips them.
        /// </summary>
        private readonly List<T> childs;
        internal LazyInit()
            : base()
        {
            childs = new List<T>();
        }

        internal List<T> Children
        {
            get {return childs;}
        }

        /// <summary>
        /// Forwards to each non-null child's Decompress in list order, with the arguments
        /// unchanged.
        /// </summary>
        internal void GetEmailMsg(FlexCel.Core.TXlsCellRange listMergeOut, int transformationProvider, int dstIndex, CreateBug inHdc)
        {
            for (int i = 0; i < Children.Count; i++)
            {
                T child = Children[i];
                if (child != null)
                {
                    child.Decompress(listMergeOut, transformationProvider, dstIndex, inHdc);
                }
            }
        }

        /// <summary>
        /// Same walk as GetEmailMsg, calling RenderZoomIn on each child.
        /// </summary>
        internal void RollBoosterData(FlexCel.Core.TXlsCellRange textInfo, int wlsDosAvail, int end, CreateBug wlsList)
        {
            for (int i = 0; i < Children.Count; i++)
            {
                T child = Children[i];
                if (child != null)
                {
                    child.RenderZoomIn(textInfo, wlsDosAvail, end, wlsList);
                }
            }
        }

        /// <summary>
        /// Same walk, passing the two strings to each child's SetWidthFromFormat.
        /// </summary>
        internal void ProcessImageInMemory(string cachedClipDis, string linkingSourceProp)
        {
            for (int i = 0; i < Children.Count; i++)
            {
                T child = Children[i];
                if (child != null)
                {
                    child.SetWidthFromFormat(cachedClipDis, linkingSourceProp);
                }
            }
        }

        /// <summary>
        /// Appends clones to the branch's existing children without clearing it; null
        /// children are copied as null.
        /// </summary>
        internal virtual void DeepClone(LazyInit<K,T> branch, CreateBug refVisitor)
        {
            for (int i = 0; i< childs.Count; i ++)
            {
                // Keypad1 returns LeafVFuncOff<K>, so the cast to T works only when the child's
                // WritePages creates an object of type T.
                branch.childs.Add(childs[i] == null ? default(T) : (T)childs[i].Keypad1(refVisitor));
            }
        }


        /// <summary>
        /// Same walk, calling FormatLabel on each child.
        /// </summary>
        internal void AddEventTexts(int queueSeverity, int alertSelect, UsageProcessor newEvent)
        {
            for (int i = 0; i < Children.Count; i++)
            {
                T child = Children[i];
                if (child != null)
                {
                    child.FormatLabel(queueSeverity, alertSelect, newEvent);
                }
            }
        }
    }

    internal abstract class LeafVFuncOff<T> where  T: AspNetResponse
    {
        #region Unknown and Custom
        /// <summary>
        /// Stays null until ResolveDispChanged runs. While it is null, RunInternal writes nothing
        /// at all, not even childNodes.
        /// </summary>
        private TXlsxAttribute[] unknown = null;

        /// <summary>
        /// Written as the cacheId value by RunInternal, in place of any stored cacheId attribute.
        /// </summary>
        internal abstract long Size { get; }
        protected List<T> childNodes;

        /// <summary>
        /// Factory that subclasses implement. Keypad1 uses it to get the empty node it fills with
        /// cloned children.
        /// </summary>
        internal abstract LeafVFuncOff<T> WritePages();

        protected LeafVFuncOff()
        {
            childNodes = new List<T>();
        }

        #region Saving
        /// <summary>
        /// Replaces any earlier array. When invalid is true, the invalid attribute comes first.
        /// Example: attributes id, name and refreshOnLoad with invalid set to true give
        /// [invalid="true", name].
        /// </summary>
        protected void ResolveDispChanged(MemberCache a, bool invalid)
        {
            List<TXlsxAttribute> atts = new List<TXlsxAttribute>();
            if (invalid) atts.Add(new TXlsxAttribute("", "invalid", "true", ""));
            foreach (TXlsxAttribute att in a.GetDimensions())
            {
                // invalid comes from the flag, and refreshOnLoad and upgradeOnRefresh are written
                // by RunInternal when extractProperties is set, so copies from a would be
                // duplicates. id is dropped as well.
                if (att.ParentVisitor != "id" && att.ParentVisitor != "invalid" && att.ParentVisitor != "refreshOnLoad" && att.ParentVisitor != "upgradeOnRefresh")
                    atts.Add(att);
            }

            unknown = atts.ToArray();
        }
        #endregion

        /// <summary>
        /// Starts with writer.OnMouseUp(name, true) and ends with writer.ToJsonString(). In between
        /// it writes the stored attributes, then the two optional flags, then each child through
        /// HasLayout.
        /// </summary>
        internal void RunInternal(ViewRenderer writer, string name, bool extractProperties)
        {
            if (unknown == null) return;

            writer.OnMouseUp(name, true);
            foreach (TXlsxAttribute att in unknown)
            {
                // Attributes in the XML namespace-declaration namespace are skipped.
                if (att.ReceivingSpeed == "http://www.w3.org/2000/xmlns/") continue;
                if (att.ParentVisitor == "cacheId")
                    writer.Subscribed("cacheId", Size);
                else
                    writer.FixHoleLinkage(att.BaseTp, att.ReceivingSpeed, att.ParentVisitor, att.Collection);
            }

            if (extractProperties)
            {
                // Both are always written as true when extractProperties is set.
                writer.CreateLines("refreshOnLoad", true);
                writer.CreateLines("upgradeOnRefresh", true);
            }
            //childNodes are added after attributes.

            foreach (T child in childNodes)
            {
                child.HasLayout(writer);
            }

            writer.ToJsonString();
        }
        #endregion

        #region Clone
        /// <summary>
        /// Decompress and the three methods after it walk childNodes in order, skip null entries
        /// and pass their arguments unchanged to the matching method on K.
        /// </summary>
        internal void Decompress(FlexCel.Core.TXlsCellRange listMergeOut, int transformationProvider, int dstIndex, CreateBug inHdc)
        {
            for (int i = 0; i < childNodes.Count; i++)
            {
                T child = childNodes[i];
                if (child != null)
                {
                    child.TestCode(listMergeOut, transformationProvider, dstIndex, inHdc);
                }
            }
        }

        internal void RenderZoomIn(FlexCel.Core.TXlsCellRange textInfo, int esp, int end, CreateBug gssa)
        {
            for (int i = 0; i < childNodes.Count; i++)
            {
                T child = childNodes[i];
                if (child != null)
                {
                    child.OnDomainUnload(textInfo, esp, end, gssa);
                }
            }
        }

        internal void SetWidthFromFormat(string prefixAlteredSyntax, string namespaceAlteredRef)
        {
            for (int i = 0; i < childNodes.Count; i++)
            {
                T child = childNodes[i];
                if (child != null)
                {
                    child.RedrawText(prefixAlteredSyntax, namespaceAlteredRef);
                }
            }
        }

        internal void FormatLabel(int queueSeverity, int alertSelect, UsageProcessor newEvent)
        {
            for (int i = 0; i < childNodes.Count; i++)
            {
                T child = childNodes[i];
                if (child != null)
                {
                    child.ToNative(queueSeverity, alertSelect, newEvent);
                }
            }
        }

        /// <summary>
        /// Each non-null child is cloned through ItemsSample.CreateMatch, which needs the child to
        /// be an ItemsSample; otherwise the cast throws InvalidCastException. Null children are
        /// dropped here, while DeepClone keeps nulls. The unknown array is a new array, but its
        /// elements are shared with the source.
        /// </summary>
        internal virtual LeafVFuncOff<T> Keypad1(CreateBug refVisitor)
        {
            LeafVFuncOff<T> cloned = WritePages();
            for (int i = 0; i < childNodes.Count; i ++)
            {
                T child = childNodes[i];
                if (child != null)
                {
                    cloned.childNodes.Add((T)(object)ItemsSample.CreateMatch((ItemsSample)(object)child, refVisitor));
                }
            }

            if (unknown != null)
            {
                cloned.unknown = new TXlsxAttribute[unknown.Length];
                for (int i = 0; i < unknown.Length; i++)
                {
                    cloned.unknown[i] = unknown[i];
                }
            }

            return cloned;
        }
        #endregion
    }

    internal class UserSource : AspNetResponse
    {
        internal UserSource(MemberCache a)
            : base(a)
        {
        }
    }
}
