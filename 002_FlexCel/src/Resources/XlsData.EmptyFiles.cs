using System.IO;
using FlexCel.Core;

namespace FlexCel.Resources
{
    partial class XlsData
    {
        /// <summary>
        /// The bytes of the archive of empty workbook templates (EmptyWorkbook.xls, EmptyWorkbook2007.xls, ...), the
        /// embedded resource FlexCel.XlsAdapter.EmptyFiles.zip. Each call returns a new copy.
        /// </summary>
        internal static byte[] EmptyFiles
        {
            get { return ResourceBytes.Read("FlexCel.XlsAdapter.EmptyFiles.zip"); }
        }
    }
}
