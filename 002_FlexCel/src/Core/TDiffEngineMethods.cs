/*
 * Range aggregators for worksheet formula evaluation. Each is a MisfireHandler subclass with the
 * same routes: PeekUpperChar walks a sheet/row/column block of cells, GetEmptyString walks an
 * in-memory object[,] array, and HandleSubAny merges two partial results so separate ranges can be
 * combined. The numeric classes accumulate deviations from a fixed Mean (squared, raised to a
 * power, or absolute) into a CryptoKeyRow sum and count. The boolean classes fold values with AND,
 * OR or XOR, and the last two gather UserData or EventMessage objects. An error cell either ends
 * the walk at once or is skipped, depending on Flags.ExecuteSubject, and only KeyboardMap caches
 * its range results.
 */
using System;
using System.Linq;
using FlexCel.Core;

namespace FlexCel.Core
{
   /// <summary>
   /// Sums squared deviations from Mean over numeric cells and counts them, returning both in a
   /// CryptoKeyRow. For values 2, 4 and 6 with Mean 4 the deviations are -2, 0 and 2, giving sum 8
   /// and count 3.
   /// </summary>
   internal class KeyboardMap: MisfireHandler
   {
      /// <summary>
      /// Sentinel meaning no error in the error out-value of UpdateQuery; any other value marks the
      /// cell as an error. Every numeric class here declares the same constant.
      /// </summary>
      private const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;

      /// <summary>
      /// Fixed centre that every deviation is measured from; set once in the constructor.
      /// </summary>
      private readonly double Mean;
      /// <summary>
      /// When true, the range walk also counts booleans as numbers and strings as zero. The array
      /// path in GetEmptyString ignores this flag.
      /// </summary>
      private readonly bool IncludeAll;

      internal KeyboardMap(double aMean, bool aIncludeAll)
      {
         Mean = aMean;
         IncludeAll = aIncludeAll;
      }

      /// <summary>
      /// Walks the block sheet by sheet and row by row, and within each row from the column found
      /// for Col2 leftwards. A cached result for the same block, Mean, Flags and mode is returned
      /// without walking.
      /// </summary>
      internal override object PeekUpperChar(DoubleOps args, string p, int Sheet1, int Sheet2, int Row1, int Col1, int Row2, int Col2, TEvalState Flags, CodeTimer Locker)
      {
         // Lets the base class adjust the bounds by reference before they go into the cache key
         // and the loops, so both see the same values.
         OnSizeChanged(ref Sheet1, ref Sheet2, ref Row1, ref Col1, ref Row2, ref Col2);
         CryptoKeyRow nextValue = null;
         RectangleTool cacheKey = new RectangleTool(Sheet1, Sheet2, Row1, Col1, Row2, Col2, Mean, Flags);
         // The mode is part of the cache lookup, so results computed with and without IncludeAll
         // never answer for each other.
         MvxColor cacheKind = IncludeAll ? MvxColor.ConvertBack : MvxColor.UseOverlay2007;
         // On a hit the stored CryptoKeyRow is returned as is. A miss falls through, and the
         // result is stored at the end.
         if (args.SocketTimeout.CurveB.ParseFalse(cacheKind, cacheKey, out nextValue))  return nextValue;

         double sum = 0;
         long cont = 0;

         for (int c = Sheet1; c <= Sheet2; c++)
         {
            // Rows past this sheet's row count hold nothing, so the row loop stops there instead
            // of running on to Row2.
            int rows = args.SocketTimeout.GetRowCount(c);
            for (int r = Row1; r <= Row2; r++)
            {
               if (r > rows) break;
               // With VisibleFlag set, hidden rows are left out of both the sum and the count.
               if (Flags.VisibleFlag && args.SocketTimeout.GetRowHidden(c, r)) continue;

               // Starts at the index ColToIndex gives for Col2 and counts down while the index
               // stays above zero.
               for (int minIndex = args.SocketTimeout.ColToIndex(c, r, Col2); minIndex > 0; minIndex--)
               {
                  int curCol = args.SocketTimeout.ColFromIndex(c, r, minIndex);
                  // The starting index can land on a column beyond Col2 or map to column 0; such
                  // entries are passed over without ending the row.
                  if (curCol > Col2 || curCol == 0) continue;
                  // Breaking at the first column left of Col1 relies on columns falling as the
                  // index falls, so nothing further left can be inside the block.
                  if (curCol < Col1) break;

                  TCellType arg1Type;
                  TFlxFormulaErrorValue arg1Error;

                  double value = args.SocketTimeout.UpdateQuery(c, r, curCol, minIndex, Flags, Locker, out arg1Type, out arg1Error);
                  // An error cell ends the whole evaluation with that error unless ExecuteSubject
                  // is set. In that case the cell is skipped and is not counted.
                  if (arg1Error != NoError)
                  {
                     if (!Flags.ExecuteSubject) return arg1Error;
                     continue;
                  }

				  // A boolean keeps the numeric value UpdateQuery returned for it. A string is
				  // forced to 0 but still adds one to the count, so with Mean 3 a text cell adds
				  // 9.
				  if (IncludeAll)
				  {
					  if (arg1Type == TCellType.Bool)
					  {
						  arg1Type = TCellType.Number;
					  }
					  if (arg1Type == TCellType.String)
					  {
						  value = 0;
						  arg1Type = TCellType.Number;
					  }
				  }
				  // Anything still not a number, such as text cells when IncludeAll is off, is
				  // ignored.
				  if (arg1Type != TCellType.Number) continue;
                  double diff = value - this.Mean;

                  sum += (diff * diff);
                  cont++;
               }                
            }
         }
         var ret = new CryptoKeyRow(sum, cont);
         // Stored only after a full walk; an early error return leaves the cache untouched.
         args.SocketTimeout.CurveB.GetSearchUrl(cacheKind, cacheKey, ret);
         return ret;
      }

