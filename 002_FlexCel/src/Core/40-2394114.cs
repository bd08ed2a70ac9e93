/*
 * Evaluates a two-argument function: the first argument is a positive whole-number key, and the
 * second is evaluated with that key. The two subclasses differ only in the boolean they pass down.
 * Evaluate hands off to WasObserved, which handles either a single key or an array of keys.
 * GetWriteLock evaluates the second argument for one key and turns the result into a number or an
 * error.
 */
using System.Runtime.CompilerServices;

namespace FlexCel.Core
{
	internal abstract class LeafLong : TFunctionToken
	{
		
		/// <summary>
		/// Set once by the constructor and passed into every key's CV_PROCFLAGS; MisfireExample
		/// sets it to true and NuGetPack to false.
		/// </summary>
		private readonly bool NullGuard;

		protected LeafLong(bool errorScheduled, TParsedTokenKind units, TFunctionAndCache allVariables):base(2, units, allVariables)
		{
			this.NullGuard = errorScheduled;
		}

		internal override object Evaluate(TParsedTokenList client, TFormulaCellContext state, TRangeAggregator cancellationToken, TEvalState skip, TEvaluationId rows)
		{
			return LeafLong.WasObserved(this.NullGuard, client, state, skip, rows);
		}

		internal static object WasObserved(bool useCache, TParsedTokenList client, TFormulaCellContext state, TEvalState skip, TEvaluationId rows)
		{
			object key = client.EvaluateNext(state, skip, rows);
			if (key is TFlxFormulaErrorValue)
				return key;
			object[,] keys, values;
			if(TParsedToken.CanProcess2(key, out keys, out values))
			{
				// This value is captured once and handed to FillProperties before each element is
				// evaluated, so every element starts from the same value; the results overwrite
				// the keys array in place before SetFullName wraps it.
				int baseDimLen = client.AssignTest();

				for (int i = 0; i < keys.GetLength(0); i++)
				{
					for (int j = 0; j < keys.GetLength(1); j++)
					{
						int iKeyUsed;
						TFlxFormulaErrorValue v;
						// An element that fails conversion or is not positive ends the whole call
						// with that error, rather than placing the error inside the array.
						if (!TParsedToken.SpecTestSub(values[i,j],  out iKeyUsed, out v)) return v;
						if (iKeyUsed <= 0) return TFlxFormulaErrorValue.ErrNum;

						client.FillProperties(baseDimLen);

						keys[i,j] =  GetWriteLock(useCache, client, state, iKeyUsed, skip, rows);
					}
				}

				return TParsedToken.SetFullName(keys);
			}

			int iKey;
			TFlxFormulaErrorValue error;
			if(!TParsedToken.SpecTestSub(key, out iKey, out error)) return error;
			if (iKey <= 0) return TFlxFormulaErrorValue.ErrNum;
			return GetWriteLock(useCache, client, state, iKey, skip, rows);
		}
		private static object GetWriteLock(bool useCache, TParsedTokenList client, TFormulaCellContext state, int iKey, TEvalState skip, TEvaluationId rows)
		{ 
			CV_PROCFLAGS flags = new CV_PROCFLAGS(iKey, useCache);
			object value = client.EvaluateNextWith(state, flags, skip, rows);

			if (value is object[,]) 
				value = flags.Test1747Case2((object[,])value);
			value = TParsedToken.ReadFile(value, state.Dates1904);
			
			// This check runs before the error test, so a key above 1 with Assign unset yields
			// #NUM! even when the evaluated value is itself an error; a key of exactly 1 always
			// passes it.
			if (!flags.Assign && iKey != 1) return TFlxFormulaErrorValue.ErrNum;
			if (value is TFlxFormulaErrorValue) return value;
			if (value is double) return value;

			double evaluatedValue;
			if(!TParsedToken.Whitespace(value, out evaluatedValue, state.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			return evaluatedValue;
		}
	}

	internal sealed class MisfireExample : LeafLong
	{
		internal MisfireExample(TParsedTokenKind parameters, TFunctionAndCache range): base(true, parameters, range){}
	}

	internal sealed class NuGetPack : LeafLong
	{
		internal NuGetPack(TParsedTokenKind parameters, TFunctionAndCache range): base(false, parameters, range){}
	}
}
