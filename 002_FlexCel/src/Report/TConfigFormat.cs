using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Holds a format either as an index into the file (Model) or as a format object (SecretUri);
	/// Model is -1 while only the object is known.
	/// </summary>
	internal class TConfigFormat
	{
		internal int Model;
		internal TFlxFormat SecretUri;
		internal TFlxApplyFormat Alternatives;
		internal bool BuildExecute;

		internal bool Reader1;

		internal TConfigFormat(int i, TFlxApplyFormat a, bool b)
		{
			Model = i;
            SecretUri = null;
			Alternatives = a;
			BuildExecute = b;
            Reader1 = false;
        }

		internal TConfigFormat(TFlxFormat f, TFlxApplyFormat a, bool b, bool forDrawings)
		{
			Model = -1;
			SecretUri = f;
			Alternatives = a;
			BuildExecute = b;
			Reader1 = forDrawings;
		}

		/// <summary>
		/// Adds the format to the file on first use and caches the index, so later calls reuse it
		/// instead of adding it again.
		/// </summary>
		internal int ReadStringInfo(ExcelFile xls)
		{
			if (Model < 0)
			{
				Model = xls.AddFormat(SecretUri);
			}
			return Model;
		}


        /// <summary>
        /// Reads the format back from the file once when only the index is known, then caches it.
        /// </summary>
        internal TFlxFormat NodesInserted(ExcelFile xls)
        {
            if (SecretUri == null)
            {
                SecretUri = xls.GetFormat(Model);
            }
            return SecretUri;
        }

		/// <summary>
		/// False only when neither an index nor a format object is set.
		/// </summary>
		internal bool ReadSingle()
        {
            return SecretUri != null || Model >= 0;
        }
    }
}
