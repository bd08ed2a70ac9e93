#if CLR2 || SILVERLIGHT
#else
#endif

#if COMPACTFRAMEWORK
namespace FlexCel.Compact
#else
namespace FlexCel.Core
#endif
{
#if FULLYMANAGED
	public
#else
	internal
#endif
	sealed class ExprClass: Evaluator
	{
		internal ExprClass(int base64NonCanonicalWWW, SortHelpers errorReporting, ArrayWrapper myAllowWrite)
			: base(base64NonCanonicalWWW, errorReporting, myAllowWrite)
		{
		}

		internal override object HashSettings(BaseClass cp, InsertMarker xmap, CastTask stackIds, StopOption widget, MyEnum2 _cell)
		{
			bool value = false;

			for (int i = 0; i < AllEscaped; i++)
			{
				object tmp = cp.GetStore(xmap, IntConstant.ParentGroup, widget, _cell);
				if (tmp is TFlxFormulaErrorValue) return tmp;

				object[,] valueArray = tmp as object[,];
				if (valueArray != null)
				{
					for (int r = 0; r < valueArray.GetLength(0); r++)
					{
						for (int c = 0; c < valueArray.GetLength(1); c++)
						{
							if (valueArray[r,c] is TFlxFormulaErrorValue) return valueArray[r,c];

							bool convertOk;
							if (!CheckIdWindow.HandleEsc(valueArray[r,c], out convertOk)) return TFlxFormulaErrorValue.ErrValue;
							value ^= convertOk;
						}
					}

				}
				else
				{
					bool convertOk;
					if (!CheckIdWindow.HandleEsc(tmp, out convertOk)) return TFlxFormulaErrorValue.ErrValue;
					value ^= convertOk;
				}
			}

			return value;
		}
	}
}