      /// <summary>
      /// Merges two partial results. An error on either side wins, with v1 checked first. A null
      /// side yields the other side unchanged, and a non-null value that is not a CryptoKeyRow
      /// gives ErrValue.
      /// </summary>
      internal override object HandleSubAny(object v1, object v2, bool IsString)
      {
         if (v1 is TFlxFormulaErrorValue) return v1;

         if (v2 is TFlxFormulaErrorValue) return v2;

         CryptoKeyRow v1s = v1 as CryptoKeyRow;
         CryptoKeyRow v2s = v2 as CryptoKeyRow;
         if (v1s == null)
         {
            return v1 == null ? v2s : (object)TFlxFormulaErrorValue.ErrValue;
         }

         if (v2s == null)
         {
            return v2 == null ? v1s : (object)TFlxFormulaErrorValue.ErrValue;
         }

		  // With both sides present, the merge is handed to GetHypothesis with the same Mean.
		  return v1s.GetHypothesis(v2s, Mean);
      }

      /// <summary>
      /// Array version of the walk. Only entries that are already double count, so booleans and
      /// strings are skipped whatever IncludeAll says. An empty array gives sum 0 and count 0.
      /// </summary>
      internal override object GetEmptyString(object[,] param)
      {
         double sum = 0;
         long cont = 0;

         for (int c = 0; c < param.GetLength(0); c++)
         {
            for (int r = 0; r < param.GetLength(1); r++)
            {
               object value = param[c,r];
               if (!(value is double)) continue;
               double diff = ((double)value) - Mean;

               sum += (diff * diff);
               cont++;
            }                
         }
         return new CryptoKeyRow(sum, cont); 
      }

      /// <summary>
      /// Adds a single value into an existing result in place, using the same squared deviation as
      /// the walks, and raises WasIdle by one.
      /// </summary>
      internal override void ResolveCast(CryptoKeyRow Result, double xD)
      {
         double diff = xD - Mean;
         Result.SendSignal += diff * diff;
         Result.WasIdle++;
      }
   }

   /// <summary>
   /// Same walk as KeyboardMap, but each deviation is raised to Power, and no result is cached.
   /// </summary>
   internal class SizeQualifier: MisfireHandler
   {
      private const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;

      private readonly double Mean;
      private readonly bool IncludeAll;
      /// <summary>
      /// Exponent passed to Math.Pow. For odd powers the sign survives: values 1 and 3 around Mean
      /// 2 with Power 3 give -1 + 1 = 0, with count 2.
      /// </summary>
      private readonly int Power;

	  internal SizeQualifier(double aMean, bool aIncludeAll, int aPower)
      {
         Mean = aMean;
         IncludeAll = aIncludeAll;
         Power = aPower;
      }

