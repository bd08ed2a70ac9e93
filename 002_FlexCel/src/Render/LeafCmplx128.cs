/*
 * Buckets printable shapes into a coarse grid over a cell range, so that a query for a cell
 * rectangle only scans the buckets it overlaps. TestNoLock must fill the grid before RoundtripCode
 * reads it. MetadataSystem keeps a list of cell ranges that can be searched by cell and pruned by
 * row. ReadEvent is a value type whose equality compares its Generator and each element of its
 * array.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
    /*
	 A matrix of objects to speed up the visualization of objects in a sheet (like images).
	 We define a fixed size array, and rows and columns share objects between them.
	 */
    internal class LeafCmplx128
    {
        /// <summary>
        /// Rows per bucket, never below 1.
        /// </summary>
        int ActionType;
        /// <summary>
        /// Columns per bucket, never below 1.
        /// </summary>
        int MarginControl;
        /// <summary>
        /// Top row of the indexed range; row numbers are taken relative to it.
        /// </summary>
        int EventTypes;
        /// <summary>
        /// Left column of the indexed range.
        /// </summary>
        int LayoutMask;

        /// <summary>
        /// Grid of buckets. A bucket stays null until some shape lands in it.
        /// </summary>
        HeadResponse[,] Unused;

        internal LeafCmplx128(int TypeOfToken, int IsArbiter, TXlsCellRange BodyHandler)
        {
            // The grid size rounds up. For example, 100 rows with 32 rows per bucket gives
            // (99)/32+1 = 4 bucket rows.
            ActionType = Math.Max(TypeOfToken, 1);
            MarginControl = Math.Max(IsArbiter, 1);
            Unused = new HeadResponse[(BodyHandler.RowCount - 1) / ActionType + 1, (BodyHandler.ColCount - 1) / MarginControl + 1];

            EventTypes = BodyHandler.Top;
            LayoutMask = BodyHandler.Left;
        }

        static readonly Operation HiddenForm = new Operation();

        /// <summary>
        /// Walks the objects from last to first. It skips shapes that are not printed, are hidden,
        /// are comments, or have no anchor.
        /// </summary>
        internal void TestNoLock(ExcelFile CreateStream)
        {
            for (int objId = CreateStream.ObjectCount; objId >= 1; objId--)
            {
                TShapeProperties props = CreateStream.GetObjectProperties(objId, true);
                if (!props.Print || !props.Visible) continue;

                if (props.ObjectType == TObjectType.Comment) continue;

                TClientAnchor r = props.NestedAnchor;
                if (r == null) continue;

                // Turns anchor rows and columns into bucket indexes. For example, with Top 1 and
                // 32 rows per bucket, row 40 maps to (39)/32 = 1. Each index is clamped to the
                // grid. If a shape lies past the grid, r1 ends up greater than r2 and the loops
                // below do nothing.
                int r1 = (r.Row1 - EventTypes) / ActionType;
                if (r1 < 0) r1 = 0;

                int r2 = (r.Row2 - EventTypes) / ActionType;
                if (r2 >= Unused.GetLength(0)) r2 = Unused.GetLength(0) - 1;

                int c1 = (r.Col1 - LayoutMask) / MarginControl;
                if (c1 < 0) c1 = 0;

                int c2 = (r.Col2 - LayoutMask) / MarginControl;
                if (c2 >= Unused.GetLength(1)) c2 = Unused.GetLength(1) - 1;

                for (int i = r1; i <= r2; i++)
                {
                    for (int k = c1; k <= c2; k++)
                    {
                        // Stores the object index on the shared properties, which are then added
                        // to every bucket the shape spans.
                        props.SignedRequest = objId;
                        if (Unused[i, k] == null) Unused[i, k] = new HeadResponse();
                        Unused[i, k].AtHourOfDay(props);

                    }
                }
            }
        }

        /// <summary>
        /// Returns the shapes whose anchors overlap rows ShowTabs..ArrayLength and columns
        /// Somethings..Jobtype. It returns an empty HeadResponse if nothing overlaps.
        /// </summary>
        internal HeadResponse RoundtripCode(int ShowTabs, int Somethings, int ArrayLength, int Jobtype)
        {
            int r1 = (ShowTabs - EventTypes) / ActionType;
            if (r1 < 0) r1 = 0;

            int r2 = (ArrayLength - EventTypes) / ActionType;
            if (r2 >= Unused.GetLength(0)) r2 = Unused.GetLength(0) - 1;

            int c1 = (Somethings - LayoutMask) / MarginControl;
            if (c1 < 0) c1 = 0;

            int c2 = (Jobtype - LayoutMask) / MarginControl;
            if (c2 >= Unused.GetLength(1)) c2 = Unused.GetLength(1) - 1;

            HeadResponse Responses = new HeadResponse();
            for (int i = r1; i <= r2; i++)
            {
                for (int k = c1; k <= c2; k++)
                {
                    HeadResponse lines = Unused[i, k];
                    if (lines != null)
                    {
                        for (int j = lines.EventBus - 1; j >= 0; j--)
                        {
                            TClientAnchor Hidden = lines[j].NestedAnchor;

                            // Buckets are coarse, so each candidate is checked again against the
                            // exact query rectangle.
                            if (Hidden.Row1 > ArrayLength || Hidden.Row2 < ShowTabs || Hidden.Col1 > Jobtype || Hidden.Col2 < Somethings) continue;

                            // A shape that spans several buckets is met once per bucket. It is
                            // inserted only when the lookup returns a negative result, and the
                            // complement of that result gives the insertion position.
                            int ix = Responses.AsyncStepOut(lines[j], HiddenForm);
                            if (ix < 0)
                            {
                                ix = ~ix;
                                Responses.IListClear(ix, lines[j]);
                            }
                        }
                    }
                }
            }

            return Responses;
        }
    }

    internal class MetadataSystem
    {
        List<TXlsCellRange> Separators;

        internal MetadataSystem()
        {
            Separators = new List<TXlsCellRange>();
        }

        internal TXlsCellRange this[int i]
        {
            get { return Separators[i]; }
        }

        /// <summary>
        /// Searches from the newest range to the oldest. It returns the index of the most recently
        /// added range that holds the cell, or -1 if none does.
        /// </summary>
        internal bool DynamicMap(int AccessTokenUrl, int Personal, out int MasterName)
        {
            for (int i = Separators.Count - 1; i >= 0; i--)
            {
                TXlsCellRange Handler = Separators[i];
                if (Handler.HasRow(AccessTokenUrl) && Handler.HasCol(Personal))
                {
                    MasterName = i; return true;
                }
            }

            MasterName = -1; return false;
        }

        internal bool SimplePInvoke(int Buffers, int Nearest)
        {
            int idx;
            return DynamicMap(Buffers, Nearest, out idx);
        }

        internal void AppendType(int RParToken, int TestStream, int VisibilityMask, int CacheDiscovery)
        {
            // The last two arguments are reduced by one, so they are passed one past the end of
            // the range.
            Separators.Add(new TXlsCellRange(RParToken, TestStream, VisibilityMask - 1, CacheDiscovery - 1));
        }

        /// <summary>
        /// Removes every range whose Bottom is above the given row. It iterates backward so that
        /// RemoveAt does not shift entries that have not been checked yet.
        /// </summary>
        internal void ToCapiKeyBlob(int ControllerName)
        {
            for (int i = Separators.Count - 1; i >= 0; i--)
            {
                TXlsCellRange Handler = Separators[i];
                if (Handler.Bottom < ControllerName) Separators.RemoveAt(i);
            }
        }
    }

    internal struct ReadEvent
    {
        public OpenIdChannel Generator;
        public OpenIdChannel[] TagExpr;

        #region Equals & GetHashCode
        /// <summary>
        /// Equal only if both Generators match and both arrays have the same length and matching
        /// elements in order.
        /// </summary>
        public static bool operator ==(ReadEvent TextSnapshot, ReadEvent TableEndpoint)
        {
            if (TextSnapshot.Generator != TableEndpoint.Generator) return false;
            if (TextSnapshot.TagExpr.Length != TableEndpoint.TagExpr.Length) return false;
            for (int i = 0; i < TextSnapshot.TagExpr.Length; i++)
            {
                if (TextSnapshot.TagExpr[i] != TableEndpoint.TagExpr[i]) return false;
            }

            return true;
        }

        public static bool operator !=(ReadEvent TextSnapshot, ReadEvent TableEndpoint)
        {
            return !(TextSnapshot == TableEndpoint);
        }

        public override bool Equals(object DefaultAccents)
        {
            // An object that is not a ReadEvent is never equal.
            if (!(DefaultAccents is ReadEvent)) return false;
            return (ReadEvent)DefaultAccents == this;
        }

        public override int GetHashCode()
        {
            // Copies the elements into an object array so that DockContainer can combine them with
            // the Generator hash.
            object[] hashItems = new object[TagExpr.Length];
            System.Array.Copy(TagExpr, hashItems, TagExpr.Length);
            return DockContainer.GetConventions(new int[] { Generator.GetHashCode(), DockContainer.IsSpecified(hashItems) });
        }
        #endregion
    }
}
