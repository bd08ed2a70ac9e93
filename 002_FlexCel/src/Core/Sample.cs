/*
 * Interpolates a value at a given fraction of the points from IndexEntry.GetPoints4. AddMethods
 * reads the fraction, or an array of fractions, through NotFound.AddJoin and hands each to
 * WriteAsset, which turns it into a position and interpolates between neighbours. The two fields,
 * fixed at construction, choose whether the fraction is given as a code from 0 to 4 and whether (n
 * + 1) or (n - 1) positioning is used.
 */
namespace FlexCel.Core
{
	#region using


	#endregion

	internal sealed class Sample: CSDemo
	{
		#region Properties
		/// <summary>
		/// When true, the argument is a whole code from 0 to 4, mapped to 0, 0.25, 0.5, 0.75 or 1.
		/// </summary>
		internal bool useBandRows;
		/// <summary>
		/// When true, positions use (n + 1), and fractions outside [1/(n+1), n/(n+1)], including 0
		/// and 1, are rejected.
		/// </summary>
		internal bool useBandColumns;





		internal Sample
			(OAuthProvider svgDocument, TrampolineSym inOrNot, bool member1, bool branchStack)
			: base(2, svgDocument, inOrNot)
		{
			useBandRows = member1;
			useBandColumns = branchStack;
		}
		#endregion

		#region Methods

		internal override object
			TryGetType(ChangePassword createFileMappingW, DoubleOps assignNames, MisfireHandler options, TEvalState sourceType, CodeTimer saveAddIn)
		{

			return AddMethods(useBandRows, useBandColumns, createFileMappingW, assignNames, sourceType, saveAddIn);


		}

		internal static object
			AddMethods(bool generationOption, bool lbracket3Token, ChangePassword createFileMappingW, DoubleOps assignNames, TEvalState sourceType, CodeTimer saveAddIn)
		{

			double bandSize =0;
			object[,] points1Array;
			object errorResult = NotFound.AddJoin(createFileMappingW, assignNames, sourceType, saveAddIn, ref bandSize, out points1Array);
			if (errorResult != null)
				return errorResult;

			object iepoints4 = IndexEntry.GetPoints4(createFileMappingW, assignNames, sourceType, saveAddIn, 1);
			if (iepoints4 is TFlxFormulaErrorValue)
				return (TFlxFormulaErrorValue)iepoints4;

			EventMessage points4 = iepoints4 as EventMessage;
			if (points4 == null)
				return TFlxFormulaErrorValue.ErrNA;


			if (points1Array!= null)
			{
				object[,] values = new object[points1Array.GetLength(0), points1Array.GetLength(1)];
				for (int row = 0; row < values.GetLength(0); row++)
					for (int col = 0; col < values.GetLength(1); col++)
					{
						// Cells for which VerifyISeqCons returns false are skipped and not
						// computed here.
						if (!NotFound.VerifyISeqCons(ref values, ref points1Array, row, col, out bandSize, assignNames.TableName))
							continue;
						values[row, col] = WriteAsset(generationOption, lbracket3Token, points4, bandSize);
					}

				return NotFound.CreateFolder(values);
			}
			return WriteAsset(generationOption, lbracket3Token, points4, bandSize);
		}

		private static object
			WriteAsset(bool frameIndex, bool membertype, EventMessage index, double memberType)
		{
			double position;
			if (frameIndex)
			{
				int membertype94;
				TFlxFormulaErrorValue bandidth;
				if (!NotFound.GetSomeList(memberType, out membertype94, out bandidth))
					return TFlxFormulaErrorValue.ErrNum;

				switch (membertype94)
				{
					case 0:
						memberType = 0;
						break;
					case 1:
						memberType = 0.25;
						break;
					case 2:
						memberType = 0.5;
						break;
					case 3:
						memberType = 0.75;
						break;
					case 4:
						memberType = 1;
						break;
					default:
						return TFlxFormulaErrorValue.ErrNum;
				}
			}

			if (memberType < 0 || memberType > 1)
				return TFlxFormulaErrorValue.ErrNum;

			if (membertype)
				if (memberType == 0 || memberType == 1)
					return TFlxFormulaErrorValue.ErrNum;


			if (membertype)
			{
				// Example: with 3 points the fraction must lie in [0.25, 0.75], and 0.5 gives
				// position 4 * 0.5 - 1 = 1.
				if (memberType < 1.0/(index.Supported + 1))
					return TFlxFormulaErrorValue.ErrNum;

				if (memberType > 1.0 * index.Supported/(index.Supported + 1))
					return TFlxFormulaErrorValue.ErrNum;

				position = (index.Supported + 1) * memberType - 1;

			}
			else
				position = (index.Supported - 1) * memberType;

			int ipos = (int)position;

			// The last position has no right neighbour, so it is returned directly instead of
			// reading index[ipos + 1].
			if (ipos == index.Supported - 1)
				return index[ipos];

			double d = position - ipos;
			double l = index[ipos];
			return l + d * (index[ipos + 1] - l);


		}

		#endregion
	} //Sample

}
