/*
 * Computes a logical OR over all arguments and expands array arguments cell by cell. Each argument
 * is read with PeekByte and turned into a boolean by NotFound.TestUpdate. The first error found,
 * in an argument or in an array cell, is returned at once. A value that cannot be converted gives
 * ErrValue.
 */
namespace FlexCel.Core
{
	/// <summary>
	/// This function implements the OR function.
	/// </summary>
	internal sealed class Driver: CSDemo
	{
		internal Driver(int argCount, OAuthProvider valueFunc, TrampolineSym endToken):
			base(argCount, valueFunc, endToken)
		{
		}

		#region IFlxFunction Members

		internal override object TryGetType(ChangePassword arg1, DoubleOps arg2, MisfireHandler arg3, TEvalState arg4, CodeTimer arg5)
		{
			// Starts false, so a call with no arguments returns false.
			bool ret = false;

			for(int i = 0; i < OldParameter; i++)
			{
				object bArg1 = arg1.PeekByte(arg2, ModuleForNancy.DetailColumn, arg4, arg5);
				if (bArg1 is TFlxFormulaErrorValue) return bArg1;

				object[,] arrBArg1 = bArg1 as object[,];
				if (arrBArg1 != null)
				{
					for (int j = 0; j < arrBArg1.GetLength(0); j++)
						for (int k = 0; k < arrBArg1.GetLength(1); k++)
						{
							if (arrBArg1[j, k] is TFlxFormulaErrorValue) return arrBArg1[j, k];

							bool bIArg1;
							if (!NotFound.TestUpdate(arrBArg1[j,k], out bIArg1))
								return TFlxFormulaErrorValue.ErrValue;

							if (bIArg1)
							{
								ret = true;
							}
						}
				}
				else
				{
					bool bArg;
					if (!NotFound.TestUpdate(bArg1, out bArg))
						return TFlxFormulaErrorValue.ErrValue;

					// There is no short-circuit: arguments after a true one are still read, so a
					// later error still decides the result.
					ret |= bArg;
				}
			}
			return ret;		

		}

		#endregion
	}
}
