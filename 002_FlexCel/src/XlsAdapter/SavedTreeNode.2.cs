/*
 * Base for a node that holds child objects and a set of extra XML attributes, and passes
 * operations down to its children. RemapStandard captures attributes from a FileActions source,
 * dropping the ones this class handles itself. TimerTick later writes them back along with the
 * handled ones and every child. BuildTag, UsingNamespace, SimpleEdit1 and AnchorPoint2 each
 * forward to every non-null child. EnterIdle copies the node through the subclass's EchoValue,
 * copying the children and the attribute array.
 */
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.XlsAdapter
{
    abstract class SavedTreeNode<T> where T : NoOpLogger
    {
        /// <summary>
        /// Stays null until RemapStandard runs; while it is null, TimerTick writes nothing at all,
        /// not even the children.
        /// </summary>
        private OrderDTO[] extraMetadata;
        protected System.Collections.Generic.List<T> ObjectCreation;

        abstract internal long AppGuid
        {
            get;
        }

        abstract internal SavedTreeNode<T> EchoValue();


        protected SavedTreeNode()
        {
            ObjectCreation = new System.Collections.Generic.List<T>();
        }

        /// <summary>
        /// Each call replaces the earlier array. Example: with source attributes id, name and
        /// refreshOnLoad and doNotMergeInsert true, the kept array is invalid="true" followed by
        /// name.
        /// </summary>
        protected void RemapStandard(FileActions clusterNodes, bool doNotMergeInsert)
        {
            System.Collections.Generic.List<OrderDTO> custom = new System.Collections.Generic.List<OrderDTO>();

            if (doNotMergeInsert)
                custom.Add(new OrderDTO("", "invalid", "true", ""));

            foreach (OrderDTO a in clusterNodes.GetAlias())
            {
                // invalid is added only through doNotMergeInsert, and refreshOnLoad and
                // upgradeOnRefresh only when TimerTick gets initXWindows, so keeping the source
                // copies could write them twice.
                if (a.ConversionDict != "id" && a.ConversionDict != "invalid" &&
                  a.ConversionDict != "refreshOnLoad" && a.ConversionDict != "upgradeOnRefresh")
                    custom.Add(a);
            }

            extraMetadata = custom.ToArray();
        }

        internal void TimerTick(BuffersCursor lexer, string fullName, bool initXWindows)
        {
            if (extraMetadata == null) return;

            lexer.SwitchMode(fullName, true);

            foreach (OrderDTO custom in extraMetadata)
            {
                // Namespace declaration attributes are skipped, and cacheId is written from this
                // node's AppGuid instead of the stored value.
                if (custom.TargetAlias != "http://www.w3.org/2000/xmlns/")
                {
                    if (custom.ConversionDict == "cacheId")
                    {
                        lexer.TokenFromBson("cacheId", AppGuid);
                    }
                    else
                        lexer.FakeModule(custom.IsectStart, custom.TargetAlias, custom.ConversionDict, custom.FAccurate);
                }
            }

            if (initXWindows)
            {
                lexer.AlternateText("refreshOnLoad", true);
                lexer.AlternateText("upgradeOnRefresh", true);
            }

            // Children are written after all attributes and before WaitForDestroy, which ends the
            // output that SwitchMode began.
            foreach (T obj in ObjectCreation)
                obj.TestGet(lexer);

            lexer.WaitForDestroy();
        }

        internal void BuildTag(TXlsCellRange objectRange, int row, int col, SampleDialog passwordOptions)
        {
            for (int i = 0; i < ObjectCreation.Count; i++)
            {
                T item = ObjectCreation[i];
                if (item != null)
                {
                    item.ReadAsXml(objectRange, row, col, passwordOptions);
                }
            }
        }

        internal void UsingNamespace(TXlsCellRange objectRange, int row, int col, SampleDialog passwordOptions)
        {
            for (int i = 0; i < ObjectCreation.Count; i++)
            {
                T item = ObjectCreation[i];
                if (item != null)
                {
                    item.ComputeSHA256(objectRange, row, col, passwordOptions);
                }
            }
        }

        internal void SimpleEdit1(string rowRef, string cellRef)
        {
            for (int i = 0; i < ObjectCreation.Count; i++)
            {
                T item = ObjectCreation[i];
                if (item != null)
                {
                    item.CreateTextNode(rowRef, cellRef);
                }
            }
        }

        internal void AnchorPoint2(int address, int address2, CecilMdbAddin clientAnchorGraphic)
        {
            for (int i = 0; i < ObjectCreation.Count; i++)
            {
                T item = ObjectCreation[i];
                if (item != null)
                {
                    item.ResetLine(address, address2, clientAnchorGraphic);
                }
            }
        }

        internal virtual SavedTreeNode<T> EnterIdle(SampleDialog passwordOptions)
        {
            // EchoValue supplies the new instance. Children are converted through
            // ContinueType.AddDelegate, and null children are dropped here, unlike Reflector's
            // copy, which keeps nulls.
            SavedTreeNode<T> copy = EchoValue();
            for (int i = 0; i < ObjectCreation.Count; i++)
            {
                T item = ObjectCreation[i];
                if (item != null)
                {
                    copy.ObjectCreation.Add((T)(object)ContinueType.AddDelegate(item, passwordOptions));
                }
            }

            // A new array is made so that the copy and the original do not share it, although the
            // entries themselves are assigned as they are.
            if (extraMetadata != null)
            {
                copy.extraMetadata = new OrderDTO[extraMetadata.Length];
                for (int i = 0; i < extraMetadata.Length; i++)
                    copy.extraMetadata[i] = extraMetadata[i];
            }

            return copy;
        }
    }
}