      /// <summary>
      /// Bounds handling, the hidden-row rule and the error policy match KeyboardMap, but every
      /// call walks the cells again.
      /// </summary>
      internal override object PeekUpperChar(DoubleOps args, string p, int Sheet1, int Sheet2, int Row1, int Col1, int Row2, int Col2, TEvalState Flags, CodeTimer Locker)
      {
         OnSizeChanged(ref Sheet1, ref Sheet2, ref Row1, ref Col1, ref Row2, ref Col2);
         double sum = 0;
         long cont = 0;

         for (int c = Sheet1; c <= Sheet2; c++)
         {
            int rows = args.SocketTimeout.GetRowCount(c);
            for (int r = Row1; r <= Row2; r++)
            {
               if (r > rows) break;
               if (Flags.VisibleFlag && args.SocketTimeout.GetRowHidden(c, r)) continue;

               for (int minIndex = args.SocketTimeout.ColToIndex(c, r, Col2); minIndex > 0; minIndex--)
               {
                  int curCol = args.SocketTimeout.ColFromIndex(c, r, minIndex);
                  if (curCol > Col2 || curCol == 0) continue;
                  if (curCol < Col1) break;

                  TCellType arg1Type;
                  TFlxFormulaErrorValue arg1Error;

                  double value = args.SocketTimeout.UpdateQuery(c, r, curCol, minIndex, Flags, Locker, out arg1Type, out arg1Error);
                  if (arg1Error != NoError)
                  {
                     if (!Flags.ExecuteSubject) return arg1Error;
                     continue;
                  }

				  // Same widening as in KeyboardMap: booleans pass with their returned value, and
				  // strings become 0 and are counted.
				  if (IncludeAll)
				  {
					  if (arg1Type == TCellType.Bool)
					  {
						  arg1Type = TCellType.Number;
					  }
					  if (arg1Type == TCellType.String)
					  {
						  value = 0;
						  arg1Type = TCellType.Number;
					  }
				  }
				  if (arg1Type != TCellType.Number) continue;
                  double diff = value - this.Mean;

                  // An even Power makes every term non-negative; an odd one lets values below Mean
                  // cancel those above.
                  sum += Math.Pow(diff, Power);
                  cont++;
               }                
            }
         }
         return new CryptoKeyRow(sum, cont);
      }

      internal override object HandleSubAny(object v1, object v2, bool IsString)
      {
         if (v1 is TFlxFormulaErrorValue) return v1;

         if (v2 is TFlxFormulaErrorValue) return v2;

         CryptoKeyRow v1s = v1 as CryptoKeyRow;
         CryptoKeyRow v2s = v2 as CryptoKeyRow;
         if (v1s == null)
         {
            return v1 == null ? v2s : (object)TFlxFormulaErrorValue.ErrValue;
         }

         if (v2s == null)
         {
            return v2 == null ? v1s : (object)TFlxFormulaErrorValue.ErrValue;
         }

         // With both sides present, merging goes to ParseFormData with both Mean and Power.
         return v1s.ParseFormData(v2s, Mean, Power);
      }

      /// <summary>
      /// Counts only entries that are double, ignoring IncludeAll. An empty array yields sum 0 and
      /// count 0.
      /// </summary>
      internal override object GetEmptyString(object[,] param)
      {
         double sum = 0;
         long cont = 0;

         for (int c = 0; c < param.GetLength(0); c++)
         {
            for (int r = 0; r < param.GetLength(1); r++)
            {
               object value = param[c,r];
               if (!(value is double)) continue;
               double diff = ((double)value) - Mean;

               sum += Math.Pow(diff, Power);
               cont++;
            }                
         }
         return new CryptoKeyRow(sum, cont);         
      }

      /// <summary>
      /// Adds one value's powered deviation into Result in place and increments WasIdle.
      /// </summary>
      internal override void ResolveCast(CryptoKeyRow Result, double xD)
      {
         double diff = xD - Mean;
         Result.SendSignal += Math.Pow(diff, Power);
         Result.WasIdle++;
      }
   }

   /// <summary>
   /// Same walk again, summing absolute deviations. Values 1 and 5 with Mean 3 give 2 + 2 = 4, with
   /// count 2.
   /// </summary>
   internal class QuartzThread: MisfireHandler
   {
      private const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;

      private readonly double Mean;
      private readonly bool IncludeAll;

      internal QuartzThread(double aMean, bool aIncludeAll)
      {
         Mean = aMean;
         IncludeAll = aIncludeAll;
      }

      /// <summary>
      /// Not cached, unlike KeyboardMap; bounds, hidden rows and the error policy behave the same.
      /// </summary>
      internal override object PeekUpperChar(DoubleOps args, string p, int Sheet1, int Sheet2, int Row1, int Col1, int Row2, int Col2, TEvalState Flags, CodeTimer Locker)
      {
         OnSizeChanged(ref Sheet1, ref Sheet2, ref Row1, ref Col1, ref Row2, ref Col2);
         double sum = 0;
         long cont = 0;

         for (int c = Sheet1; c <= Sheet2; c++)
         {
            int rows = args.SocketTimeout.GetRowCount(c);
            for (int r = Row1; r <= Row2; r++)
            {
               if (r > rows) break;
               if (Flags.VisibleFlag && args.SocketTimeout.GetRowHidden(c, r)) continue;

               for (int minIndex = args.SocketTimeout.ColToIndex(c, r, Col2); minIndex > 0; minIndex--)
               {
                  int curCol = args.SocketTimeout.ColFromIndex(c, r, minIndex);
                  if (curCol > Col2 || curCol == 0) continue;
                  if (curCol < Col1) break;

                  TCellType arg1Type;
                  TFlxFormulaErrorValue arg1Error;

                  double value = args.SocketTimeout.UpdateQuery(c, r, curCol, minIndex, Flags, Locker, out arg1Type, out arg1Error);
                  if (arg1Error != NoError)
                  {
                     if (!Flags.ExecuteSubject) return arg1Error;
                     continue;
                  }

				  // Under IncludeAll, booleans count with their returned value and strings count
				  // as 0, adding the full distance of Mean from zero.
				  if (IncludeAll)
				  {
					  if (arg1Type == TCellType.Bool)
					  {
						  arg1Type = TCellType.Number;
					  }
					  if (arg1Type == TCellType.String)
					  {
						  value = 0;
						  arg1Type = TCellType.Number;
					  }
				  }
				  if (arg1Type != TCellType.Number) continue;
                  double diff = value - this.Mean;

                  // Math.Abs keeps every term non-negative, so the sum never drops as cells are
                  // added.
                  sum += Math.Abs(diff);
                  cont++;
               }                
            }
         }
         return new CryptoKeyRow(sum, cont);
      }

