/*
 * Formula functions that return TFlxFormulaErrorValue codes on failure, built over an evaluator
 * and a value stack. PropertyMap maps a numeric function code to one of nineteen computations and,
 * after each one, advances the evaluator InitException times. Client2 and SymbolProvider first
 * read that code, plus an options value for SymbolProvider, then restore the evaluator position
 * and call the dispatcher with a derived TEvalState. EnumExtensions walks two 2-D arrays in paired
 * reverse row-major order to build means, squared deviations and cross products; _Default turns
 * these into a correlation and BaseToken into a covariance. OpenImagesPad reads its arguments
 * twice, first for a mean and then for deviations, and returns a square root.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.Core
{
	/// <summary>
	/// Base of the two dispatchers: it forwards all six constructor arguments to SessionTypes and
	/// adds the shared code switch and the running aggregation in BaseSetup.
	/// </summary>
	internal class PropertyMap: SessionTypes
	{
		#region Ctor
		internal PropertyMap(int argCount, OAuthProvider provider, TrampolineSym symbol, int skippedArgs, bool option1, bool option2): 
			base(argCount, provider, symbol, skippedArgs, option1, option2)
		{
		}
		#endregion

		#region Utils
		/// <summary>
		/// Maps functionNumber 1 to 19 onto a computation and passes subMods as the evaluation
		/// state for its arguments; OldParameter - InitException is the argument count handed on.
		/// Each successful branch then calls KeyEquals, and the result is replaced by ErrNA if the
		/// evaluator cannot be advanced InitException more times. Codes outside 1 to 19, including
		/// zero and negatives, reach the default branch.
		/// </summary>
		protected Object VolatileField (ChangePassword evaluator, DoubleOps stack, TEvalState context, ref CodeTimer address, int functionNumber, TEvalState subMods)
		{
			switch(functionNumber)
			{
				// Codes 1 to 3 go through InitEdge with three different aggregate objects; only
				// code 1 passes false as the last flag.
				case 1:
				{
					Object result = InitEdge (evaluator, stack, MongoClient.TrueExpr, subMods, address, false); 
					if (!KeyEquals(evaluator)) return TFlxFormulaErrorValue.ErrNA; 
					return result;
				}
				case 2:
				{
					Object result = InitEdge (evaluator, stack, FetchResponse.NamePrompt, subMods, address, true); 
					if (!KeyEquals(evaluator)) return TFlxFormulaErrorValue.ErrNA; 
					return result;
				}
				case 3:
				{
					Object result = InitEdge (evaluator, stack, EventsStream.ExpanderLabel, subMods, address, true); 
					if (!KeyEquals(evaluator)) return TFlxFormulaErrorValue.ErrNA; 
					return result;
				}
				// Codes 4, 5, 6 and 9 reuse the base TryGetType with the aggregates that BaseSetup
				// treats as maximum, minimum, product and sum.
				case 4:
				{
					Object result = base.TryGetType (evaluator, stack, FileMetadata.VarType, subMods, address); 
					if (!KeyEquals(evaluator)) return TFlxFormulaErrorValue.ErrNA; 
					return result;
				}
				case 5:
				{
					Object result = base.TryGetType (evaluator, stack, APersistentMap.Ldloca, subMods, address); 
					if (!KeyEquals(evaluator)) return TFlxFormulaErrorValue.ErrNA; 
					return result;
				}
				case 6:
				{
					Object result = base.TryGetType (evaluator, stack, DatabaseSetup.GreenChannel, subMods, address); 
					if (!KeyEquals(evaluator)) return TFlxFormulaErrorValue.ErrNA; 
					return result;
				}
				// Codes 7 and 8 return ParentChain with denominator offset 1 and 0; the false
				// argument selects the MongoClient.TrueExpr aggregate for the first pass.
				case 7:
				{
					Object result = OpenImagesPad.ParentChain(OldParameter - InitException, false, 1, evaluator, stack, subMods, address); 
					if (!KeyEquals(evaluator)) return TFlxFormulaErrorValue.ErrNA; 
					return result;
				}
				case 8:
				{
					Object result = OpenImagesPad.ParentChain(OldParameter - InitException, false, 0, evaluator, stack, subMods, address); 
					if (!KeyEquals(evaluator)) return TFlxFormulaErrorValue.ErrNA; 
					return result;
				}
				case 9:
				{
					Object result = base.TryGetType (evaluator, stack, TypeHelpers.JobType, subMods, address); 
					if (!KeyEquals(evaluator)) return TFlxFormulaErrorValue.ErrNA; 
					return result;
				}
				// Codes 10 and 11 differ only in the fifth argument passed to
				// Contributor.FakeModule, 1 versus 0.
				case 10:
				{
					Object result = Contributor.FakeModule (OldParameter, InitException, false, false, 1, evaluator, stack, subMods, address); 
					if (!KeyEquals(evaluator)) return TFlxFormulaErrorValue.ErrNA; 
					return result;
				}
				case 11:
				{
					Object result = Contributor.FakeModule (OldParameter, InitException, false, false, 0, evaluator, stack, subMods, address); 
					if (!KeyEquals(evaluator)) return TFlxFormulaErrorValue.ErrNA; 
					return result;
				}
				case 12:
				{
					Object result = IndexEntry.AsReadOnly (evaluator, stack, OldParameter - InitException, subMods, address); 
					if (!KeyEquals(evaluator)) return TFlxFormulaErrorValue.ErrNA; 
					return result;
				}
				case 13:
				{
					Object result = ExistsCommand.SetPooled (OldParameter - InitException, evaluator, stack, subMods, address); 
					if (!KeyEquals(evaluator)) return TFlxFormulaErrorValue.ErrNA; 
					return result;
				}
				// Codes 14 to 19 need exactly two arguments after InitException; any other count
				// returns ErrValue before anything is evaluated.
				case 14:
				{
					if (OldParameter - InitException != 2) return TFlxFormulaErrorValue.ErrValue;
					Object result = TShapeGeometry.IdsAreNamed (true, evaluator, stack, subMods, address); 
					if (!KeyEquals(evaluator)) return TFlxFormulaErrorValue.ErrNA; 
					return result;
				}
				case 15:
				{
					if (OldParameter - InitException != 2) return TFlxFormulaErrorValue.ErrValue;
					Object result = TShapeGeometry.IdsAreNamed (false, evaluator, stack, subMods, address); 
					if (!KeyEquals(evaluator)) return TFlxFormulaErrorValue.ErrNA; 
					return result;
				}
				// Codes 16 to 19 cover all four combinations of the two Sample.AddMethods flags:
				// false/false, true/false, false/true and true/true.
				case 16:
				{
					if (OldParameter - InitException != 2) return TFlxFormulaErrorValue.ErrValue;
					Object result = Sample.AddMethods (false, false, evaluator, stack, subMods, address); 
					if (!KeyEquals(evaluator)) return TFlxFormulaErrorValue.ErrNA; 
					return result;
				}
				case 17:
				{
					if (OldParameter - InitException != 2) return TFlxFormulaErrorValue.ErrValue;
					Object result = Sample.AddMethods (true, false, evaluator, stack, subMods, address); 
					if (!KeyEquals(evaluator)) return TFlxFormulaErrorValue.ErrNA; 
					return result;
				}
				case 18:
				{
					if (OldParameter - InitException != 2) return TFlxFormulaErrorValue.ErrValue;
					Object result = Sample.AddMethods (false, true, evaluator, stack, subMods, address); 
					if (!KeyEquals(evaluator)) return TFlxFormulaErrorValue.ErrNA; 
					return result;
				}
				case 19:
				{
					if (OldParameter - InitException != 2) return TFlxFormulaErrorValue.ErrValue;
					Object result = Sample.AddMethods (true, true, evaluator, stack, subMods, address); 
					if (!KeyEquals(evaluator)) return TFlxFormulaErrorValue.ErrNA; 
					return result;
				}
				// Unknown codes are reported to the stack as FunctionalityNotImplemented before
				// ErrValue is returned.
				default:
				{
					stack.EndChange(TUnsupportedFormulaErrorType.FunctionalityNotImplemented, FdFamily.FillShape);
					return TFlxFormulaErrorValue.ErrValue;
				}
			}
		}
		
		/// <summary>
		/// Calls TestMapGuid InitException times and stops at the first false; when InitException
		/// is zero it returns true without calling the evaluator.
		/// </summary>
		private bool KeyEquals(ChangePassword evaluator)
		{
			for (int i = 0; i < InitException; i++)
			{
				if (!evaluator.TestMapGuid()) return false;
			}
			return true;
		}
		#endregion

		/// <summary>
		/// Folds one value into accumulated for four aggregates and leaves it unchanged for any
		/// other. Maximum and minimum take the first value, then keep the larger or smaller one: 3,
		/// 5, 2 ends at 5 for VarType and at 2 for Ldloca.
		/// </summary>
		internal override void BaseSetup(double value, ref double accumulated, bool isFirst, MisfireHandler aggregate)
		{
			if (aggregate == FileMetadata.VarType)
			{
				if (isFirst || value > accumulated) 
					accumulated = value;

				return;
			}

			if (aggregate == APersistentMap.Ldloca)
			{
				if (isFirst || value < accumulated)
					accumulated = value;

				return;
			}

			// The sum ignores isFirst, so whatever accumulated holds before the first call becomes
			// part of the total.
			if (aggregate == TypeHelpers.JobType)
			{
				accumulated = accumulated + value;
				return;
			}

			// The product is seeded with the first value; otherwise that value would be multiplied
			// into whatever accumulated held before. Example: 3, 5, 2 gives 3, then 15, then 30.
			if (aggregate == DatabaseSetup.GreenChannel)
			{
				if (isFirst) 
				{
					accumulated = value;
					return;
				}
				accumulated = accumulated * value;
				return;
			}
		}
	}

	/// <summary>
	/// Dispatcher with one extra argument, the function code. It accepts codes up to 11, and adding
	/// 100 to a code sets VisibleFlag.
	/// </summary>
	internal sealed class Client2: PropertyMap
	{
		#region Constructors
		internal Client2(int argCount, OAuthProvider provider, TrampolineSym symbol): 
			base(argCount, provider, symbol, 1, false, false)
		{
		}
		#endregion

		#region Virtuals
		/// <summary>
		/// Calls TestMapGuid once for each slot from InitException to OldParameter, evaluates the
		/// next value as the code and converts it with NotFound.GetSomeList. It then restores the
		/// saved position so VolatileField starts from the original arguments. Example: 109 becomes
		/// 9 with Limit and VisibleFlag true and runs the sum branch; 12 and 112 both return
		/// ErrValue.
		/// </summary>
		internal override object TryGetType(ChangePassword evaluator, DoubleOps stack, MisfireHandler aggregate, TEvalState context, CodeTimer address)
		{
			var savedPosition = evaluator.GetCredentials();

			for (int i = InitException; i < OldParameter; i++)
			{
				if (!evaluator.TestMapGuid()) return TFlxFormulaErrorValue.ErrNA;
			}
			Object functionValue = evaluator.Reshow(stack, context, address);
			if (functionValue is TFlxFormulaErrorValue) return functionValue;
			if (!NotFound.GetSomeList(functionValue, out int functionNumber, out TFlxFormulaErrorValue ErrorTrapped))
				return ErrorTrapped;

			// Without this restore, the chosen computation would start reading after the code
			// instead of at its own arguments.
			evaluator.WriteLabelList(savedPosition);

			// Limit is always true in this form; VisibleFlag starts false and is set only by the
			// over-100 encoding.
			TEvalState subMods = context.GetMethodImpl();
			subMods.Limit = true;
			subMods.VisibleFlag = false;
			if (functionNumber > 100)
			{
				functionNumber -= 100;
				subMods.VisibleFlag = true;
			}

			// The check comes after 100 is subtracted, so codes 12 to 19 are rejected here even
			// though VolatileField supports them.
			if (functionNumber > 11) return TFlxFormulaErrorValue.ErrValue;

			return VolatileField(evaluator, stack, context, ref address, functionNumber, subMods);
		}
		#endregion
	}

	/// <summary>
	/// Dispatcher with two extra arguments, an options value from 0 to 7 and the function code; it
	/// accepts codes up to 19.
	/// </summary>
	internal sealed class SymbolProvider: PropertyMap
	{
		#region Constructors
		internal SymbolProvider(int argCount, OAuthProvider provider, TrampolineSym symbol): 
			base(argCount, provider, symbol, 2, false, false)
		{
		}
		#endregion

		#region Virtuals
		/// <summary>
		/// Reads and range-checks options before it evaluates the function code, then restores the
		/// saved position the same way Client2 does.
		/// </summary>
		internal override object TryGetType(ChangePassword evaluator, DoubleOps stack, MisfireHandler aggregate, TEvalState context, CodeTimer address)
		{
			var savedPosition = evaluator.GetCredentials();

			for (int i = InitException; i < OldParameter; i++)
			{
				if (!evaluator.TestMapGuid()) return TFlxFormulaErrorValue.ErrNA;
			}
			Object optionsValue = evaluator.Reshow(stack, context, address);
			if (optionsValue is TFlxFormulaErrorValue) return optionsValue;
			if (!NotFound.GetSomeList(optionsValue, out int options, out TFlxFormulaErrorValue ErrorTrapped))
				return ErrorTrapped;

			if (options < 0 || options > 7) return TFlxFormulaErrorValue.ErrValue;

			Object functionValue = evaluator.Reshow(stack, context, address);
			if (functionValue is TFlxFormulaErrorValue) return functionValue;
			if (!NotFound.GetSomeList(functionValue, out int functionNumber, out ErrorTrapped))
				return ErrorTrapped;

			evaluator.WriteLabelList(savedPosition);

			TEvalState subMods = context.GetMethodImpl();
			// Options act as bits: values 0 to 3 set Limit, bit 0 sets VisibleFlag and bit 1 sets
			// ExecuteSubject. Example: 5 gives Limit false, VisibleFlag true, ExecuteSubject
			// false; 3 sets all three true.
			subMods.Limit = options <= 3;
			subMods.VisibleFlag = options == 1 || options == 3 || options == 5 || options == 7;
			subMods.ExecuteSubject = options == 2 || options == 3 || options == 6 || options == 7;

			// Codes up to 19 pass; zero and negative codes end in VolatileField's default branch.
			if (functionNumber > 19) return TFlxFormulaErrorValue.ErrValue;

			return VolatileField(evaluator, stack, context, ref address, functionNumber, subMods);
		}
		#endregion
	}

	/// <summary>
	/// Two-argument ParentDto whose overrides return the negated square of a value and x plus the
	/// square of y; only the sign of OnDismissed sets it apart from Cookies.
	/// </summary>
	internal sealed class KnownInfo: ParentDto
	{
		#region Constructors
		internal KnownInfo(OAuthProvider provider, TrampolineSym symbol):  
			base(2, provider, symbol, true)
		{
		}
		#endregion

		#region Virtuals

		protected override double OnDismissed(double value)
		{
			return -value * value;
		}

		protected override double GenerateSecret(double x, double y)
		{
			return x + y * y;
		}
		#endregion
	}

	/// <summary>
	/// Same formulas as KnownInfo except that OnDismissed keeps the square positive, so 3 gives 9
	/// instead of -9.
	/// </summary>
	internal sealed class Cookies: ParentDto
	{
		#region Constructors
		internal Cookies(OAuthProvider provider, TrampolineSym symbol):  
			base(2, provider, symbol, true)
		{
		}
		#endregion

		#region Virtuals

		protected override double OnDismissed(double value)
		{
			return value * value;
		}

		protected override double GenerateSecret(double x, double y)
		{
			return x + y * y;
		}
		#endregion
	}

	/// <summary>
	/// OnDismissed returns the value unchanged; GenerateSecret is the expanded square of x - y, so
	/// x = 3 and y = 5 give 9 + 25 - 30 = 4.
	/// </summary>
	internal sealed class SetReader: ParentDto
	{
		#region Constructors
		internal SetReader(OAuthProvider provider, TrampolineSym symbol):  
			base(2, provider, symbol, true)
		{
		}
		#endregion

		#region Virtuals

		protected override double OnDismissed(double value)
		{
			return value;
		}

		protected override double GenerateSecret(double x, double y)
		{
			return x * x + y * y - 2 * x * y;
		}
		#endregion
	}

	/// <summary>
	/// Adds the static helpers that OpenImagesPad, _Default and BaseToken build on.
	/// </summary>
	internal abstract class EnumExtensions: CSDemo
	{
		#region Ctor
		internal EnumExtensions(int argCount, OAuthProvider provider, TrampolineSym symbol): 
			base(argCount, provider, symbol)
		{
		}
		#endregion
		#region Virtuals
		/// <summary>
		/// Reads argCount values from the evaluator and folds each one into one CryptoKeyRow that
		/// starts from zeros. Numbers go through aggregate.ResolveCast. The first error value, or
		/// the first value that is not numeric after conversion, sets RootFrame and OrderId and
		/// ends the loop, so callers must check RootFrame before reading the totals.
		/// </summary>
		internal static CryptoKeyRow AddLeaseAction(int argCount, ChangePassword evaluator, DoubleOps stack, MisfireHandler aggregate, TEvalState context, CodeTimer address, bool isAggregate)
		{
			var result = new CryptoKeyRow(0d, 0L);

			for (int i = 0; i < argCount; i++)
			{
				Object value = evaluator.PeekByte(stack, aggregate, context, address);
				if (value is TFlxFormulaErrorValue) 
				{
					result.RootFrame = true;
					result.OrderId = (TFlxFormulaErrorValue)value; 
					return result;
				}
				// A range is first reduced by the aggregate's GetEmptyString, and the result is
				// then tested like any other value.
				Object[,] array = value as Object[,];
				if (array != null)
					value = aggregate.GetEmptyString(array);

				// A partial row is merged by adding its SendSignal and WasIdle directly, without
				// calling ResolveCast.
				if (value is CryptoKeyRow partial)
				{
					result.SendSignal += partial.SendSignal;
					result.WasIdle += partial.WasIdle;
					continue;
				}

				value = NotFound.BeforeSelf(value, stack.TableName);

				// After BeforeSelf converts the value, a boolean counts as 1 or 0.
				if (value is bool)
				{
					if ((bool)value) value = 1d;
					else value = 0d;
				}

				if (value is double number)
					aggregate.ResolveCast(result, number);
				else
				{
					result.RootFrame = true;
					result.OrderId = TFlxFormulaErrorValue.ErrValue; 
					return result;
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the sum of (x - meanX)(y - meanY) over cell pairs where both cells are doubles,
		/// or ErrNA when the dimension checks fail. The dims say which y dimension must match each
		/// x dimension: 0,0,1,1 means the same shape, and 0,1,1,0 means y is x's transpose.
		/// </summary>
		internal static Object PushTail(Object[,] xValues, Object[,] yValues, double meanX, double meanY, int xDim1, int yDim1, int xDim2, int yDim2)
		{
			if (xValues.GetLength(xDim1) != yValues.GetLength(yDim1) || xValues.GetLength(xDim2) != yValues.GetLength(yDim2))
				return TFlxFormulaErrorValue.ErrNA;

			double sum = 0;
			int yCols = yValues.GetLength(1);
			// y has its own row and column counters and is walked in reverse row-major order
			// whatever the dims are, so cells pair by reading position. Example: with x 2×3 and y
			// 3×2, x[1,2] pairs with y[2,1] and x[1,0] with y[1,1].
			int yCol = yCols - 1;
			int yRow = yValues.GetLength(0) - 1;
			for (int r = xValues.GetLength(xDim1) - 1; r >= 0; r--)
				for (int c = xValues.GetLength(xDim2) - 1; c >= 0; c--)
				{
					Object x = xValues[r, c];
					Object y = yValues[yRow, yCol];
					// A pair where either cell is not a double adds nothing, which matches the
					// pairs TestSetup counts.
					if (x is double && y is double )
							sum += ((double)x - meanX) * ((double)y - meanY);

					yCol--;
					if (yCol < 0)
					{
						yCol = yCols - 1;
						yRow--;
					}
				}

			return sum;
		}

		/// <summary>
		/// Uses the same paired walk as PushTail to count the pairs where both cells are doubles
		/// and average each side. It returns null on success and ErrNA or ErrDiv0 otherwise, and
		/// the out values are meaningful only when it returns null.
		/// </summary>
		internal static Object TestSetup(Object[,] xValues, Object[,] yValues, out double count, out double meanX, out double meanY, int xDim1, int yDim1, int xDim2, int yDim2)
		{
			count = 0;
			meanX = 0;
			meanY = 0;
			if (xValues.GetLength(xDim1) != yValues.GetLength(yDim1) || xValues.GetLength(xDim2) != yValues.GetLength(yDim2))
				return TFlxFormulaErrorValue.ErrNA;

			int yCols = yValues.GetLength(1);
			int yCol = yCols - 1;
			int yRow = yValues.GetLength(0) - 1;
			for (int r = xValues.GetLength(xDim1) - 1; r >= 0; r--)
				for (int c = xValues.GetLength(xDim2) - 1; c >= 0; c--)
				{
					if (xValues[r, c] is double x && yValues[yRow, yCol] is double y)
					{
						meanX += x;
						meanY += y;
						count++;
					}

					yCol--;
					if (yCol < 0)
					{
						yCol = yCols - 1;
						yRow--;
					}
				}

			// With no numeric pair there is no mean, so ErrDiv0 is returned before the division.
			if (count <= 0) return TFlxFormulaErrorValue.ErrDiv0;

			meanX /= count;
			meanY /= count;
			return null;
		}

		/// <summary>
		/// Sums the squared deviations of x and y from the given means over the same numeric pairs;
		/// it returns null on success and ErrNA on a dimension mismatch.
		/// </summary>
		internal static Object CreateBlob(Object[,] xValues, Object[,] yValues, double meanX, double meanY, out double sumSqX, out double sumSqY, int xDim1, int yDim1, int xDim2, int yDim2)
		{
			sumSqX = 0;
			sumSqY = 0;
			if (xValues.GetLength(xDim1) != yValues.GetLength(yDim1) || xValues.GetLength(xDim2) != yValues.GetLength(yDim2))
				return TFlxFormulaErrorValue.ErrNA;

			int yCols = yValues.GetLength(1);
			int yCol = yCols - 1;
			int yRow = yValues.GetLength(0) - 1;
			for (int r = xValues.GetLength(xDim1) - 1; r >= 0; r--)
				for (int c = xValues.GetLength(xDim2) - 1; c >= 0; c--)
				{
					if (xValues[r, c] is double x && yValues[yRow, yCol] is double y)
					{
						double dx = x - meanX;
						sumSqX += dx * dx;
						double dy = y - meanY;
						sumSqY += dy * dy;
					}
					
					yCol--;
					if (yCol < 0)
					{
						yCol = yCols - 1;
						yRow--;
					}
				}

			return null;
		}
		#endregion
	}

	/// <summary>
	/// Two-pass deviation function. FDenominatorOffset and FIsAggregate are fixed by each subclass
	/// and passed on to ParentChain.
	/// </summary>
	internal abstract class OpenImagesPad: EnumExtensions
	{
		#region Parts

		/// <summary>
		/// Subtracted from the second pass's WasIdle before the division; the subclasses here use 1
		/// or 0.
		/// </summary>
		private readonly int FDenominatorOffset;
		/// <summary>
		/// Selects MongoClient.SelectItem instead of TrueExpr for the first pass, and is also
		/// passed to KeyboardMap for the second.
		/// </summary>
		protected bool FIsAggregate;
		#endregion

		#region Ctor
		internal OpenImagesPad(int argCount, OAuthProvider provider, TrampolineSym symbol, 
			int denominatorOffset, bool isAggregate):
			base(argCount, provider, symbol)
		{
			FDenominatorOffset = denominatorOffset;
			FIsAggregate = isAggregate;
		}
		#endregion

		#region Virtuals
		internal override object TryGetType(ChangePassword evaluator, DoubleOps stack, MisfireHandler aggregate, TEvalState context, CodeTimer address)
		{
			return ParentChain(OldParameter, FIsAggregate, FDenominatorOffset, evaluator, stack, context, address); 
		}

		/// <summary>
		/// The first pass gives SendSignal / WasIdle as the mean. The evaluator is rewound, and the
		/// second pass rereads the same arguments through a KeyboardMap that holds that mean. The
		/// result is the square root of the second SendSignal divided by its WasIdle minus the
		/// offset.
		/// </summary>
		internal static Object ParentChain(int argCount, bool isAggregate, int denominatorOffset, ChangePassword evaluator, DoubleOps stack, 
			TEvalState context, CodeTimer address)
		{
			MongoClient aggregate = isAggregate ? MongoClient.SelectItem : MongoClient.TrueExpr;
			var savedPosition = evaluator.GetCredentials(); 
			CryptoKeyRow sums = AddLeaseAction(argCount, evaluator, stack, aggregate, context, address, isAggregate); 
			if (sums.RootFrame) return sums.OrderId;
			if (sums.WasIdle <= 0) return TFlxFormulaErrorValue.ErrDiv0;
			double mean = sums.SendSignal / sums.WasIdle;

			// Rewinding is what lets the second pass see the same argument values again.
			evaluator.WriteLabelList(savedPosition);

			CryptoKeyRow deviations = AddLeaseAction(argCount, evaluator, stack, new KeyboardMap(mean, isAggregate), context, address, isAggregate); 
			if (deviations.RootFrame) return deviations.OrderId;
			// The denominator must stay above zero: offset 1 needs two values, offset 0 needs
			// one.
			if (deviations.WasIdle - denominatorOffset <= 0) return TFlxFormulaErrorValue.ErrDiv0;

			// Example: offset 1 with WasIdle 4 and SendSignal 12 returns sqrt(12 / 3) = 2; offset
			// 0 returns sqrt(12 / 4), about 1.73.
			return Math.Sqrt(deviations.SendSignal / (deviations.WasIdle - denominatorOffset));
		}
		#endregion
	}

	/// <summary>
	/// Offset 1, first pass with the TrueExpr aggregate.
	/// </summary>
	internal sealed class BookingDialog: OpenImagesPad
	{
		internal BookingDialog(int argCount, OAuthProvider provider, TrampolineSym symbol): 
			base(argCount, provider, symbol, 1, false)
		{
		}
	}

	/// <summary>
	/// Offset 0, first pass with the TrueExpr aggregate.
	/// </summary>
	internal sealed class HtmlResponse: OpenImagesPad
	{
		internal HtmlResponse(int argCount, OAuthProvider provider, TrampolineSym symbol): 
			base(argCount, provider, symbol, 0, false)
		{
		}
	}

	/// <summary>
	/// Offset 1, first pass with the SelectItem aggregate.
	/// </summary>
	internal sealed class AspHelper: OpenImagesPad
	{
		internal AspHelper(int argCount, OAuthProvider provider, TrampolineSym symbol): 
			base(argCount, provider, symbol, 1, true)
		{
		}
	}

	/// <summary>
	/// Offset 0, first pass with the SelectItem aggregate.
	/// </summary>
	internal sealed class FormReader: OpenImagesPad
	{
		internal FormReader(int argCount, OAuthProvider provider, TrampolineSym symbol): 
			base(argCount, provider, symbol, 0, true)
		{
		}
	}

	/// <summary>
	/// Two-range function that returns the cross-product sum divided by the square root of the
	/// product of both squared-deviation sums, which is the Pearson correlation of the numeric
	/// pairs. The first value read is x and the second is y, and both must be arrays.
	/// </summary>
	internal sealed class _Default: EnumExtensions
	{
		#region Constructors
		internal _Default(OAuthProvider provider, TrampolineSym symbol):
			base(2, provider, symbol)
		{
		}
		#endregion

		#region Virtuals
		internal override object TryGetType(ChangePassword evaluator, DoubleOps stack, MisfireHandler aggregate, TEvalState context, CodeTimer address)
		{
			var xValues = evaluator.PeekByte(stack, SeatTypeName.Operator, context, address) as Object[,];
			var yValues = evaluator.PeekByte(stack, SeatTypeName.Operator, context, address) as Object[,];
			if (xValues == null || yValues == null) return TFlxFormulaErrorValue.ErrDiv0;

			Object check = null;
			double meanX, meanY, count, sumSqX, sumSqY;

			// Equal row counts pair the cells directly; otherwise y must be x's transpose, or
			// TestSetup returns ErrNA. Example: x 1×3 and y 3×1 pass the transposed check.
			if (xValues.GetLength(0) != yValues.GetLength(0))
			{
				check = TestSetup(xValues, yValues, out count, out meanX, out meanY, 0, 1, 1, 0);
				if (check != null) return check;
				check = CreateBlob(xValues, yValues, meanX, meanY, out sumSqX, out sumSqY, 0, 1, 1, 0);
				if (check != null) return check;
				check = PushTail(xValues, yValues, meanX, meanY, 0, 1, 1, 0);
				if (check is TFlxFormulaErrorValue) return check;
				if (!(check is double)) return TFlxFormulaErrorValue.ErrNA;
			}
			else
			{
				check = TestSetup(xValues, yValues, out count, out meanX, out meanY, 0, 0, 1, 1);
				if (check != null) return check;
				check = CreateBlob(xValues, yValues, meanX, meanY, out sumSqX, out sumSqY, 0, 0, 1, 1);
				if (check != null) return check;
				check = PushTail(xValues, yValues, meanX, meanY, 0, 0, 1, 1);
				if (check is TFlxFormulaErrorValue) return check;
				if (!(check is double)) return TFlxFormulaErrorValue.ErrNA;
			}

			// A constant side has no spread and gives ErrDiv0. Example: x = 1,2,3 and y = 2,4,6
			// give a cross sum of 4, sumSqX 2 and sumSqY 8, so 4 / sqrt(16) = 1.
			if (sumSqX <= 0 || sumSqY <= 0) return TFlxFormulaErrorValue.ErrDiv0;
			return (double)check / Math.Sqrt(sumSqX * sumSqY);
		}
		#endregion
	}

	/// <summary>
	/// Two-argument function that returns the cross-product sum divided by the pair count, which is
	/// the population covariance of the numeric pairs.
	/// </summary>
	internal sealed class BaseToken: EnumExtensions
	{
		#region Constructors
		internal BaseToken(OAuthProvider provider, TrampolineSym symbol):
			base(2, provider, symbol)
		{
		}
		#endregion

		#region Virtuals
		internal override object TryGetType(ChangePassword evaluator, DoubleOps stack, MisfireHandler aggregate, TEvalState context, CodeTimer address)
		{
			Object xValue = evaluator.PeekByte(stack, SeatTypeName.Operator, context, address);
			Object[,] xValues = xValue as Object[,];
			Object yValue = evaluator.PeekByte(stack, SeatTypeName.Operator, context, address);
			Object[,] yValues = yValue as Object[,];
			// A plain number is wrapped in a 1×1 array so that it pairs like a range; any other
			// non-array value gives ErrValue.
			if (xValue is double) {xValues = new Object[1, 1]; xValues[0, 0] = xValue;}
			if (yValue is double) {yValues = new Object[1, 1]; yValues[0, 0] = yValue;}
			if (xValues == null || yValues == null) return TFlxFormulaErrorValue.ErrValue;

			Object check = null;
			double meanX, meanY, count;
			if (xValues.GetLength(0) != yValues.GetLength(0))
			{
				check = TestSetup(xValues, yValues, out count, out meanX, out meanY, 0, 1, 1, 0);
				if (check != null) return check;
				check = PushTail(xValues, yValues, meanX, meanY, 0, 1, 1, 0);
				if (check is TFlxFormulaErrorValue) return check;
				if (!(check is double)) return TFlxFormulaErrorValue.ErrNA;
			}
			else
			{
				check = TestSetup(xValues, yValues, out count, out meanX, out meanY, 0, 0, 1, 1);
				if (check != null) return check;
				check = PushTail(xValues, yValues, meanX, meanY, 0, 0, 1, 1);
				if (check is TFlxFormulaErrorValue) return check;
				if (!(check is double)) return TFlxFormulaErrorValue.ErrNA;
			}

			// Example: x = 1,2,3 and y = 2,4,6 give a cross sum of 4 over 3 pairs, so the result
			// is about 1.333.
			if (count <= 0) return TFlxFormulaErrorValue.ErrDiv0;
			return (double)check / count;
		}
		#endregion
	}

	/// <summary>
	/// TShapeGeometry built with false as its first constructor argument; it adds no members of its
	/// own.
	/// </summary>
	internal sealed class ImmutableStack: TShapeGeometry
	{
		#region Constructors
		internal ImmutableStack(OAuthProvider provider, TrampolineSym symbol):
			base(false, provider, symbol)
		{
		}
		#endregion
	}
}
