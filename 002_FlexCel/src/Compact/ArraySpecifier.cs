#if CLR2 || SILVERLIGHT
#else
#endif
using Sys=System;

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
	sealed class ArraySpecifier: Evaluator
	{
		internal ArraySpecifier(int btCall, SortHelpers errorReporting, ArrayWrapper cbAbstract)
			: base(btCall, errorReporting, cbAbstract)
		{
		}


		internal override object HashSettings(BaseClass parseYYYYMMDD, InsertMarker copyLabel, CastTask actionLabel, StopOption toIncTable, MyEnum2 write)
		{
			return SubtractTest(parseYYYYMMDD, copyLabel, actionLabel, toIncTable, write, false);
		}

		private object SubtractTest(BaseClass cloneResult, InsertMarker serial, CastTask factoryIndex, StopOption createControllers, MyEnum2 LastIdx, bool fileInfo)
		{
			bool validFrames;
			int[] argumentOffsets = AddBookmark(cloneResult, out validFrames);

			int preSize = cloneResult.Collect();

			try
			{
				if (validFrames) return TFlxFormulaErrorValue.ErrNA;

				int lPos = argumentOffsets.Length - 1;
				cloneResult.TryMoveToAnyOf(argumentOffsets[lPos]);
				object lastArg = cloneResult.InsertItemAt(serial, createControllers, LastIdx);
				if (lastArg is TFlxFormulaErrorValue) return lastArg;

				if (lastArg == null) lastArg = false;
				object[,] lasrArray;

				if (CheckIdWindow.TestOutInline(lastArg, out lasrArray))
				{
					return UniqueElements(cloneResult, serial, factoryIndex, createControllers, LastIdx, argumentOffsets, lPos, ref lastArg, ref lasrArray, fileInfo);
				}

				return TestIncLong(cloneResult, serial, factoryIndex, createControllers, LastIdx, argumentOffsets, lPos, ref lastArg, fileInfo);
			}
			finally
			{
				cloneResult.TryMoveToAnyOf(preSize);
			}
		}

		private static object TestIncLong(BaseClass suffix, InsertMarker unisim, CastTask httpPath, StopOption fileName, MyEnum2 theClass, int[] filePaths, int ccls, ref object releaseNotes, bool edgeBrowser)
		{
			for (int i = ccls - 1; i >= 0; i -= 2)
			{
				suffix.TryMoveToAnyOf(filePaths[i]);

				object itemCond = suffix.InsertItemAt(unisim, fileName, theClass);
				if (i == 0) return itemCond;
				if (itemCond is TFlxFormulaErrorValue) return itemCond;
				object jmp = TimedLock.DeleteTestCase(ChangeLinePart(releaseNotes, itemCond));

				if (!(jmp is bool)) return jmp;
				if ((bool)jmp)
				{
					suffix.TryMoveToAnyOf(filePaths[i-1]);
					object result = edgeBrowser ? suffix.SetLabel(unisim, fileName, theClass) : suffix.GetStore(unisim, httpPath, fileName, theClass);
					suffix.TryMoveToAnyOf(filePaths[0]);
					return result;
				}
			}
			return TFlxFormulaErrorValue.ErrNA;
		}

		private static object ChangeLinePart(object erd, object aInb)
		{
			TFlxFormulaErrorValue error;
			int res = CheckIdWindow.SetMin(erd, aInb, out error);
			if (error != TFlxFormulaErrorValue.VALUE) return error;

			return (res == 0);
		}


		private static object UniqueElements(BaseClass value, InsertMarker isResult, CastTask valuePath, StopOption url, MyEnum2 el, int[] frames, int ccls, ref object itemCond, ref object[,] dest, bool nestedPropic)
		{
			object[,] jmp = new object[dest.GetLength(0), dest.GetLength(1)];
			bool[,] finished = new bool[dest.GetLength(0), dest.GetLength(1)];

			int ccount = dest.GetLength(0) * dest.GetLength(1);


			for (int i = 0; i < jmp.GetLength(0); i++)
			{
				for (int j = 0; j < jmp.GetLength(1); j++)
				{
					jmp[i,j] = TFlxFormulaErrorValue.ErrNA;
				}
			}


			for (int i = ccls - 1; i >= 0; i -= 2)
			{

				value.TryMoveToAnyOf(frames[i]);
				object[,] condArray;

				if (i > 0)
				{
					itemCond = value.InsertItemAt(isResult, url, el);
					if (itemCond is TFlxFormulaErrorValue) return itemCond;
					value.TryMoveToAnyOf(frames[i-1]);
					condArray = FromAssembly(itemCond);
				}
				else 
				{
					condArray = dest;
				}


				object subval = null;
				bool evaled = false;

				for (int row = 0; row < jmp.GetLength(0); row++)
				{
					for (int col = 0; col < jmp.GetLength(1); col++)
					{
						if (finished[row, col]) continue;

						object jmp2 = TimedLock.DeleteTestCase(ChangeLinePart(CheckIdWindow.TestSaveClass(dest, row, col), CheckIdWindow.TestSaveClass(condArray, row, col)));
						if (!(jmp2 is bool))
						{
							finished[row, col] = true;
							ccount--;

							if (ccount <= 0) return CheckIdWindow.ShouldBeEmpty(jmp);
							continue;
						}
						if (!(bool) jmp2) continue;

						if (!evaled)
						{
							evaled = true;
							subval = nestedPropic ? value.SetLabel(isResult, url, el) : value.GetStore(isResult, valuePath, url, el);
						}

						object[,] subvalArray = subval as object[,];
						if (subvalArray != null)
						{
							jmp[row, col] = CheckIdWindow.TestSaveClass(subvalArray, row, col);
						}
						else
						{
							jmp[row, col] = subval;
						}

						finished[row, col] = true;
						ccount--;

						if (ccount <= 0) return CheckIdWindow.ShouldBeEmpty(jmp);
					}
				}
			}
			return CheckIdWindow.ShouldBeEmpty(jmp);
		}

		private static object[,] FromAssembly(object pdd)
		{
			object[,] itemsArray = pdd as object[,];
			CheckIdWindow.TestExists(ref itemsArray, pdd);
            return itemsArray;
		}
 
		internal override object SwapPoints(BaseClass attribute, InsertMarker tqt, StopOption forum, MyEnum2 write)
		{
			return SubtractTest(attribute, tqt, PersonError.SignedKey, forum, write, true);
		}
	}
}
