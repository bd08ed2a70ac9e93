/*
 * Holds a location record: a cell range read from a "ref" attribute, plus five integers that each
 * default to 0 when their attribute is absent. ExitSilent builds an instance from a MemberCache,
 * and HasLayout writes the same attributes back under a "location" element, so attribute names
 * must match in both. The two override hooks shift the stored range through PapeUtilities, but
 * only when the passed CreateBug's BoolObjN equals its ForPattern.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	class NancySparkView: UserSource
	{
        #region Private Methods
        /// <summary>
        /// Private, so instances come only from ExitSilent, which fills every field.
        /// </summary>
        private NancySparkView() : base(null) { }

		internal static NancySparkView ExitSilent(MemberCache chartLines)
		{
			NancySparkView m = new NancySparkView();
			m.ConfigsDefault = chartLines.IndexExists("ref", false);
			m.Choice = chartLines.OnRowDeleted("firstHeaderRow", 0);
			m.Wildcard = chartLines.OnRowDeleted("firstDataRow", 0);
			m.ChunkIsDirty = chartLines.OnRowDeleted("firstDataCol", 0);
			m.TestScopes = chartLines.OnRowDeleted("rowPageCount", 0);
            m.AuthorityUrl = chartLines.OnRowDeleted("colPageCount", 0);
            chartLines.FormatDocument();

			return m;
		}

		internal override void HasLayout(ViewRenderer writer)
		{

			writer.GetLines1("location");
			writer.Test0x0x0("ref", ConfigsDefault, false);
			writer.UpperBound("firstHeaderRow", Choice);
			writer.UpperBound("firstDataRow", Wildcard);
			writer.UpperBound("firstDataCol", ChunkIsDirty);
			writer.TestTearDown("rowPageCount", TestScopes, 0);
            writer.TestTearDown("colPageCount", AuthorityUrl, 0);
			writer.ElemMatch();
		}

		internal override void TestCode(TXlsCellRange left, int width, int from, CreateBug loadedEntries)
		{
			// On a mismatch the range is left untouched.
			if(loadedEntries.BoolObjN != loadedEntries.ForPattern)
				return;
			PapeUtilities.InnerRun(ConfigsDefault, left, width, from, 1);
		}

		internal override void OnDomainUnload(TXlsCellRange above, int marginAllowed, int cacheResult, CreateBug claim)
		{
			if (claim.BoolObjN != claim.ForPattern)
				return;
			PapeUtilities.OnMouseDown(ConfigsDefault, above, marginAllowed, cacheResult);
		}
		#endregion

		#region Fields
		/// <summary>
		/// A ref to the cell range for this definition.
		/// </summary>
		private TXlsCellRange ConfigsDefault;
		
		private int Choice;
		private int Wildcard;
		private int ChunkIsDirty;
		private int TestScopes;
        private int AuthorityUrl;
        #endregion
	}
}
