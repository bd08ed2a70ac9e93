/*
 * Holds four values given to the constructor; TryReduce turns a cell value into a double through
 * XmlBamlReader.TestAverage, which yields 0 for a null value.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class DynUtils
	{
        internal PropertyMethod Resolve;
		internal MailTarget Library;
        internal TOneCellValue IsDBNullMethod;
        internal TOneCellValue SecretUri;

        internal DynUtils(PropertyMethod Durable, MailTarget Version2, TOneCellValue AStringArray, TOneCellValue FSyncTrue)
        {
            Resolve = Durable;
            Library = Version2;
            IsDBNullMethod = AStringArray;
            SecretUri = FSyncTrue;
        }

		internal static double TryReduce(ExcelFile ExtraElements, TOneCellValue InnerFormat)
		{
			return XmlBamlReader.TestAverage(ExtraElements, InnerFormat);
		}
	}
}
