using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
    /// <summary>
    /// Image Manager. Not thread safe, see Int64JsonToken for details.
    /// </summary>
    internal class TypeConvertKey : Dictionary<TRichString, TOneCellValue>, IDisposable
    {
        public void Dispose()
        {
            // Disposes the stored values; the rich-string keys are left alone.
            foreach (TOneCellValue Json in Values)
            {
                if (Json != null) Json.Dispose();
            }

            GC.SuppressFinalize(this);
        }
    }

}
