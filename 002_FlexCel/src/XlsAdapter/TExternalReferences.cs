#nullable disable
using System;
#if(XAMARINANDROID || WINDOWFORMS || WPF || WINUI)
using System.Drawing;
#elif(UNO || AVALONIA)
using SkiaSharp;
using Color = SkiaSharp.SKColor;
#endif
using System.Text;
using System.Globalization;

namespace FlexCel.XlsAdapter
{
	internal class TExternalReferences
	{

        private readonly TSupBookList books;
		private readonly TExternSheetRecord externSheets;
        private int localBookIndex;

        internal TExternalReferences()
		{
			books = new TSupBookList();
			externSheets = new TExternSheetRecord();
            localBookIndex = -1;
        }


		internal int k11dafd3b5fd84704b6eb68642e619926 => externSheets.baa65fe8a0d5d463cac8eb7fd1d049b5c;

		internal long ShouldBeEmpty()
		{
			long result = books.e279926d871864f6eb4fb720e18169eed;
			if (books.h3afd4e0c73584368a0ef42f3ce351f21 > 0)
				result += externSheets.InitToolbar();
			return result;
		}

        internal TSupBookList b146693ab6d9644aaa12687b0eec000e9 => books;

        internal void GetActualType(IXlsStreamWriter record, TSaveData loader)
		{
			books.SimpleType(record, loader, 0);
			if (books.h3afd4e0c73584368a0ef42f3ce351f21 > 0)
				externSheets.TestDownload(record, loader);
		}

		internal void Int128Mul(TSupBookRecord book)
		{
			books.Teardown(book);
			if (book.nca9f3a528689418c82465a9eb790985e)
				localBookIndex = books.h3afd4e0c73584368a0ef42f3ce351f21 - 1;
		}

		internal void PatchRawCode(CheckIdWindow externSheet)
		{
			externSheets.AssetPaths(externSheet);
		}

        internal void FinalizeResult(ObjectData name)
        {
            if (books.h3afd4e0c73584368a0ef42f3ce351f21 <= 0)
                XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
            books[books.h3afd4e0c73584368a0ef42f3ce351f21 - 1].GetBounds(name);
        }

		internal void GetLastLine2(string name, out int externSheetIndex, out int nameIndex)
		{
            int num = StartedOn();
            nameIndex = CanExecuteRedo(num, name);
            externSheetIndex = IfDelete(num, 65534, 65534);
            if (externSheetIndex < 0)
                externSheetIndex = externSheets.CodeFor(new TriggerUtils(num, 65534, 65534));
        }

        internal void TestAddToSet(int position, int count)
		{
            externSheets.ErrorInImport(position, count, books);
            if (localBookIndex >= 0)
                books[localBookIndex].DumpOptions(count);
        }

		private bool SeqCountWorks(int bookIndex)
		{
			if (bookIndex < 0)
				return true;
			if (bookIndex >= books.h3afd4e0c73584368a0ef42f3ce351f21)
				return false;
			return books[bookIndex].nca9f3a528689418c82465a9eb790985e;
		}

		private string ForOverArray(int bookIndex)
		{
			if (bookIndex < 0)
				return null;
			if (bookIndex >= books.h3afd4e0c73584368a0ef42f3ce351f21)
				return null;
			return books[bookIndex].LoadClass();
		}

		internal bool IsChangeIntent(int externSheetIndex)
		{
			if (externSheetIndex >= externSheets.baa65fe8a0d5d463cac8eb7fd1d049b5c)
				XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, externSheetIndex, "Sheet Reference", 0, externSheets.baa65fe8a0d5d463cac8eb7fd1d049b5c - 1);
			return SeqCountWorks(externSheets[externSheetIndex].re7ed71fde9df48f2a25ed532caf6def3);
		}

