/*
 * An Attendee that first lets the base CreateTables handle the input. If the base does not, and
 * IsSized begins with ReportTag.StrOpen, it finds the tag's extent and reads that text into a
 * TOneCellValue. It then calls TestEnum once per character of the tag and hands the value on,
 * wrapped in a NoLRUCache.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	#region CryptoService
	internal class CryptoService: Attendee
	{
		[Borrower] private readonly UpdateResult MD5Size;

		[Borrower] private readonly FlexCelReport TwitterReaders;

		[Borrower] private readonly UIRequestTools AllMemberMaps;

		internal CryptoService(ExcelFile XFile, string VerifyMD5, UpdateResult Interfaces, FlexCelReport OnlyInC, UIRequestTools NumberScanned): base(XFile, XFile.ActiveSheet, false, VerifyMD5, true)
		{
			// ErrorSource starts at ushort.MaxValue.
			ErrorSource = ushort.MaxValue;
			MD5Size = Interfaces;
			TwitterReaders = OnlyInC;
			AllMemberMaps = NumberScanned;
		}

		protected override bool CreateTables(char LockOwners)
		{
            if (base.CreateTables(LockOwners)) return true;
			string ReadOnlyFromDb = IsSized;
			int IdSpacePos = 0;

			// Length must exceed the open and close markers together, so a bare open-close pair
			// with nothing between them is not read as a tag.
			if (ReadOnlyFromDb.Length > ReportTag.StrOpen.Length  + ReportTag.StrClose.Length && ReadOnlyFromDb.StartsWith(ReportTag.StrOpen, StringComparison.Ordinal))
			{
				ActionManager.SetAttributes(ReadOnlyFromDb, ref IdSpacePos, true);

				TOneCellValue SessionRow = ActionManager.ReadFieldType(ReadOnlyFromDb.Substring(0, IdSpacePos + 1), RemovalLength, AllMemberMaps, -1, MD5Size, TwitterReaders);
				// SetAttributes leaves IdSpacePos at the tag's last index, so IdSpacePos + 1 is
				// its length; for example, 9 gives ten TestEnum calls.
				for (int i = 0; i < IdSpacePos + 1; i++)
				{
					TestEnum();
				}
				TranslateLast(new NoLRUCache(SessionRow));
				return true;
			}
			else return false;
		}
	}
	#endregion
}
