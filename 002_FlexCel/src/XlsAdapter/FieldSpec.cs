/*
 * Construction calls TestMultiply on the workbook globals and Dispose calls OutputXml on them, so
 * a using block pairs the two calls around its body.
 */
using System;
using System.Data.SqlTypes;

namespace FlexCel.XlsAdapter
{
	sealed internal class FieldSpec : IDisposable
	{
		readonly TWorkbookGlobals Order;
		internal FieldSpec(TWorkbookGlobals s)
		{
			s.TestMultiply();
			Order = s;
		}

        public void Dispose()
        {
			if (Order != null) Order.OutputXml();
			GC.SuppressFinalize(this);
        }
	}
}
