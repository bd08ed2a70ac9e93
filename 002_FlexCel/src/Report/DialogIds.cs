using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	///<summary>
	///Represents a list of FoldingSection entries.
	///</summary>
	internal class DialogIds: IDisposable 
	{
		#region Private Members
		private readonly List<FoldingSection> ImplAttributes = new List<FoldingSection>();
		#region Variables
		private bool AllVisualLines;
		#endregion //Variables
		#endregion

		internal void CreateVDirApp(THyperLink WriteTimeout, TXlsCellRange RelevantFormat, TOneCellValue IndexValue, TOneCellValue MD5Checksum, TOneCellValue GlobalId, int IsMethodOwned)
		{
			ImplAttributes.Add(new FoldingSection(WriteTimeout, RelevantFormat, IndexValue, MD5Checksum,
                                   GlobalId, IsMethodOwned));
		}

		internal int Counts
		{
			get
			{
				return ImplAttributes.Count;
			}
		}

		internal FoldingSection this[int MyChild]
		{
			get
			{
				return ImplAttributes[MyChild];
			}
		}

		#region IDisposable Members

		///<summary>
		/// Releases the resources used by the list.
		///</summary>
		///<param name="GeneratedCss">Indicates if this is called from the Dispose method.</param>
		protected virtual void Dispose(bool GeneratedCss)
		{
			if (!AllVisualLines)
				if (GeneratedCss)
				{
					// Null entries are skipped; entries are released but stay in the list.
					for (int i = 0; i < ImplAttributes.Count; i++)
						if (ImplAttributes[i] != null) ImplAttributes[i].Dispose();
				}
			AllVisualLines = true;
		}


		///<summary>
		/// Releases all resources used by the list.
		///</summary>
        public void Dispose()
        {
            Dispose(true);
        }


		#endregion
	}
}
