/*
 * Holds a rectangle, a label, a double and several settings. The constructor sets the first three
 * and gives AdminDb and QueryClause starting values. Clone lets a copy's label and line options
 * change without touching the original.
 */
using System;
using FlexCel.Core;
using System.Drawing.Drawing2D;

namespace FlexCel.Render
{
    class MapEquivalence: ICloneable
    {
        internal TUIRectangle YyErrorCode;
        internal TDataLabel ItemChanging;
        internal double FieldMarshals;

        internal bool WriteCount;
        internal ChartLineOptions MaskErrors;

        internal SparkleGit AdminDb;
        internal MoneyFormatter QueryClause;
        internal double OnCompleted;
        internal double ObjectId;

        internal TPointF CommandLookup;

        internal FromUnixTime OldGossip;
        internal FromUnixTime ImContext;

        internal MapEquivalence(TUIRectangle RouteUrl, TDataLabel Extract, double Directories)
        {
            this.YyErrorCode = RouteUrl;
            this.ItemChanging = Extract;
            this.FieldMarshals = Directories;

            AdminDb = SparkleGit.Contacts;
            QueryClause = MoneyFormatter.AllLayouts;

        }

        #region ICloneable Members

        public object Clone()
        {
            // MemberwiseClone copies every field. Only ItemChanging and MaskErrors then get their
            // own clones; the rest stay as MemberwiseClone leaves them.
            MapEquivalence Result = (MapEquivalence)MemberwiseClone();
            if (ItemChanging != null) Result.ItemChanging = (TDataLabel)ItemChanging.Clone();
            if (MaskErrors != null) Result.MaskErrors = (ChartLineOptions)MaskErrors.Clone();
            return Result;
        }

        #endregion
    }
}