      internal override object HandleSubAny(object v1, object v2, bool IsString)
      {
         if (v1 is TFlxFormulaErrorValue) return v1;

         if (v2 is TFlxFormulaErrorValue) return v2;

         CryptoKeyRow v1s = v1 as CryptoKeyRow;
         CryptoKeyRow v2s = v2 as CryptoKeyRow;
         if (v1s == null)
         {
            return v1 == null ? v2s : (object)TFlxFormulaErrorValue.ErrValue;
         }

         if (v2s == null)
         {
            return v2 == null ? v1s : (object)TFlxFormulaErrorValue.ErrValue;
         }

		  // With both sides present, merging goes to MethodCallTest with Mean.
		  return v1s.MethodCallTest(v2s, Mean);
      }

      /// <summary>
      /// Only double entries count; booleans and strings in the array are skipped regardless of
      /// IncludeAll.
      /// </summary>
      internal override object GetEmptyString(object[,] param)
      {
         double sum = 0;
         long cont = 0;

         for (int c = 0; c < param.GetLength(0); c++)
         {
            for (int r = 0; r < param.GetLength(1); r++)
            {
               object value = param[c,r];
               if (!(value is double)) continue;
               double diff = ((double)value) - Mean;

               sum += Math.Abs(diff);
               cont++;
            }                
         }
         return new CryptoKeyRow(sum, cont);          
      }

      /// <summary>
      /// Adds one absolute deviation into Result in place and increments WasIdle.
      /// </summary>
      internal override void ResolveCast(CryptoKeyRow Result, double xD)
      {
         double diff = xD - Mean;
         Result.SendSignal += Math.Abs(diff);
         Result.WasIdle++;
      }
   }

   /// <summary>
   /// Boolean AND over a range, used through the single Iterator instance; the constructor is
   /// private.
   /// </summary>
   internal class ThingDto: MisfireHandler
   {
      private ThingDto()
      {
      }

      /// <summary>
      /// Returns false at the first value that converts to false. Returns true if at least one
      /// value converted and none was false. Returns ErrValue if nothing converted, for example a
      /// block holding only text.
      /// </summary>
      internal override object PeekUpperChar(DoubleOps args, string p, int Sheet1, int Sheet2, int Row1, int Col1, int Row2, int Col2, TEvalState Flags, CodeTimer Locker)
      {
         bool passed = false;
         OnSizeChanged(ref Sheet1, ref Sheet2, ref Row1, ref Col1, ref Row2, ref Col2);

         // A one-cell block skips the boolean logic and returns that cell's value as GetByte gives
         // it, with -1 as the index argument.
         if (Sheet1 == Sheet2 && Row1 == Row2 && Col1 == Col2)
             return GetByte(args.SocketTimeout.Adjust(Sheet1, Row1, Col1, -1, Flags, Locker), args.TableName);
         for (int c = Sheet1; c <= Sheet2; c++)
         {
            int rows = args.SocketTimeout.GetRowCount(c);
            for (int r = Row1; r <= Row2; r++)
            {
               if (r > rows) break;
               if (Flags.VisibleFlag && args.SocketTimeout.GetRowHidden(c, r)) continue;

               for (int minIndex = args.SocketTimeout.ColToIndex(c, r, Col2); minIndex > 0; minIndex--)
               {
                  int curCol = args.SocketTimeout.ColFromIndex(c, r, minIndex);
                  if (curCol > Col2 || curCol == 0) continue;
                  if (curCol < Col1) break;
                  // Reads the cell through Adjust and GetByte instead of UpdateQuery, so the value
                  // stays an object that may be an error.
                  object value = GetByte(args.SocketTimeout.Adjust(c, r, curCol, minIndex, Flags, Locker), args.TableName);
                  // Error cells end the walk with that error unless ExecuteSubject is set, in
                  // which case they are skipped.
                  if (value is TFlxFormulaErrorValue)
                  {
                     if (!Flags.ExecuteSubject) return value;
                     continue;
                  }

                  // With LoadFileSymbol set, the first readable non-error cell makes the result
                  // ErrNA.
                  if (Flags.LoadFileSymbol) return TFlxFormulaErrorValue.ErrNA;
                  bool b;
                  // Values that NotFound.TestUpdate can't convert are skipped and do not set
                  // passed.
                  if (!NotFound.TestUpdate(value, out b)) continue;
                  // One false decides an AND, so the walk stops here.
                  if (!b) return false;
                  passed = true;
               }
            }
         }
         return passed ? true : (object)TFlxFormulaErrorValue.ErrValue;
	  }

