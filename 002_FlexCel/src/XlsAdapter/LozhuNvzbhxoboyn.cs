/*
 * Indexes items by their rectangles in a quad tree whose root can grow outward. Severity holds the
 * root and replaces it with whatever GetLocation returns, which is either the same node or a new
 * parent that wraps it. A node starts as a leaf that buffers up to ten items. When the tenth
 * arrives, the node's bounds are snapped to an aligned power-of-two square and the buffered items
 * move into four quadrant children, or stay in the node's own list if they cross a split line.
 * Point queries gather candidate items along the single path of nodes that hold the point, while
 * rectangle queries visit every overlapping node and call a callback for each item whose own test
 * passes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Spatial index (quad tree) that stores items by their bounding rectangles.
    /// </summary>
    internal class Severity<T> where T : SubDest2
    {
        /// <summary>
        /// The root node; null while the tree is empty.
        /// </summary>
        private AnonymousType<T> Albatross;
        /// <summary>
        /// Adds an item to the tree.
        /// </summary>
        /// <param name="SystemFlags">The item to add.</param>
        public void OnToolRemoved(T SystemFlags)
        {
            if (Albatross == null)
            {
                Albatross = new AnonymousType<T>(SystemFlags);
            }
            else
            {
                // The insert may return a new parent node that covers a larger area, so the result
                // must replace the root.
                Albatross = Albatross.GetLocation(SystemFlags);
            }
        }
        /// <summary>
        /// Returns the items stored in the nodes that contain the given point.
        /// </summary>
        /// <param name="ExpectedUser">X coordinate of the point.</param>
        /// <param name="Updated">Y coordinate of the point.</param>
        /// <param name="OriginalBar">Returns the bounds of the innermost node that contains the point.</param>
        /// <returns>The items found, or null if the point is outside the tree.</returns>
        public List<T> JobsPaused(int ExpectedUser, int Updated, out SubDest2 OriginalBar)
        {
            if (Albatross == null)
            {
                OriginalBar = null;
                return null;
            }
            return Albatross.ForOverArray(ExpectedUser, Updated, out OriginalBar);
        }
        /// <summary>
        /// Clears the tree. All items will be removed.
        /// </summary>
        internal void GetDocumentId()
        {
            Albatross = null;
        }
        /// <summary>
        /// Calls a method for each item that intersects with the rectangle.
        /// </summary>
        /// <param name="PointerAddress">Left side of the rectangle.</param>
        /// <param name="HttpSource">Bottom of the rectangle.</param>
        /// <param name="InMainThread">Right side of the rectangle</param>
        /// <param name="RefireCount">Top of the rectangle</param>
        /// <param name="BackgroundFill">Passed to the intersection test of each item.</param>
        /// <param name="IndexValue">The method to be called for each item intersecting with the given rectangle.</param>
        internal void CanConvertFrom(int PointerAddress, int HttpSource, int InMainThread, int RefireCount, bool BackgroundFill, Action<T> IndexValue)
        {
            if (Albatross == null) return;
            Albatross.SetWriteRoles(PointerAddress, HttpSource, InMainThread, RefireCount, BackgroundFill, IndexValue);
        }

    }

    /// <summary>
    /// A node of the quad tree. A node buffers up to Today items; when the buffer is full, the items are distributed 
    /// into the four quadrants of the node. Items that cross the lines between the quadrants stay in the node itself.
    /// </summary>
    internal class AnonymousType<T> where T : SubDest2
    {
        /// <summary>
        /// Buffer size of a leaf; inserting the tenth item splits the node.
        /// </summary>
        private const int Today = 10;

        private int ReqArity;   //bounding box of this node
        /// <summary>
        /// ReqArity and CFileName are the inclusive minimum and maximum X, and Permission and
        /// IsShutdown the inclusive minimum and maximum Y, as ForOverArray compares them against a
        /// point.
        /// </summary>
        private int Permission;
        private int CFileName;
        private int IsShutdown;

        /// <summary>
        /// Items kept by a split node because they cross a split line or the node cannot split
        /// further; the list is created only when first needed.
        /// </summary>
        private List<T> UserData;

        /// <summary>
        /// Item buffer of a leaf, filled from slot 0 with Lengths slots in use; it is null once the
        /// node has split.
        /// </summary>
        private T[] BargeWaitTicks;
        private int Lengths;
        /// <summary>
        /// Quadrant children by split line: Fontsize is low X and low Y, CalendarCache is low X and
        /// high Y, SubStructInfo is high X and low Y, and FakeDnsEntries is high X and high Y.
        /// </summary>
        private AnonymousType<T> Fontsize;
        private AnonymousType<T> CalendarCache;
        private AnonymousType<T> SubStructInfo;
        private AnonymousType<T> FakeDnsEntries;

        /// <summary>
        /// A new root leaf whose bounds are exactly the item's rectangle.
        /// </summary>
        public AnonymousType(T Relatives)
        {
            BargeWaitTicks = new T[Today];
            BargeWaitTicks[0] = Relatives;
            Lengths = 1;
            ReqArity = Relatives.NextBehavior;
            Permission = Relatives.PtClip;
            CFileName = Relatives.AppSettings;
            IsShutdown = Relatives.YyTable;
        }

        /// <summary>
        /// A leaf for a quadrant: it takes the quadrant's bounds as given instead of the item's
        /// rectangle.
        /// </summary>
        public AnonymousType(T InsertBanner, int LanguageVendor, int MyList, int Slider, int BirthDateRaw)
        {
            BargeWaitTicks = new T[Today];
            BargeWaitTicks[0] = InsertBanner;
            Lengths = 1;
            ReqArity = LanguageVendor;
            Permission = MyList;
            CFileName = Slider;
            IsShutdown = BirthDateRaw;
        }

        // builds a new parent node that holds the new item and has the existing node as one of its quadrants.
        public AnonymousType(T Calendarname, AnonymousType<T> ResultUrl)
        {
            int OptionalList, Dashes;

            ReqArity = Calendarname.NextBehavior;
            Permission = Calendarname.PtClip;
            CFileName = Calendarname.AppSettings;
            IsShutdown = Calendarname.YyTable;
            // Bounds become the union of the new item and the old node, then snap to an aligned
            // square, so the old node normally lies in a single quadrant.
            AddSourceFile(ResultUrl);
            SetBreakpoints();
            UserData = new List<T>();
            // The new item is kept in this node's own list, not pushed into a quadrant.
            UserData.Add(Calendarname);

            GetOnUnix(out OptionalList, out Dashes);

            // The old node must lie wholly on one side of each split line; if it crosses either
            // line, an internal error is reported.
            if (ResultUrl.IsShutdown <= Dashes)
            {
                if (ResultUrl.CFileName <= OptionalList)
                {
                    Fontsize = ResultUrl;
                }
                else if (ResultUrl.ReqArity > OptionalList)
                {
                    SubStructInfo = ResultUrl;
                }
                else
                {
                    PersonElement.SetWindowPos(XlsErr.ErrInternal);
                }
            }
            else if (ResultUrl.Permission > Dashes)
            {
                if (ResultUrl.CFileName <= OptionalList)
                {
                    CalendarCache = ResultUrl;
                }
                else if (ResultUrl.ReqArity > OptionalList)
                {
                    FakeDnsEntries = ResultUrl;
                }
                else
                {
                    PersonElement.SetWindowPos(XlsErr.ErrInternal);
                }
            }
            else
            {
                PersonElement.SetWindowPos(XlsErr.ErrInternal);
            }
        }

        internal AnonymousType<T> GetLocation(T OnMono)
        {
            if (BargeWaitTicks != null)
            {
                // The buffer never overflows here, because the node splits as soon as Lengths
                // reaches Today.
                BargeWaitTicks[Lengths] = OnMono;
                Lengths++;
                // The leaf's bounds grow to include the new item.
                if (OnMono.NextBehavior < ReqArity) ReqArity = OnMono.NextBehavior;
                if (OnMono.PtClip < Permission) Permission = OnMono.PtClip;
                if (OnMono.AppSettings > CFileName) CFileName = OnMono.AppSettings;
                if (OnMono.YyTable > IsShutdown) IsShutdown = OnMono.YyTable;

                if (Lengths < Today) return this;   //amortized constant.

                // Bounds are squared before distributing, because GetNamedColor places items using
                // the split lines of the squared bounds.
                SetBreakpoints();

                GetNamedColor();
                // Lengths is reset only after distribution, since GetNamedColor loops over it.
                Lengths = 0;
                BargeWaitTicks = null;
                return this;
            }

            // For a split node, an item inside the bounds is routed down from here.
            if (OnMono.NextBehavior >= ReqArity && OnMono.AppSettings <= CFileName && OnMono.PtClip >= Permission && OnMono.YyTable <= IsShutdown)
            {
                int OptionalList, Dashes;
                GetOnUnix(out OptionalList, out Dashes);

                Process32First(OptionalList, Dashes, OnMono);
                return this;
            }

            // An item outside this node gets a new parent built around this node, and that parent
            // becomes the caller's new root.
            return new AnonymousType<T>(OnMono, this);
        }

        private void GetNamedColor()
        {
            int OptionalList, Dashes;
            GetOnUnix(out OptionalList, out Dashes);

            // Items move in buffer order; each goes to the quadrant that wholly holds it or stays
            // in UserData.
            for (int i = 0; i < Lengths; i++)
            {
                T OnMono = BargeWaitTicks[i];
                Process32First(OptionalList, Dashes, OnMono);
            }
        }

        private void Process32First(int IsSerializable, int Geometry, T NumberOfHits)
        {
            if (CFileName > ReqArity && IsShutdown > Permission)
            {
                if (NumberOfHits.YyTable <= Geometry)
                {
                    if (NumberOfHits.AppSettings <= IsSerializable)
                    {
                        GetJMCStatus(ref Fontsize, NumberOfHits, ReqArity, Permission, IsSerializable, Geometry);
                        return;
                    }
                    if (NumberOfHits.NextBehavior > IsSerializable)
                    {
                        GetJMCStatus(ref SubStructInfo, NumberOfHits, IsSerializable + 1, Permission, CFileName, Geometry);
                        return;
                    }
                }
                else if (NumberOfHits.PtClip > Geometry)
                {
                    if (NumberOfHits.AppSettings <= IsSerializable)
                    {
                        GetJMCStatus(ref CalendarCache, NumberOfHits, ReqArity, Geometry + 1, IsSerializable, IsShutdown);
                        return;
                    }
                    if (NumberOfHits.NextBehavior > IsSerializable)
                    {
                        GetJMCStatus(ref FakeDnsEntries, NumberOfHits, IsSerializable + 1, Geometry + 1, CFileName, IsShutdown);
                        return;
                    }
                }
            }

            if (UserData == null) UserData = new List<T>();
            UserData.Add(NumberOfHits);
        }

        /// <summary>
        /// A missing child is created with the quadrant's bounds. An item inside the child's bounds
        /// is inserted into the child, and otherwise the child is replaced by a new parent that
        /// wraps it. The result of the nested GetLocation can be ignored, because an item inside a
        /// node's bounds never produces a new parent.
        /// </summary>
        private void GetJMCStatus(ref AnonymousType<T> FileChunks, T Nullreal, int Northing, int IsConditional, int DetailKey, int IsManaged)
        {
            if (FileChunks == null)
            {
                FileChunks = new AnonymousType<T>(Nullreal, Northing, IsConditional, DetailKey, IsManaged);
            }
            else if (GetDataForSpan(FileChunks, Nullreal.NextBehavior, Nullreal.PtClip, Nullreal.AppSettings, Nullreal.YyTable))
            {
                FileChunks.GetLocation(Nullreal);
            }
            else
            {
                FileChunks = new AnonymousType<T>(Nullreal, FileChunks);
            }
        }

        private bool GetDataForSpan(AnonymousType<T> ConfigPath, int VisualElement, int PurgeStorage, int InSendBytes, int ExplicitHeight)
        {
            // Containment test with inclusive edges on all four sides.
            return VisualElement >= ConfigPath.ReqArity && InSendBytes <= ConfigPath.CFileName && PurgeStorage >= ConfigPath.Permission && ExplicitHeight <= ConfigPath.IsShutdown;
        }

        private void AddSourceFile(AnonymousType<T> Comparison)
        {
            // Widens the bounds to the union with the other node.
            if (ReqArity > Comparison.ReqArity) ReqArity = Comparison.ReqArity;
            if (Permission > Comparison.Permission) Permission = Comparison.Permission;
            if (CFileName < Comparison.CFileName) CFileName = Comparison.CFileName;
            if (IsShutdown < Comparison.IsShutdown) IsShutdown = Comparison.IsShutdown;
        }

        //Aligns the bounds of the node to a square with a power of 2 side, so the node can be split evenly in 4 quadrants.
        public void SetBreakpoints()
        {
            // Example: with X 14..17 and Y 0..1, the start side is 4. The maximum X becomes 14 / 4
            // * 4 + 3 = 15, which is below 17, so the side doubles: with 8 it is 15 again, with 16
            // it is 15, and with 32 it is 31. The result is X 0..31 and Y 0..31.
            int StrokeColor = Math.Max(IsShutdown - Permission, CFileName - ReqArity) + 1;  //Max with
            StrokeColor = AnonymousType<T>.SetValue2(StrokeColor);  //from here: http://graphics.stanford.edu/~seander/bithacks.html#RoundUpPowerOf2Float

            int y = Permission / StrokeColor * StrokeColor + StrokeColor - 1;
            int x = ReqArity / StrokeColor * StrokeColor + StrokeColor - 1;

            while (x < CFileName || y < IsShutdown) //grow until the aligned square covers the whole node.
            {
                StrokeColor *= 2;
                y = Permission / StrokeColor * StrokeColor + StrokeColor - 1;
                x = ReqArity / StrokeColor * StrokeColor + StrokeColor - 1;
            }

            IsShutdown = y;
            CFileName = x;
            // The minimums are derived from the new maximums, so both sides equal StrokeColor
            // exactly.
            Permission = IsShutdown + 1 - StrokeColor;
            ReqArity = CFileName + 1 - StrokeColor;
        }

        private static int SetValue2(int StrokeColor)
        {
            // Rounds up to a power of two by filling every bit below the highest set bit; for
            // example, 10 becomes 9, then 13, then 15, and adding 1 gives 16. An exact power such
            // as 16 is returned unchanged.
            StrokeColor--;
            StrokeColor |= StrokeColor >> 1;
            StrokeColor |= StrokeColor >> 2;
            StrokeColor |= StrokeColor >> 4;
            StrokeColor |= StrokeColor >> 8;
            StrokeColor |= StrokeColor >> 16;
            StrokeColor++;
            return StrokeColor;
        }

        internal List<T> ForOverArray(int IsOperator, int HasLoadError, out SubDest2 DisplayName)
        {
            // A point outside the root gives null. Otherwise the reported bounds start as the
            // root's bounds and are narrowed while the search descends.
            if (IsOperator < ReqArity || IsOperator > CFileName || HasLoadError < Permission || HasLoadError > IsShutdown)
            {
                DisplayName = null;
                return null;
            }
            DisplayName = new SubDest2(ReqArity, Permission, CFileName, IsShutdown);

            List<T> r = new List<T>();
            NullNotInEnum(IsOperator, HasLoadError, DisplayName, r);

            return r;
        }

        private void NullNotInEnum(int WhiteSpaceText, int LastReading, SubDest2 InstanceCache, List<T> ControllerType)
        {
            // Every node on the path adds its whole UserData, and the final leaf adds its whole
            // buffer; items are candidates and are not tested against the point.
            if (UserData != null) ControllerType.AddRange(UserData);
            if (BargeWaitTicks != null)
            {
                for (int i = 0; i < Lengths; i++) ControllerType.Add(BargeWaitTicks[i]);
                return;
            }

            // The walk descends into the quadrant holding the point and stops at a missing child,
            // but the bounds have already been narrowed to that quadrant.
            AnonymousType<T> o = MakeRed(WhiteSpaceText, LastReading, InstanceCache);
            if (o != null) o.NullNotInEnum(WhiteSpaceText, LastReading, InstanceCache, ControllerType);
        }

        private AnonymousType<T> MakeRed(int VisualLine, int Sub2ProperName, SubDest2 TildeToken)
        {
            int OptionalList, Dashes;
            GetOnUnix(out OptionalList, out Dashes);

            if (VisualLine <= OptionalList)
            {
                TildeToken.AppSettings = OptionalList;
                if (Sub2ProperName <= Dashes)
                {
                    TildeToken.YyTable = Dashes;
                    return Fontsize;
                }
                else
                {
                    TildeToken.PtClip = Dashes + 1;
                    return CalendarCache;
                }
            }
            else
            {
                TildeToken.NextBehavior = OptionalList + 1;
                if (Sub2ProperName <= Dashes)
                {
                    TildeToken.YyTable = Dashes;
                    return SubStructInfo;
                }
                else
                {
                    TildeToken.PtClip = Dashes + 1;
                    return FakeDnsEntries;
                }
            }
        }

        /// <summary>
        /// Returns the coordinates of the lines that split this node in 4 quadrants.
        /// </summary>
        private void GetOnUnix(out int OptionalList, out int Dashes)
        {
            // Example: X 0..15 gives (15 + 0 + 1) / 2 - 1 = 7, so the low half is 0..7 and the
            // high half is 8..15.
            OptionalList = (CFileName + ReqArity + 1) / 2 - 1; //rounding up.
            Dashes = (IsShutdown + Permission + 1) / 2 - 1; //rounding up.
        }

        internal void SetWriteRoles(int CheckpointTag, int NoCallback, int Component1, int ItemType, bool LongValue, Action<T> FormattingType)
        {
            // Nodes that do not overlap the rectangle are pruned. The second argument is compared
            // as the rectangle's low Y against the node's maximum Y, and the fourth as its high Y
            // against the node's minimum Y.
            if (Component1 < ReqArity || CheckpointTag > CFileName || ItemType < Permission || NoCallback > IsShutdown) return;
            SomeCoolValue(CheckpointTag, NoCallback, Component1, ItemType, LongValue, FormattingType);
        }

        private void SomeCoolValue(int FormsAuth, int Relation, int YieldToken, int AllocSize, bool Existing, Action<T> ChildNode)
        {
            if (UserData != null)
            {
                for (int i = 0; i < UserData.Count; i++)
                {
                    // Each item runs its own intersection test with the same edges and flag before
                    // the callback is called.
                    if (UserData[i].RemoveTail(FormsAuth, Relation, YieldToken, AllocSize, Existing)) ChildNode(UserData[i]);
                }
            }

            if (BargeWaitTicks != null)
            {
                for (int i = 0; i < BargeWaitTicks.Length; i++)
                {
                    // The scan stops at the first empty slot instead of using Lengths; this works
                    // because GetLocation fills the slots in order.
                    if (BargeWaitTicks[i] == null) break;
                    if (BargeWaitTicks[i].RemoveTail(FormsAuth, Relation, YieldToken, AllocSize, Existing)) ChildNode(BargeWaitTicks[i]);
                }
                // A leaf has no children, so the search ends here.
                return;
            }

            if (Fontsize != null)
            {
                // Each child checks its own bounds in SetWriteRoles before scanning, so quadrants
                // outside the rectangle are skipped.
                Fontsize.SetWriteRoles(FormsAuth, Relation, YieldToken, AllocSize, Existing, ChildNode);
            }
            if (CalendarCache != null)
            {
                CalendarCache.SetWriteRoles(FormsAuth, Relation, YieldToken, AllocSize, Existing, ChildNode);
            }
            if (SubStructInfo != null)
            {
                SubStructInfo.SetWriteRoles(FormsAuth, Relation, YieldToken, AllocSize, Existing, ChildNode);
            }
            if (FakeDnsEntries != null)
            {
                FakeDnsEntries.SetWriteRoles(FormsAuth, Relation, YieldToken, AllocSize, Existing, ChildNode);
            }
        }
    }
}
