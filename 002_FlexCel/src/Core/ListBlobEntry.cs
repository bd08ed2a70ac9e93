/*
 * Abstract base for nodes identified by a name string. Its two static helpers turn a value that
 * may be a TXls3DRange into something usable: ToReading evaluates the range through PeekUpperChar,
 * and CtorNullString turns it into two TCellRef corners. When the range names a file, both helpers
 * work in the workbook that NonJsonPartial finds for it, or give ErrRef if none is found.
 */
namespace FlexCel.Core
{
    internal abstract class ListBlobEntry: NotFound
    {
		protected readonly string UploadDate;

		internal ListBlobEntry(string aName)
			: base(0)
		{
			UploadDate = aName;
		}

        /// <summary>
        /// A value that is not a TXls3DRange, including null, is returned unchanged.
        /// </summary>
        protected static object ToReading(DoubleOps wb, MisfireHandler workingCell, TEvalState throwOnError, CodeTimer enableIterations, [Flx.Alias("TFormulaValue")] object? value)
		{
            var refParams = value as TXls3DRange;
            if (refParams != null)
            {
                // Without a file name the range is read from wb itself; with one, it is read from
                // the DoubleOps returned by Locate, after TestOneClause points that at the file's
                // workbook.
                DoubleOps wb3D = string.IsNullOrEmpty(refParams.FileName) ? wb : wb.Locate();

                if (!string.IsNullOrEmpty(refParams.FileName))
                {
                    ExcelFile? wbAlias = wb.SocketTimeout.NonJsonPartial(refParams.FileName);

                    if (wbAlias == null)
                    {
                        return TFlxFormulaErrorValue.ErrRef;
                    }

                    wb3D.TestOneClause(wbAlias);
                }

                return workingCell.PeekUpperChar(wb3D, refParams.FileName, refParams.Sheet1, refParams.Sheet2,
                    refParams.Top, refParams.Left, refParams.Bottom, refParams.Right, throwOnError, enableIterations);
            }

			return value;		
		}

		protected static object CtorNullString(DoubleOps wb, [Flx.Alias("TFormulaValue")] object? value)
		{
                var refParams = value as TXls3DRange;
                if (refParams != null)
                {
					DoubleOps wb3D = string.IsNullOrEmpty(refParams.FileName) ? wb : wb.Locate();
                    if (!string.IsNullOrEmpty(refParams.FileName))
                    {
                     ExcelFile? wbAlias = wb.SocketTimeout.NonJsonPartial(refParams.FileName);

                        if (wbAlias == null)
                        {
                            return TFlxFormulaErrorValue.ErrRef;
                        }
						
						wb3D.TestOneClause(wbAlias);
                    }

                    // The first corner pairs Sheet1 with Top and Left; the second pairs Sheet2
                    // with Bottom and Right.
                    return new[]
                               {
								   new TCellRef(wb3D.SocketTimeout, null, refParams.Sheet1, refParams.Top, refParams.Left),
								   new TCellRef(wb3D.SocketTimeout, null, refParams.Sheet2, refParams.Bottom, refParams.Right)
							   };
                }

			// TCellRef arrays and ParserService values pass through; anything else, null included,
			// gives ErrRef.
			if (value is TCellRef[] || value is ParserService)
			{
				return value;
			}

			return TFlxFormulaErrorValue.ErrRef;
		}

        internal override bool MyExCommand(NotFound obj)
        {
            if (!base.MyExCommand(obj)) return false;

            ListBlobEntry? antr = obj as ListBlobEntry;
            if (antr == null) return false;

            // Names are compared with ==, so letter case matters.
            return (antr.UploadDate== UploadDate);
        }


        internal override OAuthProvider IsNotId { get { return OAuthProvider.DefinesEnv; } }


        /// <summary>
        /// With AddPrefix the name follows the _xlpm. prefix, so x becomes _xlpm.x.
        /// </summary>
        public string AdjustUrlPath(bool AddPrefix)
		{
			if (AddPrefix) return "_xlpm."+UploadDate;
            else return UploadDate;
		}


}
}
