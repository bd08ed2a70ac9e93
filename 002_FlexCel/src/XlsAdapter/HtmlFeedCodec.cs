/*
 * Holds a flat snapshot of a workbook's document properties as plain fields, which the static Load
 * fills from an ExcelFile. Load reads each property through GetProperty keyed by TPropertyId and
 * passes the text ones through Db.ConvertEmptyToNull. It keeps the two timestamps only when they
 * come back as DateTime values, and callers then read the fields directly.
 */
using System;
using System.Security;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class HtmlFeedCodec
    {

	#region Public Attributes
		public string Category;
		public string Status;
		public string Author;
		public string LastSavedBy;
		public string Comments;
		public string Keywords;
		public string RevisionNumber;
		public string Subject;
		public string Title;
		/// <summary>
		/// Load leaves this null when the stored property is missing or is not a DateTime.
		/// </summary>
		public Nullable<DateTime> CreateTimeDate;
		public Nullable<DateTime> LastSavedTimeDate;
		public string Version;
		public string NameOfCreatingApplication;
		public bool Locked;
		public bool Revisions;
		public bool Structure;
		public bool Visible;
		#endregion

        #region Static methods
        /// <summary>
        /// Each GetProperty call is independent, so the order of the reads does not matter. A
        /// string or date field whose property yields nothing keeps its default of null.
        /// </summary>
        internal static HtmlFeedCodec Load(ExcelFile xls)
        {
            HtmlFeedCodec Docp = new HtmlFeedCodec();

            Docp.Category = Db.ConvertEmptyToNull(xls.GetProperty(TPropertyId.Category));
            Docp.Status = Db.ConvertEmptyToNull(xls.GetProperty(TPropertyId.Status));
            Docp.Author = Db.ConvertEmptyToNull(xls.GetProperty(TPropertyId.Author));
            Docp.LastSavedBy = Db.ConvertEmptyToNull(xls.GetProperty(TPropertyId.LastSavedBy));
            Docp.Comments = Db.ConvertEmptyToNull(xls.GetProperty(TPropertyId.Comments));
            Docp.Keywords = Db.ConvertEmptyToNull(xls.GetProperty(TPropertyId.Keywords));
            Docp.RevisionNumber = Db.ConvertEmptyToNull(xls.GetProperty(TPropertyId.RevisionNumber));
            Docp.Subject = Db.ConvertEmptyToNull(xls.GetProperty(TPropertyId.Subject));
            Docp.Title = Db.ConvertEmptyToNull(xls.GetProperty(TPropertyId.Title));

            object cd = xls.GetProperty(TPropertyId.CreateTimeDate);
            // The type test rejects any other kind of value, so CreateTimeDate stays null instead
            // of the cast throwing.
            if (cd != null && cd is DateTime)
            {
                Docp.CreateTimeDate = (DateTime)cd;
            }
            object ltd = xls.GetProperty(TPropertyId.LastSavedTimeDate);
            if (ltd != null && ltd is DateTime)
            {
                Docp.LastSavedTimeDate = (DateTime)ltd;
            }

            Docp.Version = Db.ConvertEmptyToNull(xls.GetProperty(TPropertyId.Version));

            // Unlike the text fields above, this one goes through Convert.ToString for any
            // non-null object. Non-string values become their string form, and an empty string is
            // kept as it is.
            object noca = xls.GetProperty(TPropertyId.NameOfCreatingApplication);
            if (noca != null)
            {
                Docp.NameOfCreatingApplication = Convert.ToString(noca);
            }
            return Docp;
        }

        #endregion
    }
}
