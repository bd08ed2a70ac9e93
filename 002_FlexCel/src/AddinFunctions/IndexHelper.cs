/*
 * Provides helpers and aggregators for worksheet functions. A reader turns an optional day-count
 * argument into a basis, and a year/month/day value type measures 30/360 day differences. The
 * IUserDefinedFunctionAggregator classes receive numbers one at a time through Process and expose
 * a result afterwards. OneController folds values pairwise, and its subclasses give the greatest
 * common divisor and the least common multiple. Other aggregators build a ratio over PostXml
 * values, collect dates inside a range that are not weekend days, sum a weighted power series, or
 * simply keep every value. Each aggregator holds its running state in fields, so one instance
 * serves one pass of values.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FlexCel.AddinFunctions
{
    internal static class IndexHelper
    {
         /// <summary>
         /// Reads the argument at index i, floors it and casts 0 to 4 onto TDayCountBasis,
         /// returning null on success or an error value. For example, 2.7 floors to 2 and is
         /// accepted, 5 gives ErrNum, and -0.5 floors to -1 and gives ErrNum. A missing argument
         /// leaves v at 0, so the basis becomes the enum value 0.
         /// </summary>
         internal static Object SetupInput(FlexCel.Core.ExcelFile workbook, Object[] parList, int i, out TDayCountBasis basis)
         {
            basis = TDayCountBasis.UsPsa30_360;
            double v = 0;
            if (parList.Length > i)
            {
               FlexCel.Core.TFlxFormulaErrorValue err;
               // When the conversion fails, its error is returned and basis keeps its initial
               // value.
               if (!FlexCel.Core.TUserDefinedFunction.TryGetDouble(workbook, parList[i], out v, out err)) return err;
               v = Math.Floor(v);
            }

            if (v < 0 || v > 4) return FlexCel.Core.TFlxFormulaErrorValue.ErrNum;

            basis = (TDayCountBasis)checked((int)v);

            return null;
         }
    }

    /// <summary>
    /// Stores a date as plain integers. Combinations that DateTime would reject can be held here
    /// until the implicit conversion builds a DateTime, which throws if they are invalid.
    /// </summary>
    internal struct CodeWriter
    {
       internal int LabelInputHist;
       internal int TotalLength;
       internal int Operands;
       /// <summary>
       /// Initializes a new instance of the CodeWriter structure.
       /// </summary>
       internal CodeWriter(int y, int m, int d)
       {
          LabelInputHist = y;
          TotalLength = m;
          Operands = d;
       }

       internal CodeWriter(DateTime date)
       {
          LabelInputHist = date.Year;
          TotalLength = date.Month;
          Operands = date.Day;
       }

       public static implicit operator DateTime(CodeWriter cs)
       {
          return new DateTime(cs.LabelInputHist, cs.TotalLength, cs.Operands);
       }
       
       public static implicit operator CodeWriter(DateTime d)
       {
          return new CodeWriter(d.Year, d.Month, d.Day);
       }

       /// <summary>
       /// Computes a 30/360 day difference. For example, 2021-03-15 minus 2020-01-31 gives 1*360 +
       /// 2*30 + (15-31) = 404. The checked block throws on int overflow.
       /// </summary>
       public double CreateTable(CodeWriter start)
       {
          return checked((this.LabelInputHist - start.LabelInputHist) * 360 +
                         (this.TotalLength - start.TotalLength) * 30 +
                         (this.Operands - start.Operands));
       }
    }

    /// <summary>
    /// Folds the floored values pairwise through SetTabLabel, seeding the result with the first
    /// value. A negative value or one above 2^53 sets a sticky flag, after which every later value
    /// is ignored and the result is ErrNum. Process always returns true.
    /// </summary>
    internal abstract class OneController : FlexCel.Core.IUserDefinedFunctionAggregator
    {
       private double min;
       private bool minSet;
       private bool errProcessed;
       #region IUserDefinedFunctionAggregator Members

       /// <summary>
       /// Inheritors should process the parameters here.
       /// </summary>
       protected abstract double SetTabLabel(double min1, double min2);

       public bool Process(double num, out FlexCel.Core.TFlxFormulaErrorValue errValue)
       {
          errValue = FlexCel.Core.TFlxFormulaErrorValue.ErrNA;
          if (num < 0) errProcessed = true;
          if (num < 0 || num > Math.Pow(2, 53)) errProcessed = true;

          if (errProcessed) return true;
          if (minSet) min = SetTabLabel(min, Math.Floor(num));
          else
          {
             min = Math.Floor(num);
             minSet = true;
          }

          return true;
       }

       public object IsDisplayClass
       {
          get
          {
             // An input with no values also yields ErrNum.
             if (errProcessed || !minSet) return FlexCel.Core.TFlxFormulaErrorValue.ErrNum;
             return min;
          }
       }
       #endregion
    }

    internal class ListComparer : OneController
    {
       protected override double SetTabLabel(double min1, double min2)
       {
          return DeleteJob(min1, min2);
       }
    
       /// <summary>
       /// Euclid's algorithm by remainders. For 12 and 18, y becomes 18%12=6, then x becomes
       /// 12%6=0, so the result is 6. If one argument is zero the other is returned, so two zeros
       /// give 0.
       /// </summary>
       internal static double DeleteJob(double x, double y)
       {
          while (x != 0 && y != 0)
          {
             if (x > y) x %= y;
             else y %= x;
          }

          if (x == 0) return y;
          return x;
      }
    }

    internal class ByteCode : OneController
    {
       protected override double SetTabLabel(double min1, double min2)
       {
          // Computes lcm as a*b/gcd; for 4 and 6, gcd is 2, giving 24/2=12. gcd is zero only when
          // both inputs are zero, and that case returns 0 instead of dividing.
          double div = ListComparer.DeleteJob(min1, min2);
          if (div == 0) return 0;
          return min1 * min2 / div;
       }
    }

    /// <summary>
    /// Divides PostXml of the summed floored values by the product of PostXml of each value. For
    /// inputs 2 and 3 that is PostXml(5)/(PostXml(2)*PostXml(3)). Any value outside 0..170 makes
    /// the result ErrNum.
    /// </summary>
    internal class StatsContainer : FlexCel.Core.IUserDefinedFunctionAggregator
    {
       double product = 1;
       double total;
       bool errProcessed;
       #region IUserDefinedFunctionAggregator Members

       public bool Process(double num, out FlexCel.Core.TFlxFormulaErrorValue errValue)
       {
          errValue = FlexCel.Core.TFlxFormulaErrorValue.ErrNA;
          if (num < 0 || num > 170) errProcessed = true;
          if (errProcessed) return true;
          
          // The int cast truncates the fraction, matching the Math.Floor used for total on
          // non-negative input.
          double d = FlexCel.Core.OpenQasmDriver.PostXml(checked((int)num));
          total += Math.Floor(num);
          product *= d;

          return true;
       }

       public object NextRowKey
       {
          get
          {
             if (errProcessed) return FlexCel.Core.TFlxFormulaErrorValue.ErrNum;
             // A zero product yields ErrDiv0 rather than a division.
             if (product == 0) return FlexCel.Core.TFlxFormulaErrorValue.ErrDiv0;
            if (total > 170) return FlexCel.Core.TFlxFormulaErrorValue.ErrNum;

             return FlexCel.Core.OpenQasmDriver.PostXml(checked((int)total)) / product;
          }
       }
       #endregion
    }

    /// <summary>
    /// Collects the distinct dates between the two bounds, which the constructor puts in order,
    /// that are not weekend days. Dates outside the range go to excluded, and Abstract reports how
    /// many dates were kept.
    /// </summary>
    internal class DoubleClass : FlexCel.Core.IUserDefinedFunctionAggregator
    {
       readonly Dictionary<DateTime, DateTime> dict = new Dictionary<DateTime, DateTime>();
       readonly Dictionary<DateTime, DateTime> excluded = new Dictionary<DateTime, DateTime>();
       [FlexCel.Core.Borrower]
       private readonly FlexCel.Core.ExcelFile xls;
       private readonly DateTime minDate;
       private readonly DateTime maxDate;
       /// <summary>
       /// Indexed by DayOfWeek (Sunday=0 to Saturday=6), so it needs at least seven entries; true
       /// marks a weekend day.
       /// </summary>
       internal bool[] JobDataMap;

       public DoubleClass(FlexCel.Core.ExcelFile workbook, DateTime currentDate, DateTime nextDate, bool[] days)
       {
          xls = workbook ;
          if (currentDate <= nextDate)
          {
             minDate = currentDate;
             maxDate = nextDate;
          }
          else
          {
             minDate = nextDate;
             maxDate = currentDate;
          }
          JobDataMap = days;
       }

       #region IUserDefinedFunctionAggregator Members

       public bool Process(double num, out FlexCel.Core.TFlxFormulaErrorValue errValue)
       {
          errValue = FlexCel.Core.TFlxFormulaErrorValue.ErrNA;
          DateTime d;
          // A negative or unconvertible serial stops processing with ErrNum and a false return.
          if (num < 0 || !FlexCel.Core.FlxDateTime.TryFromOADate(Math.Floor(num), xls.OptionsDates1904, out d))
          {
             errValue = FlexCel.Core.TFlxFormulaErrorValue.ErrNum;
             return false;
          }

          if (d < minDate || d > maxDate)
          {
             excluded[d] = d;
             return true;
          }

          // Skipping weekend days and dates already stored keeps dict.Add from throwing on
          // duplicates.
          if (BoolValueBasic(d)) return true;
          
          dict.Add(d, d);
          return true;
       }
       #endregion

       /// <summary>
       /// Returns true if a date is an holiday, and therefore shouldn´t be counted.
       /// </summary>
       public bool BoolValueBasic(DateTime d)
       {
          return GetIndexer(d) || dict.ContainsKey(d);
       }

       /// <summary>
       /// Returns true if d falls on one of the days marked as weekend. Returns false otherwise.
       /// </summary>
       public bool GetIndexer(DateTime d)
       {
          return JobDataMap[(int)d.DayOfWeek];
       }

       /// <summary>
       /// Returns true if the date was explicitly excluded and not because of other reason.
       /// </summary>
       public bool CreateTableOk(DateTime d)
       {
          return excluded.ContainsKey(d);
       }

       /// <summary>
       /// Number of holidays not including weekends or days excluded
       /// </summary>
       public int Abstract {get { return dict.Count; } }
    }


    /// <summary>
    /// Sums num * x^(n + k*m), where k is the zero-based position of the value. For x=2, n=1, m=1
    /// and values 3 and 5, the result is 3*2 + 5*4 = 26.
    /// </summary>
    internal class DTOObject : FlexCel.Core.IUserDefinedFunctionAggregator
    {
       readonly double denominator;
        readonly double numerator;
        readonly double step;
        double sum;
        double count;

       public DTOObject(double x, double n, double m)
       {
          denominator = x;
          numerator = n;
          step = m;
       }
        #region IUserDefinedFunctionAggregator Members

       public bool Process(double num, out FlexCel.Core.TFlxFormulaErrorValue errValue)
       {
          errValue = FlexCel.Core.TFlxFormulaErrorValue.ErrNA;

          double d = num * Math.Pow(denominator, numerator + count * step);
          // A NaN term counts as zero, yet count still advances, so later exponents keep their
          // positions.
          if (Double.IsNaN(d)) d = 0;
          
          sum += d;            
          
          count += 1;
          return true;
       }

       public object GrandParent
       {
          get 
          {
             // With no values processed, the result is ErrNA instead of 0.
             if (count == 0) return FlexCel.Core.TFlxFormulaErrorValue.ErrNA;
             return sum; 
          }
       }
        #endregion
    }

    /// <summary>
    /// Keeps every value in arrival order, and Refresh returns them as a new array.
    /// </summary>
    internal class HelpOption : FlexCel.Core.IUserDefinedFunctionAggregator
    {
       readonly List<double> l = new List<double>();
       #region IUserDefinedFunctionAggregator Members

       public bool Process(double num, out FlexCel.Core.TFlxFormulaErrorValue errValue)
       {
          errValue = FlexCel.Core.TFlxFormulaErrorValue.ErrNoError;
          l.Add(num);
          return true;
       }

       internal double[] Refresh()
       {
          return l.ToArray();
       }
       #endregion
    }
 }