		private bool SetToInvalid(int bookIndex)
		{
			if (bookIndex < 0 || bookIndex >= books.h3afd4e0c73584368a0ef42f3ce351f21)
				return false;

			return books[bookIndex].c6105630c7c0149eea4fc78a164333b8b;
		}

		internal bool TestReverse(int externSheetIndex)
		{
			if (externSheetIndex >= externSheets.baa65fe8a0d5d463cac8eb7fd1d049b5c)
				XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, externSheetIndex, "Sheet Reference", 0, externSheets.baa65fe8a0d5d463cac8eb7fd1d049b5c - 1);
			return SetToInvalid(externSheets[externSheetIndex].re7ed71fde9df48f2a25ed532caf6def3);
		}

		internal int CreateEval(int externSheetIndex)
		{
			if (externSheetIndex == 65535 || externSheetIndex == -1) return -1;

			if (externSheetIndex >= externSheets.baa65fe8a0d5d463cac8eb7fd1d049b5c)
				XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, externSheetIndex, "Sheet Reference", 0, externSheets.baa65fe8a0d5d463cac8eb7fd1d049b5c - 1);
			if (SeqCountWorks(externSheets[externSheetIndex].re7ed71fde9df48f2a25ed532caf6def3) && externSheets[externSheetIndex].ee8b98eab3dc54897a4e92fcd6ffe0573 == externSheets[externSheetIndex].o55302b642ac9455785ac71cf26c48b8c)
				return externSheets[externSheetIndex].ee8b98eab3dc54897a4e92fcd6ffe0573;

			return  -1;
		}

		internal Model10 CreateInsert(int externSheetIndex)
		{
			if (externSheetIndex >= externSheets.baa65fe8a0d5d463cac8eb7fd1d049b5c)
				XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, externSheetIndex, "Sheet Reference", 0, externSheets.baa65fe8a0d5d463cac8eb7fd1d049b5c - 1);
			if (SeqCountWorks(externSheets[externSheetIndex].re7ed71fde9df48f2a25ed532caf6def3))
				return new Model10(externSheets[externSheetIndex].ee8b98eab3dc54897a4e92fcd6ffe0573, externSheets[externSheetIndex].o55302b642ac9455785ac71cf26c48b8c);

			return  new Model10(0, -1);
		}

		internal void CreateIntent(int sheetCount)
		{
			if (localBookIndex < 0)
				Int128Mul(new TSupBookRecord(sheetCount));
		}

		private int StartedOn()
		{
			for (int i = 0; i < books.h3afd4e0c73584368a0ef42f3ce351f21; i++)
				if (SetToInvalid(i))
					return i;

			Int128Mul(TSupBookRecord.WithNode());
			return books.h3afd4e0c73584368a0ef42f3ce351f21 -1;
		}

		private int RunAnimation(string bookName, string firstSheet, string lastSheet, out int firstIndex, out int lastIndex)
		{
            TSupBookRecord newBook;
            for (int i = 0; i < books.h3afd4e0c73584368a0ef42f3ce351f21; i++)
            {
                TSupBookRecord book = books[i];
                if (!book.c6105630c7c0149eea4fc78a164333b8b && string.Equals(book.LoadClass(), bookName, StringComparison.OrdinalIgnoreCase))
                {
                    firstIndex = book.EmitForDispose(firstSheet);
                    lastIndex = book.EmitForDispose(lastSheet);
                    return i;
                }
            }
            newBook = TSupBookRecord.Equals2(bookName, firstSheet);
            Int128Mul(newBook);
            firstIndex = newBook.EmitForDispose(firstSheet);
            lastIndex = newBook.EmitForDispose(lastSheet);
            return books.h3afd4e0c73584368a0ef42f3ce351f21 - 1;
        }

		private int CanExecuteRedo(int bookIndex, string name)
		{
			for (int i = 0; i < books[bookIndex].ExternNames.h3afd4e0c73584368a0ef42f3ce351f21; i++)
				if (string.Equals(books[bookIndex].ExternNames[i].ub0405c08728c4e429888a9d7d784dc46, name, StringComparison.OrdinalIgnoreCase))
					return i;

			books[bookIndex].ExternNames.Teardown(ObjectData.IsSameDate(name));
            return books[bookIndex].ExternNames.h3afd4e0c73584368a0ef42f3ce351f21 -1;
		}

		internal int PrintText(int externSheetIndex, string name)
		{
			int num = externSheets[externSheetIndex].ee8b98eab3dc54897a4e92fcd6ffe0573 + 1;
			if (num == 65535)
				num = 0;

			int bookIndex = externSheets[externSheetIndex].re7ed71fde9df48f2a25ed532caf6def3;
			for (int i = 0; i < books[bookIndex].ExternNames.h3afd4e0c73584368a0ef42f3ce351f21; i++)
			{
                ObjectData objectData = books[bookIndex].ExternNames[i];
				if (objectData.z8a63d151f3244319a74e4697c321eb6b == num && string.Equals(objectData.ub0405c08728c4e429888a9d7d784dc46, name, StringComparison.OrdinalIgnoreCase))
					return i;
			}

            books[bookIndex].ExternNames.Teardown(ObjectData.DoesNotInherit(num, name.ToUpperInvariant()));
            return books[bookIndex].ExternNames.h3afd4e0c73584368a0ef42f3ce351f21 - 1;
		}

		private int IfDelete(int bookIndex, int firstSheet, int lastSheet)
		{
			for (int i = 0; i < externSheets.baa65fe8a0d5d463cac8eb7fd1d049b5c; i++)
				if (externSheets[i].re7ed71fde9df48f2a25ed532caf6def3 == bookIndex && externSheets[i].ee8b98eab3dc54897a4e92fcd6ffe0573 == firstSheet && externSheets[i].o55302b642ac9455785ac71cf26c48b8c == lastSheet)
					return i;

			return -1;
		}

		private int ShowLocalFile(int bookIndex, ObjectData name)
		{
			TExternNameList names = books[bookIndex].ExternNames;

			for (int i = 0; i < names.h3afd4e0c73584368a0ef42f3ce351f21; i++)
			{
				if (FlexCel.Core.ByteArrayConverter.SameBytes(names[i].RecordData, name.RecordData))
					return i;
			}

			return -1;
		}

		internal int OnDestroyed(int sheetCount, int sheet)
		{
			return FindRoot(sheetCount, sheet, sheet);
		}

		internal int FindRoot(int sheetCount, int firstSheet, int lastSheet)
		{
			int num = IfDelete(localBookIndex, firstSheet, lastSheet);
			if (num >= 0) return num;

			CreateIntent(sheetCount);
			externSheets.CodeFor(new TriggerUtils(localBookIndex, firstSheet, lastSheet));
			return  externSheets.baa65fe8a0d5d463cac8eb7fd1d049b5c - 1;
		}

		internal int CreatePopup(string bookName, string firstSheet, string lastSheet)
		{
			int firstIndex;
			int lastIndex;
			int num = RunAnimation(bookName, firstSheet, lastSheet, out firstIndex, out lastIndex);
            int num2 = IfDelete(num, firstIndex, lastIndex);
			if (num2 >= 0) return num2;

			externSheets.CodeFor(new TriggerUtils(num, firstIndex, lastIndex));
            return  externSheets.baa65fe8a0d5d463cac8eb7fd1d049b5c - 1;
		}

		internal int AddPartial(FlexCel.Core.ExcelFile workbook, int bookIndex, string firstSheet, string lastSheet)
		{
			if (bookIndex < 0 || bookIndex >= books.h3afd4e0c73584368a0ef42f3ce351f21)
			{
				if (!workbook.RecoveryMode && (workbook.ErrorActions & FlexCel.Core.TExcelFileErrorActions.ErrorOnXlsxInvalidName) != 0)
					XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);

				return -1;
			}
			int num = books[bookIndex].EmitForDispose(firstSheet);
			int num2 = books[bookIndex].EmitForDispose(lastSheet);
			int num3 = IfDelete(bookIndex, num, num2);
			if (num3 >= 0) return num3;

			externSheets.CodeFor(new TriggerUtils(bookIndex, num, num2));
			return  externSheets.baa65fe8a0d5d463cac8eb7fd1d049b5c - 1;
		}

		internal int ReadXml(int externSheetIndex, TCopyContext source)
		{
			if (externSheetIndex < 0 || externSheetIndex >= 65535)
				return externSheetIndex;

			TriggerUtils externSheet = source.e02d9cff117d940958c4c046289b5015f.externSheets[externSheetIndex];
			if (source.e02d9cff117d940958c4c046289b5015f.SeqCountWorks(externSheet.re7ed71fde9df48f2a25ed532caf6def3))
			{
				if (externSheet.ee8b98eab3dc54897a4e92fcd6ffe0573 == source.LoginButton && externSheet.o55302b642ac9455785ac71cf26c48b8c == source.LoginButton)
					return OnDestroyed(source.ScssOption.SheetCount, source.InlineSig);

				int num = Math.Min(externSheet.ee8b98eab3dc54897a4e92fcd6ffe0573, externSheet.o55302b642ac9455785ac71cf26c48b8c);
				int num2 = Math.Max(externSheet.ee8b98eab3dc54897a4e92fcd6ffe0573, externSheet.o55302b642ac9455785ac71cf26c48b8c);
				if (num2 >= source.Conditional.SheetCount)
					return  -1;

				string text = source.Conditional.MakeSelection(num);
				int num3 = -1;
				for (int j = 0; j < source.ScssOption.SheetCount; j++)
				{
					if (source.ScssOption.MakeSelection(j) == text)
					{
						num3 = j;
						break;
					}
				}

				if (num3 < 0)
					return  -1;

				int num4 = num3 + 1;
				for (int i = num + 1; i <= num2; i++)
				{
					if (num4 >= source.ScssOption.SheetCount || i >= source.Conditional.SheetCount || source.ScssOption.MakeSelection(num4) != source.Conditional.MakeSelection(i))
						return  -1;

					num4++;
				}

                return FindRoot(source.ScssOption.SheetCount, num3, num3 + num2 - num);
            }

            int num5 = GetSettings4(source, externSheet);
            int num6 = IfDelete(num5, externSheet.ee8b98eab3dc54897a4e92fcd6ffe0573, externSheet.o55302b642ac9455785ac71cf26c48b8c);
            if (num6 >= 0) return num6;

            return externSheets.CodeFor(new TriggerUtils(num5, externSheet.ee8b98eab3dc54897a4e92fcd6ffe0573, externSheet.o55302b642ac9455785ac71cf26c48b8c));
        }

		private int GetSettings4(TCopyContext source, TriggerUtils externSheet)
		{
            int num = -1;
            TSupBookRecord prepareInfo = source.e02d9cff117d940958c4c046289b5015f.books[externSheet.re7ed71fde9df48f2a25ed532caf6def3];
			for (int i = 0; i < books.h3afd4e0c73584368a0ef42f3ce351f21; i++)
			{
				if (FlexCel.Core.ByteArrayConverter.SameBytes(books[i].RecordData, prepareInfo.RecordData))
				{
					num = i;
					break;
				}
			}

			if (num < 0)
			{
				TSupBookRecord prepareInfo2 = (TSupBookRecord)((object)TBaseRecord.CopyOrNull(prepareInfo, source));
				num = books.h3afd4e0c73584368a0ef42f3ce351f21;
                books.Teardown(prepareInfo2);
			}

			return num;
		}

		internal int GetSystemMenu(int externSheetIndex)
		{
			return externSheets[externSheetIndex].re7ed71fde9df48f2a25ed532caf6def3;
		}

		internal int ta37b1a2a933644aaae24c354dfe9d312 => localBookIndex;

        internal void ListBranches(int externSheetIndex, out int firstSheet, out int lastSheet, out bool isExternal, out string bookName)
		{
            isExternal = !SeqCountWorks(externSheets[externSheetIndex].re7ed71fde9df48f2a25ed532caf6def3);
			bookName = ForOverArray(externSheets[externSheetIndex].re7ed71fde9df48f2a25ed532caf6def3);
			firstSheet = externSheets[externSheetIndex].ee8b98eab3dc54897a4e92fcd6ffe0573;
			lastSheet = externSheets[externSheetIndex].o55302b642ac9455785ac71cf26c48b8c;
        }

        internal string CheckStreamEnd(int externSheetIndex, int nameIndex, TWorkbookGlobals globals, bool convertName)
		{
            int num = localBookIndex;
            if (externSheetIndex >= 0)
            {
                if (externSheetIndex >= externSheets.baa65fe8a0d5d463cac8eb7fd1d049b5c)
                    XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, externSheetIndex, "Sheet Reference", 0, externSheets.baa65fe8a0d5d463cac8eb7fd1d049b5c - 1);

                num = externSheets[externSheetIndex].re7ed71fde9df48f2a25ed532caf6def3;
            }

            if (SeqCountWorks(num))
            {
                if (nameIndex < 0 || nameIndex >= globals.Names.h3afd4e0c73584368a0ef42f3ce351f21)
                    XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, nameIndex, "NameIndex", 0, globals.Names.h3afd4e0c73584368a0ef42f3ce351f21 - 1);

                string text = globals.Names[nameIndex].Name;
                if (convertName)
                    text = FlexCel.Core.TXlsNamedRange.ComputeNames(text);

                if (!FlexCel.Core.TXlsNamedRange.IsValidRangeName(text, out _))
                    return FlexCel.Core.TCellAddress.QuoteSheet(text);

                return text;
            }

            if (num < 0 || num >= books.h3afd4e0c73584368a0ef42f3ce351f21)
                XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, num, "idx", 0, books.h3afd4e0c73584368a0ef42f3ce351f21 - 1);

            if (nameIndex < 0 || nameIndex >= books[num].ExternNames.h3afd4e0c73584368a0ef42f3ce351f21)
                XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, nameIndex, "NameIndex", 0, books[num].ExternNames.h3afd4e0c73584368a0ef42f3ce351f21 - 1);

            string name = books[num].ExternNames[nameIndex].ub0405c08728c4e429888a9d7d784dc46;
            if (!FlexCel.Core.TXlsNamedRange.IsValidRangeName(name, out _))
                return FlexCel.Core.TCellAddress.QuoteSheet(name);

            return name;
        }

		internal string GetBaseImage(int externSheetIndex, int nameIndex, TWorkbookGlobals globals)
		{
            int num = localBookIndex;
            if (externSheetIndex >= 0)
            {
                if (externSheetIndex >= externSheets.baa65fe8a0d5d463cac8eb7fd1d049b5c)
                    XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, externSheetIndex, "Sheet Reference", 0, externSheets.baa65fe8a0d5d463cac8eb7fd1d049b5c - 1);

                num = externSheets[externSheetIndex].re7ed71fde9df48f2a25ed532caf6def3;
            }

            if (SeqCountWorks(num))
            {
                if (nameIndex < 0 || nameIndex >= globals.Names.h3afd4e0c73584368a0ef42f3ce351f21)
                    XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, nameIndex, "NameIndex", 0, globals.Names.h3afd4e0c73584368a0ef42f3ce351f21 - 1);

                int machineHash = globals.Names[nameIndex].MachineHash;
                if (machineHash is < 0 or >= 65534)
                    return string.Empty;

                return globals.MakeSelection(machineHash);
            }

            if (num < 0 || num >= books.h3afd4e0c73584368a0ef42f3ce351f21)
                XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, num, "idx", 0, books.h3afd4e0c73584368a0ef42f3ce351f21 - 1);

            if (nameIndex < 0 || nameIndex >= books[num].ExternNames.h3afd4e0c73584368a0ef42f3ce351f21)
                XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, nameIndex, "NameIndex", 0, books[num].ExternNames.h3afd4e0c73584368a0ef42f3ce351f21 - 1);

            int sheetIndex = books[num].ExternNames[nameIndex].z8a63d151f3244319a74e4697c321eb6b - 1;
            if (sheetIndex < 0)
                return string.Empty;

            return books[num].BeginScope(sheetIndex, globals);
        }

        internal string TestSkip(int externSheetIndex, TWorkbookGlobals globals, bool numberedBooks, bool useBookNames, bool allowSelfReference)
		{
			if (externSheetIndex >= externSheets.baa65fe8a0d5d463cac8eb7fd1d049b5c)
				XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, externSheetIndex, "Sheet Reference", 0, externSheets.baa65fe8a0d5d463cac8eb7fd1d049b5c);

			int num = externSheets[externSheetIndex].re7ed71fde9df48f2a25ed532caf6def3;
			if (numberedBooks && allowSelfReference && externSheets[externSheetIndex].ee8b98eab3dc54897a4e92fcd6ffe0573 == 65534 && externSheets[externSheetIndex].o55302b642ac9455785ac71cf26c48b8c == 65534)
				return "!";				
			
			StringBuilder stringBuilder = new StringBuilder(books[num].BeginScope(externSheets[externSheetIndex].ee8b98eab3dc54897a4e92fcd6ffe0573, globals));
			if (externSheets[externSheetIndex].ee8b98eab3dc54897a4e92fcd6ffe0573 != externSheets[externSheetIndex].o55302b642ac9455785ac71cf26c48b8c)
				stringBuilder.Append(FlexCel.Core.TFormulaMessages.TokenString(FlexCel.Core.TFormulaToken.fmRangeSep) + books[num].BeginScope(externSheets[externSheetIndex].o55302b642ac9455785ac71cf26c48b8c, globals));
			
			return AssertData(num, stringBuilder.ToString(), globals, numberedBooks && !useBookNames);
		}

		internal string AssertData(int bookIndex, string sheets, TWorkbookGlobals globals, bool numberedBooks)
		{
            StringBuilder stringBuilder = new StringBuilder();
			if (!SeqCountWorks(bookIndex))
			{
				if (numberedBooks)
				{
					if (!SetToInvalid(bookIndex))
					{
						int num = bookIndex + 1;
						for (int i = 0, num2 = Math.Min(bookIndex, books.h3afd4e0c73584368a0ef42f3ce351f21); i < num2; i++)
						{
							if (!books[i].DeleteObject())
								num--;
						}

						stringBuilder.Append(FlexCel.Core.TFormulaMessages.TokenString(FlexCel.Core.TFormulaToken.fmWorkbookOpen));
						stringBuilder.Append(num.ToString(CultureInfo.InvariantCulture));
						stringBuilder.Append(FlexCel.Core.TFormulaMessages.TokenString(FlexCel.Core.TFormulaToken.fmWorkbookClose));
					}
				}
				else
				{
					stringBuilder.Append(books[bookIndex].LoadClass());

					if (sheets.Length > 0)
					{
						int num3 = stringBuilder.ToString().LastIndexOf('\\');
						if (num3 >= 0)
							stringBuilder.Insert(num3 + 1, FlexCel.Core.TFormulaMessages.TokenString(FlexCel.Core.TFormulaToken.fmWorkbookOpen));
						else
							stringBuilder.Insert(0, FlexCel.Core.TFormulaMessages.TokenString(FlexCel.Core.TFormulaToken.fmWorkbookOpen));
						stringBuilder.Append(FlexCel.Core.TFormulaMessages.TokenString(FlexCel.Core.TFormulaToken.fmWorkbookClose));
					}
				}
			}
			else if (numberedBooks && string.IsNullOrEmpty(sheets))
			{
				stringBuilder.Append(FlexCel.Core.TFormulaMessages.TokenString(FlexCel.Core.TFormulaToken.fmWorkbookOpen));
				stringBuilder.Append(0.ToString(CultureInfo.InvariantCulture));
				stringBuilder.Append(FlexCel.Core.TFormulaMessages.TokenString(FlexCel.Core.TFormulaToken.fmWorkbookClose));
			}

			stringBuilder.Append(sheets);

			string text = stringBuilder.ToString();
			// A book number alone ("[0]!Name", a name of a book) is written unquoted, as a quote asks for a sheet after it.
			if (stringBuilder.Length > 0)
				return (numberedBooks && sheets.Length == 0 ? text : FlexCel.Core.TCellAddress.QuoteSheet(text)) + FlexCel.Core.TFormulaMessages.TokenString(FlexCel.Core.TFormulaToken.fmExternalRef);
			
			return string.Empty;
		}

		internal void DequeueAsync(int externSheetIndex, TWorkbookGlobals globals, out string firstSheet, out string lastSheet)
		{
			if (externSheetIndex >= externSheets.baa65fe8a0d5d463cac8eb7fd1d049b5c)
				XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, externSheetIndex, "Sheet Reference", 0, externSheets.baa65fe8a0d5d463cac8eb7fd1d049b5c);

			int num = externSheets[externSheetIndex].re7ed71fde9df48f2a25ed532caf6def3;

            firstSheet = books[num].BeginScope(externSheets[externSheetIndex].ee8b98eab3dc54897a4e92fcd6ffe0573, globals);
            lastSheet = books[num].BeginScope(externSheets[externSheetIndex].o55302b642ac9455785ac71cf26c48b8c, globals);
        }
		
		internal int ParseAsset(int externSheetIndex, ref int nameIndex, TCopyContext source)
		{
			TriggerUtils externSheet = source.e02d9cff117d940958c4c046289b5015f.externSheets[externSheetIndex];
			ObjectData name = source.e02d9cff117d940958c4c046289b5015f.books[externSheet.re7ed71fde9df48f2a25ed532caf6def3].ExternNames[nameIndex - 1];
            int num = GetSettings4(source, externSheet);
            int num2 = ShowLocalFile(num, name);
			if (num2 >= 0)
				nameIndex = num2 + 1;
			else
			{
				books[num].ExternNames.Teardown((ObjectData)((object)TBaseRecord.CopyOrNull(name, source)));
				nameIndex = books[num].ExternNames.h3afd4e0c73584368a0ef42f3ce351f21;
			}
			int num3 = IfDelete(num, externSheet.ee8b98eab3dc54897a4e92fcd6ffe0573, externSheet.o55302b642ac9455785ac71cf26c48b8c);
			if (num3 >= 0) return num3;

			return  externSheets.CodeFor(new TriggerUtils(num, externSheet.ee8b98eab3dc54897a4e92fcd6ffe0573, externSheet.o55302b642ac9455785ac71cf26c48b8c));
		}

        internal string GetILLabel(int externSheetIndex, int nameIndex, out string bookName, out int sheetIndex)
        {
            TriggerUtils triggerUtils = externSheets[externSheetIndex];
            TSupBookRecord prepareInfo = books[triggerUtils.re7ed71fde9df48f2a25ed532caf6def3];

            bookName = prepareInfo.LoadClass();
            sheetIndex = prepareInfo.ExternNames[nameIndex - 1].z8a63d151f3244319a74e4697c321eb6b;
            return prepareInfo.ExternNames[nameIndex - 1].ub0405c08728c4e429888a9d7d784dc46;
        }

    }
}
