using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Holds a format either as an index into the file (XF) or as a format object (Format);
	/// XF is -1 while only the object is known.
	/// </summary>
	internal class TConfigFormat
	{
		internal int XF;
		internal TFlxFormat Format;
		internal TFlxApplyFormat ApplyFormat;
		internal bool ExternalBorders;

		internal bool Temporary;

		internal TConfigFormat(int i, TFlxApplyFormat a, bool b)
		{
			XF = i;
            Format = null;
			ApplyFormat = a;
			ExternalBorders = b;
            Temporary = false;
        }

		internal TConfigFormat(TFlxFormat f, TFlxApplyFormat a, bool b, bool temporary)
		{
			XF = -1;
			Format = f;
			ApplyFormat = a;
			ExternalBorders = b;
			Temporary = temporary;
		}

		/// <summary>
		/// Adds the format to the file on first use and caches the index, so later calls reuse it
		/// instead of adding it again.
		/// </summary>
		internal int GetXF(ExcelFile xls)
		{
			if (XF < 0)
			{
				XF = xls.AddFormat(Format);
			}
			return XF;
		}


        /// <summary>
        /// Reads the format back from the file once when only the index is known, then caches it.
        /// </summary>
        internal TFlxFormat GetFormat(ExcelFile xls)
        {
            if (Format == null)
            {
                Format = xls.GetFormat(XF);
            }
            return Format;
        }

		/// <summary>
		/// False only when neither an index nor a format object is set.
		/// </summary>
		internal bool HasFormat()
        {
            return Format != null || XF >= 0;
        }
    }
}