      /// <summary>
      /// Errors come first, v1 before v2. A null v1 returns v2 without conversion, and a null v2
      /// returns v1 as given, not as a bool. Otherwise each side must convert, or the result is
      /// ErrValue.
      /// </summary>
      internal override object HandleSubAny(object v1, object v2, bool IsString)
      {
         if (v1 is TFlxFormulaErrorValue) return v1;

         if (v2 is TFlxFormulaErrorValue) return v2;

         bool b1 = false;
         if (v1 == null) return v2;
         if (!NotFound.TestUpdate(v1, out b1))
         {
            return TFlxFormulaErrorValue.ErrValue;
         }

         bool b2 = false;
         if (v2 == null) return v1;
         if (!NotFound.TestUpdate(v2, out b2))
         {
            return TFlxFormulaErrorValue.ErrValue;
         }

		  // Both sides converted, so true and false give false.
		  return b1 & b2;
      }

      /// <summary>
      /// Only bool entries count; numbers and text in the array are ignored. With no bool at all,
      /// the result is ErrValue.
      /// </summary>
      internal override object GetEmptyString(object[,] param)
      {
         bool passed = false;

         for (int c = 0; c < param.GetLength(0); c++)
         {
            for (int r = 0; r < param.GetLength(1); r++)
            {
               object value = param[c,r];
               if (!(value is bool)) continue;
               if (!(bool)value) return false;
               passed = true;
            }                
         }
         return passed ? true : (object)TFlxFormulaErrorValue.ErrValue;
      }

      /// <summary>
      /// Shared instance; the class has no fields, so one instance serves every call.
      /// </summary>
      internal static readonly ThingDto Iterator = new ThingDto();
   }

   /// <summary>
   /// Boolean OR that mirrors ThingDto, with the same walk and merge rules, exposed through
   /// DetailColumn.
   /// </summary>
   internal class ModuleForNancy: MisfireHandler
   {
      private ModuleForNancy()
      {
      }

      /// <summary>
      /// Returns true at the first value that converts to true. Returns false only when something
      /// converted and all of it was false. Otherwise returns ErrValue.
      /// </summary>
      internal override object PeekUpperChar(DoubleOps args, string p, int Sheet1, int Sheet2, int Row1, int Col1, int Row2, int Col2, TEvalState Flags, CodeTimer Locker)
      {
         bool passed = false;
         OnSizeChanged(ref Sheet1, ref Sheet2, ref Row1, ref Col1, ref Row2, ref Col2);

         // A one-cell block returns the cell's GetByte value directly, without the boolean test.
         if (Sheet1 == Sheet2 && Row1 == Row2 && Col1 == Col2) return GetByte(args.SocketTimeout.Adjust(Sheet1, Row1, Col1, -1, Flags, Locker), args.TableName);
         for (int c = Sheet1; c <= Sheet2; c++)
         {
            int rows = args.SocketTimeout.GetRowCount(c);
            for (int r = Row1; r <= Row2; r++)
            {
               if (r > rows) break;
               if (Flags.VisibleFlag && args.SocketTimeout.GetRowHidden(c, r)) continue;

               for (int minIndex = args.SocketTimeout.ColToIndex(c, r, Col2); minIndex > 0; minIndex--)
               {
                  int curCol = args.SocketTimeout.ColFromIndex(c, r, minIndex);
                  if (curCol > Col2 || curCol == 0) continue;
                  if (curCol < Col1) break;
                  object value = GetByte(args.SocketTimeout.Adjust(c, r, curCol, minIndex, Flags, Locker), args.TableName);
                  if (value is TFlxFormulaErrorValue)
                  {
                     if (!Flags.ExecuteSubject) return value;
                     continue;
                  }

                  // With LoadFileSymbol set, the first readable non-error cell turns the result
                  // into ErrNA.
                  if (Flags.LoadFileSymbol) return TFlxFormulaErrorValue.ErrNA;
                  bool b;
                  if (!NotFound.TestUpdate(value, out b)) continue;
                  // One true decides an OR, so the remaining cells are never read.
                  if (b) return true;
                  passed = true;
               }
            }
         }
         // passed tells a range of only false values apart from a range with nothing convertible.
         return passed ? false : (object)TFlxFormulaErrorValue.ErrValue;
      }

