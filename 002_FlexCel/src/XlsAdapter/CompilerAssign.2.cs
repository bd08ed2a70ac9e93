/*
 * Builds a workbook by loading an empty template kept in the embedded XlsData.EmptyFiles zip.
 * MapVirtualKey picks the template for the requested file format and returns it as an in-memory
 * copy. TimeDecode creates the instance, and DeleteEvent then reads that template into it through
 * the record reader, so the instance is ready only after both steps have run.
 */
using System;
using System.IO;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal partial class CompilerAssign : MetadataSystem
    {
        /// <summary>
        /// Each case returns from inside the using blocks, so the entry stream, the resource stream
        /// and the zip reader are disposed after OnSelectAll has produced its copy; any format
        /// without its own case falls to the default, unversioned template.
        /// </summary>
        internal static Stream MapVirtualKey(TExcelFileFormat RotationX)
        {
            using (TZippyReader zr = new TZippyReader(true))
            {
                using (Stream st = new MemoryStream(Resources.XlsData.EmptyFiles))
                {
                    zr.Open(st, true);
                    switch (RotationX)
                    {
                        case TExcelFileFormat.v2007:
                            using (Stream dataStream = zr.GetFile("EmptyWorkbook2007.xls"))
                            {
                                return OnSelectAll(dataStream);
                            }

                        case TExcelFileFormat.v2010:
                            using (Stream dataStream = zr.GetFile("EmptyWorkbook2010.xls"))
                            {
                                return OnSelectAll(dataStream);
                            }

                        case TExcelFileFormat.v2013:
                            using (Stream dataStream = zr.GetFile("EmptyWorkbook2013.xls"))
                            {
                                return OnSelectAll(dataStream);
                            }

                        case TExcelFileFormat.v2016:
                            using (Stream dataStream = zr.GetFile("EmptyWorkbook2016.xls"))
                            {
                                return OnSelectAll(dataStream);
                            }

                        case TExcelFileFormat.v2019:
                            using (Stream dataStream = zr.GetFile("EmptyWorkbook2019.xls"))
                            {
                                return OnSelectAll(dataStream);
                            }

                        default:

                            using (Stream dataStream = zr.GetFile("EmptyWorkbook.xls"))
                            {
                                return OnSelectAll(dataStream);
                            }

                    }
                }
            }
        }

        /// <summary>
        /// Sizes the buffer to the source length plus 16 bytes, passes both streams to
        /// ModuleTable.PropertyValues, and rewinds to position 0 so the caller reads from the
        /// start.
        /// </summary>
        private static Stream OnSelectAll(Stream MemberCache)
        {
            MemoryStream ms = new((int)MemberCache.Length + 16);
            ModuleTable.PropertyValues(MemberCache, ms);
            ms.Position = 0;
            return ms;
        }

        internal static CompilerAssign TimeDecode(ServiceAdded TabIndex, TXlsBiffVersion OrderDetails, TExcelFileFormat LastReading)
        {
            var cqhb = new CompilerAssign(TabIndex, /*hasOverloads*/false, false, Guid.NewGuid());

            cqhb.DeleteEvent(TabIndex, OrderDetails, LastReading);

            return cqhb;
        }

        private void DeleteEvent(ServiceAdded UseRegexText, TXlsBiffVersion AutoScroll, TExcelFileFormat UseConfigLocal)
        {
            ServiceBuilder Context = new ServiceBuilder(null);

            using (Stream fileStream = MapVirtualKey(UseConfigLocal))
            {
                using Instance2 xls = new(fileStream);
                xls.TestDBRef("Workbook");
                // The reader takes its settings from the ServiceAdded argument, a fresh
                // ServiceBuilder and the requested BIFF version.
                SharpenEffect xlsView = new AQueryClause(xls, UseRegexText.AsBsonDateTime, UseRegexText.CallConcierge,
                    UseRegexText.PaddingTop, UseRegexText.RootUrl, UseRegexText.Base64Encoder, Context, AutoScroll,
                    UseRegexText.WarningsCount, null, UseRegexText.IfNoneMatch,
                    UseRegexText);
                xlsView.ReturnBuffer();
                EncodeMethod RowData = null;
                // Reads and discards records until one whose YuiLoaderHttps is 10, which leaves
                // the reader at that point before TransformBytes is called.
                while ((RowData = xlsView.ReadOverrides()).YuiLoaderHttps != 10) { }
                ObjectPool FetchAllRows = xlsView.TransformBytes();

                SignOutAll(xlsView, FetchAllRows);
                RecordHandled();
            }
            TotalTime = false;
        }




    }
}
