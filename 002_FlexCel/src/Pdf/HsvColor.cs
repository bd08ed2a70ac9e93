/*
 * Writes the XMP metadata stream object that the catalog's Metadata entry refers to, with its
 * length written as a separate object. It records the stream position before and after AppendText,
 * then writes the difference under a second reserved index, because the length is known only after
 * the XML has been written.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Text;
using FlexCel.Core;
using System.Security.Cryptography;

namespace FlexCel.Pdf
{
    internal static partial class HsvColor
    {
        private static void OnLaunched(SecondChrome worker, PopType determineType, int getCategory, TPdfType type1, TPdfProperties properties, string fileGuid, DateTime modDate, bool useInterleaving, bool validating, TPdfSubType subtype)
        {
            BodyExpr.ErrorMessage4(determineType, worker, getCategory);

            int xmlExtension = determineType.TestFunctions();
            GuidUtil.ParseArguments(worker, xmlExtension, false, new TPdfToken[] {TPdfToken.TypeName, TPdfToken.SubtypeName}, new string[] { TPdfTokens.GetString(TPdfToken.MetadataName), TPdfTokens.GetString(TPdfToken.XMLName) });
            // Example: positions 4000 and 7120 give a length object holding 3120. An overflow in
            // the subtraction throws because the subtraction is checked.
            long xmlStart = worker.FocusEvents;
            bool savedCheckObjectsOutputOid = worker.CheckObjectsOutputOid;
            try
            {
                worker.CheckObjectsOutputOid = false;
                AppendText(worker, properties, type1, subtype, fileGuid, modDate, useInterleaving, validating);
            }
            finally
            {
                worker.CheckObjectsOutputOid = savedCheckObjectsOutputOid;
            }
            long xmlEnd = worker.FocusEvents;

            GuidUtil.GetLambda(worker);
            BodyExpr.SetUnchecked(worker);
            BodyExpr.ErrorMessage4(determineType, worker, xmlExtension);
            HtmlOptions.AddUnwrapper(worker, checked(xmlEnd - xmlStart).ToString(CultureInfo.InvariantCulture));

            BodyExpr.SetUnchecked(worker);
        }

    }
}