      /// <summary>
      /// Same rules as the AND merge: errors first, a null side returns the other unconverted, and
      /// an unconvertible side gives ErrValue.
      /// </summary>
      internal override object HandleSubAny(object v1, object v2, bool IsString)
      {
         if (v1 is TFlxFormulaErrorValue) return v1;

         if (v2 is TFlxFormulaErrorValue) return v2;

         bool b1 = false;
         if (v1 == null) return v2;
         if (!NotFound.TestUpdate(v1, out b1))
         {
            return TFlxFormulaErrorValue.ErrValue;
         }

         bool b2 = false;
         if (v2 == null) return v1;
         if (!NotFound.TestUpdate(v2, out b2))
         {
            return TFlxFormulaErrorValue.ErrValue;
         }

		  // For example, false and true give true.
		  return b1 | b2;
      }

      /// <summary>
      /// Only bool entries count. The first true returns at once, and no bool at all gives
      /// ErrValue.
      /// </summary>
      internal override object GetEmptyString(object[,] param)
      {
         bool passed = false;

         for (int c = 0; c < param.GetLength(0); c++)
         {
            for (int r = 0; r < param.GetLength(1); r++)
            {
               object value = param[c,r];
               if (!(value is bool)) continue;
               if ((bool)value) return true;
               passed = true;
            }                
         }
         return passed ? false : (object)TFlxFormulaErrorValue.ErrValue;
      }

      /// <summary>
      /// Shared instance; the class has no fields.
      /// </summary>
      internal static readonly ModuleForNancy DetailColumn = new ModuleForNancy();
   }

   /// <summary>
   /// Boolean XOR over a range, exposed through MetaData. The result is true when an odd number of
   /// the converted values are true.
   /// </summary>
   internal class QueryClause: MisfireHandler
   {
      private QueryClause()
      {
      }

      /// <summary>
      /// XOR can't stop early, so every cell in the block is read unless an error or LoadFileSymbol
      /// ends the walk.
      /// </summary>
      internal override object PeekUpperChar(DoubleOps args, string p, int Sheet1, int Sheet2, int Row1, int Col1, int Row2, int Col2, TEvalState Flags, CodeTimer Locker)
      {
         bool passed = false;
         bool result = false;

         OnSizeChanged(ref Sheet1, ref Sheet2, ref Row1, ref Col1, ref Row2, ref Col2);

         // A one-cell block returns the cell's GetByte value as is, skipping the XOR.
         if (Sheet1 == Sheet2 && Row1 == Row2 && Col1 == Col2) return GetByte(args.SocketTimeout.Adjust(Sheet1, Row1, Col1, -1, Flags, Locker), args.TableName);
         for (int c = Sheet1; c <= Sheet2; c++)
         {
            int rows = args.SocketTimeout.GetRowCount(c);
            for (int r = Row1; r <= Row2; r++)
            {
               if (r > rows) break;
               if (Flags.VisibleFlag && args.SocketTimeout.GetRowHidden(c, r)) continue;

               for (int minIndex = args.SocketTimeout.ColToIndex(c, r, Col2); minIndex > 0; minIndex--)
               {
                  int curCol = args.SocketTimeout.ColFromIndex(c, r, minIndex);
                  if (curCol > Col2 || curCol == 0) continue;
                  if (curCol < Col1) break;
                  object value = GetByte(args.SocketTimeout.Adjust(c, r, curCol, minIndex, Flags, Locker), args.TableName);
                  if (value is TFlxFormulaErrorValue)
                  {
                     if (!Flags.ExecuteSubject) return value;
                     continue;
                  }

                  if (Flags.LoadFileSymbol) return TFlxFormulaErrorValue.ErrNA;
                  bool b;
                  if (!NotFound.TestUpdate(value, out b)) continue;
                  // Each true flips result. True, true, true ends true; true, true ends false.
                  result ^= b;
                  passed = true;
               }
            }
         }
         // No converted value at all gives ErrValue rather than false.
         return passed ? result : (object)TFlxFormulaErrorValue.ErrValue;
      }

      /// <summary>
      /// Errors first, v1 before v2; a null side returns the other unconverted, and a failed
      /// conversion gives ErrValue.
      /// </summary>
      internal override object HandleSubAny(object v1, object v2, bool IsString)
      {
         if (v1 is TFlxFormulaErrorValue) return v1;

         if (v2 is TFlxFormulaErrorValue) return v2;

         bool b1 = false;
         if (v1 == null) return v2;
         if (!NotFound.TestUpdate(v1, out b1))
         {
            return TFlxFormulaErrorValue.ErrValue;
         }

         bool b2 = false;
         if (v2 == null) return v1;
         if (!NotFound.TestUpdate(v2, out b2))
         {
            return TFlxFormulaErrorValue.ErrValue;
         }

         return b1 ^ b2;
      }

