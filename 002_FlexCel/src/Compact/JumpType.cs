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
	sealed class JumpType: Evaluator
	{
		internal JumpType(SortHelpers errorReporting, ArrayWrapper cbAbstract)
			: base(1, errorReporting, cbAbstract)
		{
		}


		internal override object HashSettings(BaseClass pageRanges, InsertMarker logOnToolTip, CastTask whatsNearby, StopOption errorOutput, MyEnum2 explicitHeight)
		{
			object logN = pageRanges.InsertItemAt(logOnToolTip, errorOutput, explicitHeight);

			object[,] arrayRes; object[,] arrayRes1;
			if (logN is TFlxFormulaErrorValue) return logN;
			if (CheckIdWindow.CanProcess2(logN, out arrayRes, out arrayRes1))
			{
				for (int i = 0; i < arrayRes.GetLength(0); i++)
				{
					for (int j = 0; j < arrayRes.GetLength(1); j++)
					{
						if (CheckIdWindow.ResolveAsType(ref arrayRes, ref arrayRes1, i, j, out bool b))
							arrayRes[i,j] = !b;
					}
				}
				return CheckIdWindow.ShouldBeEmpty(arrayRes);
			}
			else
			{
				if (!CheckIdWindow.HandleEsc(logN, out bool b))
				{
					return TFlxFormulaErrorValue.ErrValue;
				}
				return !b;
			}
		}
	}

}
