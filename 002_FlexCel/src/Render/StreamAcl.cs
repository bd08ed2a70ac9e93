using FlexCel.Core;

namespace FlexCel.Render
{
    #region StreamAcl
    /// <summary>
    /// This structure has the information for an entry in the printer translation table. 
    /// </summary>
    /// <remarks>Inplementation note: 
    /// We are using a rectangle array instead of having it as a field inside this structure, because the translation table with
    /// two fields plus the rectangle pointer uses 20 bytes, just 2 more than the 18 we will use with the array. Adding the
    /// array however will double the size of the table, or make the structure a little bit more complex. As the first case
    /// is far less likely, the array was chosen. If in the future we need to optimize for the 2 byte difference we can 
    /// still make the array an inside field. </remarks>
    internal struct StreamAcl
    {
        /// <summary>
        /// Indicates wether the rectangle should be translated horizontally when erasing.
        /// </summary>
        internal bool ButtonCancel;

        /// <summary>
        /// Indicates wether the rectangle should be translated vertically when erasing.
        /// </summary>
        internal bool RequestId;

        /// <summary>
        /// Indicates wether the translation of the shape is inside the rectangle.
        /// </summary>
        internal bool Expressions;

        /// <summary>
        /// Set of polygons that comprise this rectangle.
        /// For example for a square we create one rectangle with 4 sides, but to translate when erasing, it may be better
        /// to have a set of 5 rectangles (each with 2 sides), so we can translate the different sides in different ways.
        /// </summary>
        internal TPointF[][] RetryAfter;

        /// <summary>
        /// Polygon list starts null; callers must assign it before it counts as holding shapes.
        /// </summary>
        internal StreamAcl(bool HttpWebRequest, bool Factory, bool TypeHandle)
        {
            this.ButtonCancel = HttpWebRequest;
            this.RequestId = Factory;
            this.Expressions = TypeHandle;
            this.RetryAfter = null;
        }

        /// <summary>
        /// True only if at least one polygon has a point. A null list, null entries or empty arrays
        /// all give false, so an entry with only empty polygons is treated as having nothing to
        /// translate.
        /// </summary>
        internal bool GetSqlDbType()
        {
            if (RetryAfter == null) return false;
            for (int i = 0; i < RetryAfter.Length; i++)
            {
                // Null entries are skipped rather than failing, so the array may be sparsely
                // filled.
                if (RetryAfter[i] != null && RetryAfter[i].Length > 0) return true;
            }
            return false;
        }
    }
    #endregion
}
