/*
 * Checks how TExcelTypes turns .NET values into what a cell holds, and how it reads the cell type
 * and the number of a value.
 */
using System;
using FlexCel.Core;
using Xunit;

namespace FlexCel.Tests
{
	public class TExcelTypesTests
	{
		[Fact]
		public void ValuesBecomeWhatACellHolds()
		{
			Assert.Equal(3.0, TExcelTypes.ConvertToAllowedObject(3, false));
			Assert.Equal(2.5, TExcelTypes.ConvertToAllowedObject(2.5m, false));
			// Twelve hours is half a day, 0.5.
			Assert.Equal(0.5, TExcelTypes.ConvertToAllowedObject(TimeSpan.FromHours(12), false));
			Assert.Null(TExcelTypes.ConvertToAllowedObject(DBNull.Value, false));
			Assert.Equal("x", TExcelTypes.ConvertToAllowedObject('x', false));

			// The same date is 1462 days less in the 1904 date system.
			double d1900 = (double)TExcelTypes.ConvertToAllowedObject(new DateTime(2000, 1, 1), false);
			// The second argument true selects the 1904 date system.
			double d1904 = (double)TExcelTypes.ConvertToAllowedObject(new DateTime(2000, 1, 1), true);
			Assert.Equal(36526, d1900);
			Assert.Equal(1462, d1900 - d1904);
		}

		[Fact]
		public void KindsAndNumbersOfCellValues()
		{
			Assert.Equal(TCellType.Empty, TExcelTypes.ObjectToCellType(null));
			Assert.Equal(TCellType.Number, TExcelTypes.ObjectToCellType(7));
			Assert.Equal(TCellType.String, TExcelTypes.ObjectToCellType(new TRichString("a")));
			// A TCellType value is itself no cell value, so its kind is Unknown.
			Assert.Equal(TCellType.Unknown, TExcelTypes.ObjectToCellType(TCellType.Bool));

			TCellType t;
			TFlxFormulaErrorValue err;
			Assert.Equal(1, TExcelTypes.GetDouble(true, out t, out err));
			Assert.Equal(TCellType.Bool, t);
			// An error value reads as 0, with the error itself returned in err.
			Assert.Equal(0, TExcelTypes.GetDouble(TFlxFormulaErrorValue.ErrDiv0, out t, out err));
			Assert.Equal(TFlxFormulaErrorValue.ErrDiv0, err);

			// An array result gives its first element, 5.0.
			Assert.Equal(5.0, TExcelTypes.FormulaResultValue(new object[,] { { 5.0, 6.0 } }));
			Assert.Equal("r", TExcelTypes.FormulaResultValue("r"));
		}
	}
}
