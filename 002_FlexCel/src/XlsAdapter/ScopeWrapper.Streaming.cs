/*
 * Reads a pivot table element that refers to a cache by id, keeping each child element in ReqParms
 * in document order. TestLength1 reads the base attributes and cacheId, resolves the id through
 * ColorFunction.CreateContext, and then walks the children. "location" children are parsed as
 * ReadAllEvents, and all others are kept as generic Streamable. TheGuid1 and NewScreenshot expose
 * the resolved cache.
 */
using System.Xml.Serialization;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    #region AutoFormat
    [System.Runtime.InteropServices.ComVisible(false)]
    internal sealed class ScopeWrapper : GeneralAdorner<Streamable>
    {
        private GameObject Cache;

        internal override GeneralAdorner<Streamable> SumOfQueries()
        {
            // Only Cache is set on the new instance, and it is the same object, not a copy.
            return new ScopeWrapper() { Cache = this.Cache };
        }

        internal GameObject NewScreenshot
        {
            get { return Cache; }
        }

        internal override long TheGuid1
        {
            get
            {
                // The result is -1 when no cache was resolved, for example when cacheId is
                // missing.
                if (Cache == null) return -1;
                return Cache.TheGuid1;
            }
        }

        #region Read
        internal void TestLength1(NodeData xtr, ColorFunction Caches)
        {
            ReadAtts(xtr, Caches);
            GatherAttribs(xtr);
        }

        private void ReadAtts(NodeData xtr, ColorFunction Caches)
        {
            base.CompleteItem(xtr, false);

            // cacheId defaults to -1, and a negative value leaves Cache null.
            // ValueSource.LowerBound later removes wrappers whose NewScreenshot is null.
            long cacheId = xtr.CanConvertFrom("cacheId", -1);
            if (cacheId >= 0) Cache = Caches.CreateContext(cacheId);
        }

        private void GatherAttribs(NodeData xtr)
        {
            // When ShowSpinner is true, no children are read and ReqParms stays as it was.
            if (xtr.ShowSpinner)
            {
                xtr.AddKeyword();
                return;
            }

            string StartElement = xtr.CtorBadXri();
            if (xtr.AddKeyword())
                while (!xtr.AddMembers(StartElement))
                    switch (xtr.CreateLookupY())
                    {
                        case "location":
                            LoadLocalRange(xtr);
                            break;
                        // Every listed name falls through to default, so these and unknown
                        // elements are all kept as Streamable built from the reader.
                        case "rowItems":
                        case "colItems":
                        case "pivotFields":
                        case "rowFields":
                        case "colFields":
                        case "pageFields":
                        case "dataFields":
                        case "formats":
                        case "filters":
                        case "conditionalFormats":
                        case "chartFormats":
                        case "pivotHierarchies":
                        case "pivotTableStyleInfo":
                        case "rowHierarchiesUsage":
                        case "colHierarchiesUsage":
                        case "extLst":
                        default:
                            this.ReqParms.Add(new Streamable(xtr));
                            break;

                    }
        }

        private void LoadLocalRange(NodeData xtr)
        {
            // "location" becomes a ReadAllEvents, so its range takes part in the notifications
            // handled there.
            this.ReqParms.Add(ReadAllEvents.RenderClouds(xtr));
        }
        #endregion
    }
    #endregion
}
