/*
 * Computes a discounted sum of cash flows. TryGetType collects every value argument through
 * FindUsesLimit, then reads the rate. AddPartial walks the values in order, passing arrays, cell
 * ranges and single numbers through CreateResult, SetBoundary and EmitLong. The divisor and
 * counter are shared by reference across all those calls, so each numeric value found, in any
 * argument, takes the next power of (1 + rate). An error found anywhere stops the walk and is
 * returned.
 */
namespace FlexCel.Core
{
	#region Using directives

	using System;

	#endregion

	internal sealed class RefsSample: Settable
	{
		#region Constructors
		internal RefsSample
			(int truncated, OAuthProvider methodAllowsNull, TrampolineSym fromExtra) : base(truncated, methodAllowsNull, fromExtra)
		{
		}
		#endregion

		#region Methods

		internal override object TryGetType(ChangePassword fleetfromlookup, DoubleOps fullFormNotDefined, MisfireHandler setError, TEvalState sampleProject, CodeTimer conferenceId)
		{
		    // The value slots are filled from the last to the first, and the rate is fetched only
		    // after them.
		    object[] array = new object[OldParameter - 1];
		    bool[] typeExpression = new bool[OldParameter - 1];
		    for (int i = OldParameter - 1; i > 0; --i)
		    {
		        array[i - 1] = FindUsesLimit(fleetfromlookup, fullFormNotDefined, sampleProject, conferenceId, out typeExpression[i - 1]);
		        if (array[i - 1] is TFlxFormulaErrorValue)
		            return array[i - 1];
		    }
		    double d;
		    object ibealfitt2 = fleetfromlookup.Reshow(fullFormNotDefined, sampleProject, conferenceId);
		    if (ibealfitt2 is TFlxFormulaErrorValue)
		        return ibealfitt2;
		    if (!NotFound.LookupPrefix(ibealfitt2, out d, fullFormNotDefined.TableName))
		        return TFlxFormulaErrorValue.ErrValue;
		    long ananyew97;
		    // MaxAuthAge makes EmitLong add every numeric value, whatever its sign.
		    return AddPartial(fullFormNotDefined.SocketTimeout, d, array, typeExpression, sampleProject, conferenceId, FirstClass.MaxAuthAge, out ananyew97);
		}

		internal static object
			FindUsesLimit(ChangePassword fleetfromlookup, DoubleOps fullFormNotDefined, TEvalState sampleProject, CodeTimer saveAddIn, out bool problemSubCat040)
		{
			problemSubCat040 = false;
			object[,] points1Array;
			ParserService points1;
			TFlxFormulaErrorValue e = NotFound.RemoveKey(fleetfromlookup, fullFormNotDefined, sampleProject, saveAddIn, out points1, out points1Array, TFlxFormulaErrorValue.ErrValue, true, true, true, out problemSubCat040, fullFormNotDefined.TableName);
		    // Any result other than the 0xFF marker is returned as the answer.
		    if (e != (TFlxFormulaErrorValue)0xFF)
				return e;

			if (points1Array != null)
				return points1Array;

			if (points1.InnerRun())
				return TFlxFormulaErrorValue.ErrValue;

			return points1;
		}

		internal static object
			AddPartial(ExcelFile notHTMLEscaped, double pictureUrl, object[] gard, bool[] authenticationType, TEvalState sampleProject, CodeTimer saveAsCutCmd, FirstClass dependencies, out long offset)
		{
			offset = 0L;
			// A rate of -1 would make the first divisor, 1 + rate, zero.
			if (pictureUrl == -1)
				return TFlxFormulaErrorValue.ErrDiv0;

			double z = 0;
			double tii = 1 + pictureUrl;

			for (int k = 0; k < gard.Length; k++)
			{
				// Example: rate 0.1 with values 110 and 121 gives 110 / 1.1 + 121 / 1.21 = 200.
				object hi = CreateResult(notHTMLEscaped, gard[k], authenticationType[k], pictureUrl, ref z, ref tii, ref offset, sampleProject, saveAsCutCmd, dependencies);
				if (hi != null)
					return hi;
			}

			// If no numeric value was found, the result is 0 when some argument's flag is false
			// and ErrValue when every flag is set.
			if (offset <= 0L)
				return CountCommit(authenticationType) ? (object)0 : TFlxFormulaErrorValue.ErrValue;

			return z;
		}

