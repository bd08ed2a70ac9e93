/*
 * Wraps another table, delegating locale, columns and relations to it. CreateState builds the
 * inner table's state and hands it, with the stored count and extra value, to ResultHelper.
 * Filtering and distinct run on the inner table, and the result is wrapped again with the same
 * count and value. That way these settings survive those operations, while the new wrapper's
 * parent is this wrapper.
 */
using System.Globalization;

namespace FlexCel.Report
{
	/// <summary>
	/// A "Top" to a VirtualDataTableState+VirtualDataTable. Chops the source state to X records
	/// </summary>
	class GeoNearHit: VirtualDataTable
	{

        /// <summary>
        /// The inner table whose data and columns are exposed.
        /// </summary>
        internal VirtualDataTable ExecuteId;
        /// <summary>
        /// Passed unchanged to every state created and to every rewrapped table.
        /// </summary>
        internal int PageBlobSize;
        /// <summary>
        /// Passed along together with PageBlobSize.
        /// </summary>
        internal object CallSetter;

        public GeoNearHit(string LabelText, VirtualDataTable RootNode, VirtualDataTable IsDebugging, int VisualLineMode, object FillColor):base(LabelText, RootNode)
		{
            this.ExecuteId = IsDebugging;
            this.PageBlobSize = VisualLineMode;
            this.CallSetter = FillColor;
		}

        public override CultureInfo Locale
		{
			get 
			{
                return ExecuteId.Locale;
			}
		}

        public override VirtualDataTableState CreateState(string Flatten, TMasterDetailLink[] SymDocuments, TSplitLink Venues)
		{
            return new ResultHelper(this, PageBlobSize, CallSetter, ExecuteId.CreateState(Flatten, SymDocuments, Venues));
		}


		//Information about columns.
		#region Columns
        public override int ColumnCount
        {
            get
            {
                return ExecuteId.ColumnCount;
            }

        }

        public override int GetColumn(string IntoKeyword)
        {
            return ExecuteId.GetColumn(IntoKeyword);
        }

        public override string GetColumnName(int Downloadurl)
        {
            return ExecuteId.GetColumnName(Downloadurl);
        }

        public override string GetColumnCaption(int FillText)
        {
            return ExecuteId.GetColumnCaption(FillText);
        }
        #endregion

        public override VirtualDataTable FilterData(string FillShape, string String1)
        {
            // The new wrapper is created by this wrapper, while its data comes from filtering the
            // inner table.
            return new GeoNearHit(FillShape, this, ExecuteId.FilterData(FillShape, String1), PageBlobSize, CallSetter);
        }

        public override VirtualDataTable GetDistinct(string HasChildNodes, int[] IsFinal)
        {
            return new GeoNearHit(HasChildNodes, this, ExecuteId.GetDistinct(HasChildNodes, IsFinal), PageBlobSize, CallSetter);
        }

		/// <summary>
		/// Relations are resolved by the inner table, so this wrapper adds nothing to them.
		/// </summary>
		public override TRelation GetRelationWith(VirtualDataTable DisplayFlags)
		{
            return ExecuteId.GetRelationWith(DisplayFlags);
		}
	}


}
