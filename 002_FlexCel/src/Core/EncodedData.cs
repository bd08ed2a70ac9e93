using System;
using System.Collections;
using System.Collections.Generic;
#if(!COMPACTFRAMEWORK)
using System.Security.Cryptography;
#endif
using FlexCel.Core;
#if(HAVESYSTEMDRAWING)
#else
#if(HAVESKIA)
#endif
#endif


namespace FlexCel.Core
{
	internal static class QueryDocument
	{
		internal static void SwitchMode4(ExcelFile IsMissing, TXlsCellRange Occupied, bool LastName, int[] Co2emission, TSortOrder[] HasBeenSeeked, System.Collections.IComparer PhysicalPath, bool SourceVersion)
		{
			IsMissing.Recalc(false);
			CSDemo entries = new CSDemo();
			if (LastName)
				BIPowerOfTen(entries, IsMissing, Occupied, Co2emission, HasBeenSeeked, PhysicalPath);
			else
				CountEnum(entries, IsMissing, Occupied, Co2emission, HasBeenSeeked, PhysicalPath);

			CSharpUtil.BeginCreate<IndexEntry>(entries);
			DoOneTimeSetUp(entries, IsMissing, Occupied, LastName, SourceVersion);
		}

		private static void BIPowerOfTen(CSDemo HasNamed, ExcelFile EventHour, TXlsCellRange IsSharedKey, int[] SequentialId, TSortOrder[] RootUrl, System.Collections.IComparer ItemId)
		{
			for (int row = IsSharedKey.Top; row <= IsSharedKey.Bottom; row++)
			{
				object[] keys;
				if (SequentialId == null)
				{
					int keyCount = ((IsSharedKey.ColCount > 8) ? (8) : IsSharedKey.ColCount);
					keys = new object[keyCount];
					for (int i = 0; i < keys.Length; i++)
					{
						keys[i] = EventHour.GetCellValue(row, IsSharedKey.Left + i);
					}
				}
				else
				{
					keys = new object[SequentialId.Length];
					for (int i = 0; i < SequentialId.Length; i++)
					{
						keys[i] = EventHour.GetCellValue(row, SequentialId[i]);
					}
				}

				HasNamed.Add(new IndexEntry(row, keys, RootUrl, ItemId, EventHour.OptionsDates1904));
			}
		}

		private static void CountEnum(CSDemo LoginLinkText, ExcelFile ControllerName, TXlsCellRange BuiltinType, int[] Verbose, TSortOrder[] BsonNull, System.Collections.IComparer SourceTypes)
		{
			for (int col = BuiltinType.Left; col <= BuiltinType.Right; col++)
			{
				object[] keys;
				if (Verbose == null)
				{
					int keyCount = ((BuiltinType.RowCount > 8) ? (8) : BuiltinType.RowCount);
					keys = new object[keyCount];
					for (int i = 0; i < keys.Length; i++)
					{
						keys[i] = ControllerName.GetCellValue(BuiltinType.Top + i, col);
					}
				}
				else
				{
					keys = new object[Verbose.Length];
					for (int i = 0; i < Verbose.Length; i++)
					{
						keys[i] = ControllerName.GetCellValue(Verbose[i], col);
					}
				}

				LoginLinkText.Add(new IndexEntry(col, keys, BsonNull, SourceTypes, ControllerName.OptionsDates1904));
			}
		}

		private static void DoOneTimeSetUp(CSDemo SourceColumn, ExcelFile OptionType, TXlsCellRange OriginalObject, bool AllTargets, bool HasParameters)
		{
			if (!AllTargets) OriginalObject = OriginalObject.Transpose();
			int current = OriginalObject.Top;
			current = AddRelease(SourceColumn, OriginalObject, current);

			if (current > OriginalObject.Bottom) return;
			int tempPos = OriginalObject.Bottom + 1;

			if (AllTargets)
				OptionType.InsertAndCopyRange(new TXlsCellRange(tempPos, OriginalObject.Left, tempPos, OriginalObject.Right), tempPos, OriginalObject.Left, 1, TFlxInsertMode.ShiftRangeDown, TRangeCopyMode.None);
			else
				OptionType.InsertAndCopyRange(new TXlsCellRange(OriginalObject.Left, tempPos, OriginalObject.Right, tempPos), OriginalObject.Left, tempPos, 1, TFlxInsertMode.ShiftRangeRight, TRangeCopyMode.None);

			do
			{
				WriteKeyword(SourceColumn, OptionType, OriginalObject, AllTargets, current, tempPos, HasParameters);

				int previous = current;
				current = AddRelease(SourceColumn, OriginalObject, current);
				if (previous == current) FlxMessages.ThrowException(FlxErr.ErrInternal);
			} while (current < OriginalObject.Bottom);

			if (AllTargets)
				OptionType.DeleteRange(new TXlsCellRange(tempPos, OriginalObject.Left, tempPos, OriginalObject.Right), TFlxInsertMode.ShiftRangeDown);
			else
				OptionType.DeleteRange(new TXlsCellRange(OriginalObject.Left, tempPos, OriginalObject.Right, tempPos), TFlxInsertMode.ShiftRangeRight);
		}

		private static int AddRelease(CSDemo FireCount, TXlsCellRange ScheduledItems, int IsTrue)
		{
			for (; IsTrue <= ScheduledItems.Bottom; IsTrue++) if (FireCount[IsTrue - ScheduledItems.Top].MethodImpl != IsTrue) break;
			return IsTrue;
		}

		private static void WriteKeyword(CSDemo DequeueCount, ExcelFile RequestCountry, TXlsCellRange DelaySign, bool Flags32, int AnotherValue, int ImagePathName, bool CaseSensitive)
		{
			int index = AnotherValue - DelaySign.Top;
			int prevIndex = -1;

			int target = ImagePathName;
			int source = AnotherValue;
			while (true)
			{
				if (source == target) FlxMessages.ThrowException(FlxErr.ErrInternal);

				WithInterval(RequestCountry, DelaySign, Flags32, source, target, CaseSensitive);
				if (prevIndex >= 0) DequeueCount[prevIndex].MethodImpl = target;

				int moved = source;
				if (index == DequeueCount.Count) break;

				source = DequeueCount[index].MethodImpl;
				if (source == AnotherValue) source = ImagePathName;
				prevIndex = index;
				index = source - DelaySign.Top;
				target = moved;
			}
		}

		private static void WithInterval(ExcelFile Palette, TXlsCellRange MaxVersion, bool Mapped1, int HasWarnings, int Handle, bool AlphaOnly)
		{
			if (Mapped1)
				Palette.MoveRange(new TXlsCellRange(HasWarnings, MaxVersion.Left, HasWarnings, MaxVersion.Right), Handle, MaxVersion.Left, TFlxInsertMode.NoneDown, AlphaOnly);
			else
				Palette.MoveRange(new TXlsCellRange(MaxVersion.Left, HasWarnings, MaxVersion.Right, HasWarnings), MaxVersion.Left, Handle, TFlxInsertMode.NoneDown, AlphaOnly);
		}
	}

	internal struct JProperty(string IgnoreCase, string IdMemberMap)
	{
		internal string Temperature = IgnoreCase;
		internal string OpBytes = IdMemberMap;
	}
}
