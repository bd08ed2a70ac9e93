using System;
using System.Text;
using FlexCel.Core;
using System.IO;
using FlexCel.Render;
using FlexCel.Pdf;

namespace FlexCel.Pdf
{
    internal static class Planerator
    {
        internal static void DoSwitch(SecondChrome writer, int parentId, CopyInput page, TileData fieldData, PopType xref, int pageIndex, int pageCount, ref int resourceCounter)
        {
			{
				BodyExpr.ErrorMessage4(xref, writer, page.r54a83f793c6c4a02bb9937f0c0dace61);
				NLogApiMerger.GetTokenSecret(writer);

				NLogApiMerger.HandleCreated(writer, TPdfToken.TypeName, TPdfToken.PageName);
				NLogApiMerger.Intercept(writer, TPdfToken.ParentName, BodyExpr.NameContains(parentId));
				NLogApiMerger.Intercept(writer, TPdfToken.ContentsName, BodyExpr.NameContains(page.CacheResolver.ColumnExtract));

				// Page sizes are kept in hundredths of an inch and converted to points at 72 per
				// inch. For example, a width of 850 becomes 612 and a height of 1100 becomes 792.
				string s = TPdfTokens.GetString(TPdfToken.OpenArray) + "0 0 " + BinContainer.ImplicitGrant(page.CacheResolver.MetaWriteRoles.Width * 72.0 / 100.0) + " " + BinContainer.ImplicitGrant(page.CacheResolver.MetaWriteRoles.Height * 72.0 / 100.0) + TPdfTokens.GetString(TPdfToken.CloseArray);

				NLogApiMerger.Intercept(writer, TPdfToken.MediaBoxName, s);
				// The Annots entry is written only when the page has annotations that apply to
				// this page.
				if (page.UsedNonces.UnmapSimple(fieldData, pageIndex, pageCount))
				{
					NLogApiMerger.Intercept(writer, TPdfToken.AnnotsName, page.UsedNonces.SetIndexerTest(writer, xref, fieldData, pageIndex, pageCount));
				}

                page.FakePosition.ExtractOrderBy(writer, xref, ref resourceCounter);

                // The StructParents entry is written only when ParseHundreds gave this page an
                // index.
                if (page.TxtUsername >= 0)
					NLogApiMerger.SetEnd(writer, TPdfToken.StructParentsName, page.TxtUsername);

				// A nonzero writer setting adds Tabs /S, which sets the tab order to follow the
				// structure.
				if (writer.Dissoc != 0)
					NLogApiMerger.Intercept(writer, TPdfToken.TabsName, "/S");

                NLogApiMerger.AddFieldLayout(writer);

                BodyExpr.SetUnchecked(writer);
			}
        }
    }

    /// <summary>
    /// Writes the document information dictionary.
    /// </summary>
    internal class EventStatus : NLogApiMerger
    {
		internal int SetterCache = -1;

        /// <summary>
        /// Writes the document properties.
        /// </summary>
        /// <param name="writer">Stream where the properties will be written.</param>
        /// <param name="xref">Cross reference table.</param>
        /// <param name="properties">Document properties.</param>
        /// <param name="createDateTime">Creation date time of the file.</param>
        internal void ParseEquals(SecondChrome writer, PopType xref, TPdfProperties properties, DateTime createDateTime)
        {

            // The info dictionary gets a new object number, which is kept in SetterCache so that
            // it can be referenced afterwards.
            SetterCache = xref.TestFunctions();
            BodyExpr.ErrorMessage4(xref, writer, SetterCache);
            NLogApiMerger.GetTokenSecret(writer);
            // Adobe does not like empty entries. It will complain the file is damaged.

            if (!string.IsNullOrEmpty(properties.Title))
            {
                NLogApiMerger.ScanGetter(writer, TPdfToken.TitleName, properties.Title);
                HtmlOptions.AddUnwrapper(writer, "");
            }
            if (!string.IsNullOrEmpty(properties.Author))
            {
                NLogApiMerger.ScanGetter(writer, TPdfToken.AuthorName, properties.Author);
                HtmlOptions.AddUnwrapper(writer, "");
            }
            if (!string.IsNullOrEmpty(properties.Subject))
            {
                NLogApiMerger.ScanGetter(writer, TPdfToken.SubjectName, properties.Subject);
                HtmlOptions.AddUnwrapper(writer, "");
            }
            if (!string.IsNullOrEmpty(properties.Keywords))
            {
                NLogApiMerger.ScanGetter(writer, TPdfToken.KeywordsName, properties.Keywords);
                HtmlOptions.AddUnwrapper(writer, "");
            }
            if (!string.IsNullOrEmpty(properties.Creator))
            {
                NLogApiMerger.ScanGetter(writer, TPdfToken.CreatorName, properties.Creator);
                HtmlOptions.AddUnwrapper(writer, "");
            }

            // The producer entry is the producer token followed by the FlexCel assembly version.
            string producer = EventStatus.WithInterval();
            if (!string.IsNullOrEmpty(producer))
            {
                NLogApiMerger.ScanGetter(writer, TPdfToken.ProducerName, producer);
                HtmlOptions.AddUnwrapper(writer, "");
            }
            // The creation date is always written, even when every text entry is empty.
            NLogApiMerger.Intercept(writer, TPdfToken.CreationDateName, WriteHtml.DeleteIndices(createDateTime));

            NLogApiMerger.AddFieldLayout(writer);
            
            BodyExpr.SetUnchecked(writer);
        }
        
        public static string WithInterval()
        {
            string producer = TPdfTokens.GetString(TPdfToken.Producer);
            producer += FlexCel.Core.AssemblyHelper.GetFlexCelAssembly().GetName().Version.ToString();
            return producer;
        }
    }

    internal class FakeConsumer : NLogApiMerger
    {
        private int PermsId = -1;

        /// <summary>
        /// Writes the permissions dictionary of a signed document.
        /// </summary>
        /// <param name="writer">Stream where the permissions will be written.</param>
        /// <param name="xref">Cross reference table.</param>
        /// <param name="signatureNumber">Object number of the signature. -1 if no signature exists.</param>
        internal void BindToObject(SecondChrome writer, PopType xref, int signatureNumber)
        {
            // Without a signature there is nothing to write, and RequestWrote then returns -1
            // without reserving an object number.
            if (RequestWrote(writer, xref, signatureNumber) < 0)
                return;

            if (signatureNumber < 0)
                return;

            BodyExpr.ErrorMessage4(xref, writer, PermsId);
            NLogApiMerger.GetTokenSecret(writer);
            NLogApiMerger.Intercept(writer, TPdfToken.DocMDPName, BodyExpr.NameContains(signatureNumber));
            NLogApiMerger.AddFieldLayout(writer);
            BodyExpr.SetUnchecked(writer);
        }

        /// <summary>
        /// Reserves the permissions object number the first time it is asked for, and returns that
        /// same number on every later call. This keeps the reference and the object itself in
        /// agreement. Returns -1 when signatureNumber is negative.
        /// </summary>
        internal int RequestWrote(SecondChrome writer, PopType xref, int signatureNumber)
        {			
			if (signatureNumber < 0)
				return -1;
			
			if (PermsId < 0)
				PermsId = xref.TestFunctions();
			
			return PermsId;						
        }
    }
}