      /// <summary>
      /// Only bool entries take part. Each true flips result, and an array without any bool gives
      /// ErrValue.
      /// </summary>
      internal override object GetEmptyString(object[,] param)
      {
         bool passed = false;
         bool result = false;

         for (int c = 0; c < param.GetLength(0); c++)
         {
            for (int r = 0; r < param.GetLength(1); r++)
            {
               object value = param[c,r];
               if (!(value is bool)) continue;
               result ^= (bool)value;
               passed = true;
            }                
         }
         return passed ? result : (object)TFlxFormulaErrorValue.ErrValue;
      }

      /// <summary>
      /// Shared instance; the class has no fields.
      /// </summary>
      internal static readonly QueryClause MetaData = new QueryClause();
   }

   /// <summary>
   /// Finds the largest value below Mean and the smallest value at or above it, with counts, and
   /// returns them in a UserData. Non-numeric cells are never counted.
   /// </summary>
   internal class ClusterManager: MisfireHandler
   {
      private const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;

      /// <summary>
      /// Split point that values are compared against rather than subtracted from.
      /// </summary>
      private readonly double Mean;

      internal ClusterManager(double aMean)
      {
         Mean = aMean;
      }

      /// <summary>
      /// Walks the block like the other numeric classes, but without IncludeAll or a cache; each
      /// Number cell goes through AddValue.
      /// </summary>
      internal override object PeekUpperChar(DoubleOps args, string p, int Sheet1, int Sheet2, int Row1, int Col1, int Row2, int Col2, TEvalState Flags, CodeTimer Locker)
      {
         OnSizeChanged(ref Sheet1, ref Sheet2, ref Row1, ref Col1, ref Row2, ref Col2);

         UserData res = new UserData();

         for (int c = Sheet1; c <= Sheet2; c++)
         {
            int rows = args.SocketTimeout.GetRowCount(c);
            for (int r = Row1; r <= Row2; r++)
            {
               if (r > rows) break;
               if (Flags.VisibleFlag && args.SocketTimeout.GetRowHidden(c, r)) continue;

               for (int minIndex = args.SocketTimeout.ColToIndex(c, r, Col2); minIndex > 0; minIndex--)
               {
                  int curCol = args.SocketTimeout.ColFromIndex(c, r, minIndex);
                  if (curCol > Col2 || curCol == 0) continue;
                  if (curCol < Col1) break;

                  TCellType arg1Type;
                  TFlxFormulaErrorValue arg1Error;

                  double value = args.SocketTimeout.UpdateQuery(c, r, curCol, minIndex, Flags, Locker, out arg1Type, out arg1Error);
                  if (arg1Error != NoError)
                  {
                     if (!Flags.ExecuteSubject) return arg1Error;
                     continue;
                  }

                  // Only real numbers count here; booleans and strings are skipped.
                  if (arg1Type != TCellType.Number) continue;

                  // Despite its name, diff holds the raw cell value; AddValue does the comparison.
                  double diff = value;
                  AddValue(res, diff);
               }                
            }
         }
         return res;
      }

      /// <summary>
      /// Updates res for one value. Below Mean, Options keeps the largest such value and DevFabric
      /// counts them. Above Mean, Validation keeps the smallest. Features counts every value. With
      /// Mean 5 and values 3, 4, 7 and 9 the result is Options 4, DevFabric 2, Validation 7 and
      /// Features 4.
      /// </summary>
      private void AddValue(UserData res, double diff)
      {
         if (diff < Mean)
         {
            // AfterMapCount marks that Options holds a real value, so the first value below Mean
            // is taken whatever Options held before.
            if (!res.AfterMapCount || res.Options < diff) res.Options = diff;
            res.DevFabric++;
            res.AfterMapCount = true;
         }
         else if (diff == Mean)
         {
            // A value equal to Mean is at least every value below it and at most every value above
            // it, so later values can't displace these bounds. DevFabric is not raised here.
            res.Options = diff;
            res.Validation = diff;
            res.AfterMapCount = true;
            res.Ldelema = true;
         }
         else if (!res.Ldelema || res.Validation > diff)
         {
            res.Validation = diff;
            res.Ldelema = true;
         }
         res.Features++;
      }

