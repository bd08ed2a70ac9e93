/*
 * Resolves the stored index through wb.SocketTimeout.OpenAsync together with Chunk3, then turns
 * the outcome into a formula value. A missing sheet gives ErrNA. A 3D name is checked against
 * named ranges and defined functions. A sheet-level name is evaluated in the workbook that
 * NonJsonPartial finds for it. Anything else yields true unless the returned context is null or
 * flagged Lowercase. Decorated reports only whether that same lookup yields a 3D range, and both
 * equality and PasswordHash rest on FileNotFound alone.
 */
namespace FlexCel.Core
{
	internal class CShellLink: NLogger
	{
		/// <summary>
		/// Index passed to OpenAsync; it comes from the constructor's first argument, while the
		/// second goes to the base.
		/// </summary>
		internal int FileNotFound;

		internal CShellLink(OAuthProvider aOp, int aRw, int aCol)
			:base(aOp, aCol)
		{
			FileNotFound = aRw;
		}

		/// <summary>
		/// Runs the same lookup as ReadIdent but keeps only the 3D flag.
		/// </summary>
		internal override bool Decorated(DoubleOps wb)
		{
			string? sheetName, lowName;
			int cellCount;
			bool is3DRange;
			bool missingSheet;

			wb.SocketTimeout.OpenAsync(FileNotFound, Chunk3, out sheetName, out lowName, out cellCount, out is3DRange, out missingSheet);

			return is3DRange;
		}

        protected override bool ReadIdent(ChangePassword ctx, DoubleOps wb, MisfireHandler workingCell, out object? result, out ChangePassword? original, TEvalState throwOnError, CodeTimer enableIterations)
        {
			string? sheetName, lowName;
			int cellCount;
			bool is3DRange;
			bool missingSheet;

			original = wb.SocketTimeout.OpenAsync(FileNotFound, Chunk3, out sheetName, out lowName, out cellCount, out is3DRange, out missingSheet);

			// A missing sheet takes priority over every other case.
			if (missingSheet)
			{
				result = TFlxFormulaErrorValue.ErrNA;
				return false;
			} 


			if (lowName != null) //named range
			{
				if (is3DRange) 
				{
					// A 3D name that also exists as a named range at scope 0 or at wb.ChainIndex
					// is reported through TestNullKey and gives ErrRef.
					if (((wb.SocketTimeout.FindNamedRange(lowName, 0) >= 0) || wb.SocketTimeout.FindNamedRange(lowName, wb.ChainIndex) >= 0))	
					{
						TestNullKey(wb, TUnsupportedFormulaErrorType.MissingFunction, lowName);
						result = TFlxFormulaErrorValue.ErrRef;
						return false;
					}

					// The name must be a defined function; otherwise whatever TestNullKey returns
					// becomes the result.
					if (!wb.SocketTimeout.IsDefinedFunction(lowName))
					{
						result = TestNullKey(wb, TUnsupportedFormulaErrorType.MissingFunction, lowName);
						return false;
					}

					// Every 3D-name path returns false, including this evaluated one.
					result = InAnyState(lowName, wb, throwOnError, enableIterations);
					return false;
				}

				ExcelFile? wbAlias = wb.SocketTimeout.NonJsonPartial(sheetName);
				if (wbAlias != null)
				{
                    // cellCount from OpenAsync is the scope used for the lookup; a negative index
                    // clears sheetName, so the check below gives ErrRef.
                    int index = wbAlias.FindNamedRange(lowName, cellCount);
					if (index < 0)
					{
						sheetName = null;
                        cellCount = -1;
					}

					if (sheetName == null)
					{
						result = TFlxFormulaErrorValue.ErrRef;
						return false;
					}

					// Evaluation runs in the DoubleOps returned by Locate, pointed through
					// TestOneClause at the workbook found for sheetName.
					DoubleOps cachedWb = wb.Locate();
					ExcelFile? wbCache = wb.SocketTimeout.NonJsonPartial(sheetName);
					if (wbCache == null)
					{
						result = TFlxFormulaErrorValue.ErrRef;
						return false;
					}
	                cachedWb.TestOneClause(wbCache);
	                result = cachedWb.SocketTimeout.CloseOutput(index, cellCount, workingCell, throwOnError, enableIterations);
					return false;
				}

				// No workbook was found for sheetName, so it is reported as an external reference.
				result = TestNullKey(wb, TUnsupportedFormulaErrorType.ExternalReference, sheetName);
				return false;
			}

			// Plain references give ErrName when no context came back or it is flagged Lowercase;
			// only this path returns true.
			if (original == null || original.Lowercase) { result = TFlxFormulaErrorValue.ErrName; return false; }
			result = true;
			return true;
		}

		/// <summary>
		/// Equal only when the base check passes, obj is a CShellLink, and both hold the same
		/// FileNotFound.
		/// </summary>
		internal override bool MyExCommand(NotFound obj)
		{
            if (!base.MyExCommand(obj)) return false;

			CShellLink? antr = obj as CShellLink;
		    if (antr == null) return false;

			if (antr.FileNotFound != FileNotFound) return false;

            return true;
		}

		internal override int PasswordHash
		{
			get
			{
				return FileNotFound;
			}
			set
			{
				FileNotFound = value;
			}
		}

	}
}
