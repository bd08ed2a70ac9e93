/*
 * Converts and checks row, column and format indexes. When AllRequired is false, ProcessWrite and
 * Within map 65535 and 255 to Max_Rows and Max_Columns, while UpdateOffsets and FromJson map
 * 1048575 and 16383 down to 65535 and 255. The remaining checks report out-of-range values through
 * RESTCommand.GetSubSystem.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal static class UrlStatus
	{
		internal static int ProcessWrite(int RatingSignals)
		{
			if (RatingSignals == 65535 && !FlxConsts.AllRequired) return FlxConsts.Max_Rows;
			return RatingSignals;
		}

		internal static int Within(int RawBytes)
		{
			if (RawBytes == byte.MaxValue && !FlxConsts.AllRequired) return FlxConsts.Max_Columns;
			return RawBytes;
		}

		internal static void Gather(ref int Drawable, ref int FindNextText)
		{
			// Clamps Drawable into 0..4000 and resets FindNextText to 0 whenever clamping happens.
			// For example, 4500 becomes 4000 and -3 becomes 0.
			if (Drawable < 0) { Drawable = 0; FindNextText = 0; };
			if (Drawable > 4000) { Drawable = 4000; FindNextText = 0; }
		}

		internal static void SimpleParseAt(int Fronttrack)
		{
			// The error gets the 1-based row, so 65536 reports 65537 against a limit of 65536.
			if (Fronttrack < 0 || Fronttrack > 65535) RESTCommand.GetSubSystem(XlsErr.ErrTooManyRows, Fronttrack + 1, 65536);
		}

		internal static void PrintFloat(int Reporting)
		{
			if (Reporting < 0 || Reporting > byte.MaxValue) RESTCommand.GetSubSystem(XlsErr.ErrTooManyColumns, Reporting + 1, byte.MaxValue + 1);
		}

		internal static void CreateLogEvent(int MailAddress)
		{
			if (MailAddress < 0 || MailAddress > 4000) RESTCommand.GetSubSystem(XlsErr.ErrTooManyXFDefs);
		}

		internal static int UpdateOffsets(int SpaRoom15)
		{
			// With AllRequired false, 1048575 becomes 65535 before the check. Any other value must
			// already be within 0..65535.
			if (SpaRoom15 == 1048575 && !FlxConsts.AllRequired) return 65535;
			SimpleParseAt(SpaRoom15);
			return SpaRoom15;
		}

		internal static int FromJson(int OtherSub)
		{
			if (OtherSub == 16383 && !FlxConsts.AllRequired) return byte.MaxValue;
			PrintFloat(OtherSub);
			return OtherSub;
		}

		internal static int FireIn(int PurgeStorage)
		{
			if (PurgeStorage >= short.MaxValue || PurgeStorage < short.MinValue) RESTCommand.GetSubSystem(XlsErr.ErrTooManyRows, PurgeStorage, 65536);
			// The unchecked cast keeps the low 16 bits, so -1 becomes 65535.
			PurgeStorage = unchecked((ushort)PurgeStorage);
			return PurgeStorage;
		}

		internal static int BreakLease(int IsSerializable)
		{
			if (IsSerializable >= sbyte.MaxValue || IsSerializable < sbyte.MinValue) RESTCommand.GetSubSystem(XlsErr.ErrTooManyColumns, IsSerializable, byte.MaxValue + 1);
			// The unchecked cast keeps the low 8 bits, so -1 becomes 255.
			IsSerializable = unchecked((byte)IsSerializable);
			return IsSerializable;
		}
    }
}
