/*
 * Writes the document catalog object. It registers catalogId with xRef, starts the object, and
 * writes the Type and Pages entries. The outline, page mode, AcroForm and permissions entries are
 * added only when supplied, and then the dictionary and the object are closed.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal static class IntPoint
    {
        internal static void UserSetupUrl(SampleEnum dataStream, PpidGeneration xRef, int catalogId, int pagesId, int outlinesId, int acroFormId, int permsId, TPdfToken pageMode)
        {
            xRef.JsonInputIs(catalogId, dataStream);
            IndexOptions.GetClientRule(dataStream, catalogId);

            WriterWorkItem.RotateRight(dataStream);
            WriterWorkItem.IsEqual(dataStream, TPdfToken.TypeName, PersonModel.SessionEnded(TPdfToken.CatalogName));
            WriterWorkItem.IsEqual(dataStream, TPdfToken.PagesName, IndexOptions.TestGeoNear(pagesId));
            // A negative id leaves its entry out; likewise, pageMode None leaves out the PageMode
            // entry.
            if (outlinesId >= 0) WriterWorkItem.IsEqual(dataStream, TPdfToken.OutlinesName, IndexOptions.TestGeoNear(outlinesId));
            if (pageMode != TPdfToken.None) WriterWorkItem.IsEqual(dataStream, TPdfToken.PageModeName, PersonModel.SessionEnded(pageMode));

            if (acroFormId >= 0) WriterWorkItem.IsEqual(dataStream, TPdfToken.AcroFormName, IndexOptions.TestGeoNear(acroFormId));
            if (permsId >= 0) WriterWorkItem.IsEqual(dataStream, TPdfToken.PermsName, IndexOptions.TestGeoNear(permsId));
            WriterWorkItem.CreateProfile(dataStream);
            IndexOptions.BeginDocument(dataStream);
        }
    }
}