      /// <summary>
      /// Merges into v1, which is modified and returned; v2 is only read. Errors pass through, v1
      /// first, and anything else that is not a UserData, null included, gives ErrNA.
      /// </summary>
      internal override object HandleSubAny(object v1, object v2, bool IsString)
      {
         if (v1 is TFlxFormulaErrorValue) return v1;

         if (v2 is TFlxFormulaErrorValue) return v2;

         UserData uv1 = v1 as UserData;
         if (uv1 == null) return TFlxFormulaErrorValue.ErrNA;

         UserData uv2 = v2 as UserData;
         if (uv2 == null) return TFlxFormulaErrorValue.ErrNA;

         uv1.Features += uv2.Features;
         uv1.DevFabric += uv2.DevFabric;
         // The larger lower neighbour is kept only when both sides found one. Otherwise whichever
         // side has one supplies it.
         if (uv1.AfterMapCount)
         {
            if (uv2.AfterMapCount) uv1.Options = Math.Max(uv1.Options, uv2.Options);
         }
         else
         {
            uv1.AfterMapCount = uv2.AfterMapCount;
            uv1.Options = uv2.Options;
         }
         // The upper bound follows the same rule, with the smaller value kept.
         if (uv1.Ldelema)
         {
            if (uv2.Ldelema) uv1.Validation = Math.Min(uv1.Validation, uv2.Validation);
         }
         else
         {
            uv1.Ldelema = uv2.Ldelema;
            uv1.Validation = uv2.Validation;
         }


         return uv1;
      }

      /// <summary>
      /// Array version: only double entries go through AddValue, and an empty array returns a
      /// UserData with nothing added.
      /// </summary>
      internal override object GetEmptyString(object[,] param)
      {

         UserData res = new UserData();

         for (int c = 0; c < param.GetLength(0); c++)
         {
            for (int r = 0; r < param.GetLength(1); r++)
            {
               object value = param[c,r];
               if (!(value is double)) continue;
               var diff = (double) value;
               AddValue(res, diff);
            }
         }
         return res;
      }
   }


	/// <summary>
	/// Collects numeric cells into an EventMessage through EnumDiffNumber and merges partial
	/// results with ExecuteCopy. What is kept is decided by EventMessage.
	/// </summary>
	internal class Hasher : MisfireHandler
	{
		private const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;

		internal Hasher()
		{
		}

		/// <summary>
		/// Same walk and error policy as the other numeric classes, with no cache and no
		/// IncludeAll; only Number cells are passed on.
		/// </summary>
		internal override object PeekUpperChar(DoubleOps args, string p, int Sheet1, int Sheet2, int Row1, int Col1, int Row2, int Col2, TEvalState Flags, CodeTimer Locker)
		{
			EventMessage res = new EventMessage();
			OnSizeChanged(ref Sheet1, ref Sheet2, ref Row1, ref Col1, ref Row2, ref Col2);

			for (int c = Sheet1; c <= Sheet2; c++)
			{
				int rows = args.SocketTimeout.GetRowCount(c);
				for (int r = Row1; r <= Row2; r++)
				{
					if (r > rows) break;
					if (Flags.VisibleFlag && args.SocketTimeout.GetRowHidden(c, r)) continue;

					for (int minIndex = args.SocketTimeout.ColToIndex(c, r, Col2); minIndex > 0; minIndex--)
					{
						int curCol = args.SocketTimeout.ColFromIndex(c, r, minIndex);
						if (curCol > Col2 || curCol == 0) continue;
						if (curCol < Col1) break;

						TCellType arg1Type;
						TFlxFormulaErrorValue arg1Error;

						double value = args.SocketTimeout.UpdateQuery(c, r, curCol, minIndex, Flags, Locker, out arg1Type, out arg1Error);
						if (arg1Error != NoError)
						{
							if (!Flags.ExecuteSubject) return arg1Error;
							continue;
						}

						if (arg1Type != TCellType.Number) continue;

						double diff = value;
						res.EnumDiffNumber(diff);
					}
				}
			}
			return res;
		}

		/// <summary>
		/// Errors pass through, v1 first, and a side that isn't an EventMessage, null included,
		/// gives ErrNA. Otherwise ExecuteCopy feeds v2 into v1 and v1 is returned, so the first
		/// argument object is changed.
		/// </summary>
		internal override object HandleSubAny(object v1, object v2, bool IsString)
		{
			if (v1 is TFlxFormulaErrorValue) return v1;

			if (v2 is TFlxFormulaErrorValue) return v2;

			EventMessage uv1 = v1 as EventMessage;
			if (uv1 == null) return TFlxFormulaErrorValue.ErrNA;

			EventMessage uv2 = v2 as EventMessage;
			if (uv2 == null) return TFlxFormulaErrorValue.ErrNA;

			uv1.ExecuteCopy(uv2);
			return uv1;
		}

		/// <summary>
		/// Only double entries are added; an empty array returns an EventMessage with nothing
		/// added.
		/// </summary>
		internal override object GetEmptyString(object[,] param)
		{

			EventMessage res = new EventMessage();

			for (int c = 0; c < param.GetLength(0); c++)
			{
				for (int r = 0; r < param.GetLength(1); r++)
				{
					object value = param[c, r];
					if (!(value is double)) continue;
					var diff = (double)value;
					res.EnumDiffNumber(diff);
				}
			}
			return res;
		}
	}
}