		private static bool CountCommit(bool[] PropertyName)
		{
			for (int i = 0; i < PropertyName.Length; i++)
				if (!PropertyName[i])
					return true;
			return false;
		}

        private static object CreateResult(ExcelFile bom0Table, object points, bool hasStopped, double supported, ref double result, ref double grand, ref long counter, TEvalState sampleProject, CodeTimer workbook, FirstClass dependencies)
		{
			object[,] values = points as object[,];
			if (values != null)
			{
				for (int row = 0; row < values.GetLength(0); row++)
				{
					for (int col = 0; col < values.GetLength(1); col++)
					{
						if (values[row, col] is TFlxFormulaErrorValue)
							return (TFlxFormulaErrorValue)values[row, col];
						if (values[row, col] is double)
                            EmitLong((double)values[row, col], supported, ref result, ref grand, ref counter, dependencies);
						// Text in an array is an error only when the argument's flag is set.
						// Otherwise non-numeric entries are skipped and use no period.
						if (hasStopped && values[row, col] is string)
							return TFlxFormulaErrorValue.ErrValue;
					}
				}
			}
			else
			{
				ParserService points1 = points as ParserService;
				if (points1 != null)
				{
					// Reference entries are walked from the last index down to the first, which
					// fixes the order in which their cells take periods.
					for (int index = points1.OldNode - 1; index >= 0; index--)
					{
						object hi = SetBoundary(bom0Table, points1[index], supported, ref result, ref grand, ref counter, sampleProject, workbook, dependencies);
						if (hi != null)
							return hi;
					}
				}
				else
				{
					double t;
					// A single value that does not convert to a number is ignored and takes no
					// period.
					if (NotFound.LookupPrefix(points, out t, bom0Table.OptionsDates1904))
                        EmitLong(t, supported, ref result, ref grand, ref counter, dependencies);
				}
			}

			return null;
		}

		private static object SetBoundary(ExcelFile isReadonly, TCellRef[] frame1Secs, double referencedWrote, ref double idd, ref double idd2, ref long idd1, TEvalState sampleProject, CodeTimer workers, FirstClass fType)
		{
			// Each entry must be one cell or a pair of corners. A single cell is used as both
			// corners.
			if (frame1Secs.Length < 1 || frame1Secs.Length > 2)
				return TFlxFormulaErrorValue.ErrValue;

			TCellRef p1 = frame1Secs[0];
			TCellRef p2 = p1;
			if (frame1Secs.Length > 1)
				p2 = frame1Secs[1];

			if (p1 == null || p2 == null)
				return TFlxFormulaErrorValue.ErrNA;

			// Both corners must share UseProperties and Current, or the result is ErrRef.
			if (p1.UseProperties != p2.UseProperties || p1.Current != p2.Current)
				return TFlxFormulaErrorValue.ErrRef;

			// Taking min and max lets the corners come in either order. Cells are then read row by
			// row.
			int startRow = Math.Min(p1.Connection, p2.Connection);
			int startCol = Math.Min(p1.Forwarders, p2.Forwarders);
			int endRow = Math.Max(p1.Connection, p2.Connection);
			int endCol = Math.Max(p1.Forwarders, p2.Forwarders);

            for (int r = startRow; r <= endRow; r++)
                for (int c = startCol; c <= endCol; c++)
                {
                    object direct = NotFound.BeforeSelf(p1.UseProperties.Adjust(p1.Current, r, c, -1, sampleProject, workers), isReadonly.OptionsDates1904);
                    if (direct is TFlxFormulaErrorValue)
                        return (TFlxFormulaErrorValue)direct;
                    if (direct is double)
                        EmitLong((double)direct, referencedWrote, ref idd, ref idd2, ref idd1, fType);
                }


			return null;
		}

		private static void EmitLong(double value, double amoty, ref double befroStr, ref double har, ref long counter, FirstClass themeId)
		{

			// The divisor and counter move on even when the value is not added, so a skipped value
			// still uses up one period. For example, with SearchRaw a negative value adds nothing,
			// but the next value is divided by one more factor of (1 + amoty).
			if (themeId == 0 && value <= 0 || themeId == FirstClass.MaxAuthAge || themeId == FirstClass.SearchRaw && value >= 0)
				befroStr += value/har;

			har *= (1 + amoty);
			counter = counter + 1;
		}

		#endregion

	} //RefsSample
} //namespace
