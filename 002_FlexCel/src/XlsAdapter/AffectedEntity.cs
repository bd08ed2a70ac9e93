/*
 * Reads and writes a protected-range record stored as a little-endian byte block. PerformRight
 * accepts a block only when its first 16-bit value is 2152 and the value at offset 12 is 2.
 * NotOperator reads four sections in a fixed order: the range list, the password hash, the name,
 * then a trailing descriptor. Each section starts at the offset the previous reader leaves, so the
 * readers cannot be reordered. ShowToDoCard computes the byte size of a record, and IfHead writes
 * the same fields in the same order.
 */
using System;
using FlexCel.Core;
using System.Globalization;
using FlexCel.XlsAdapter;

namespace FlexCel.XlsAdapter
{
	/// <exclude/>
	#region Tables
	internal class AffectedEntity : RootModule
	{
		internal static bool PerformRight(byte[] DialogType)
		{
			return FlexCel.Core.LittleEndian.GetUInt16(DialogType, 0) == 2152 && FlexCel.Core.LittleEndian.GetUInt16(DialogType, 12) == 2;
		}

		internal static TProtectedRange NotOperator(byte[] IsSynchronized, OptionValue DebugMode)
		{
			TProtectedRange Result = new TProtectedRange();
			int OnlyPrivate;
            // HasOwner returns the offset just past the last range in OnlyPrivate. Indenting then
            // moves it forward past the name, so SetObject knows where the descriptor begins.
            Result.Ranges = HasOwner(IsSynchronized, DebugMode, out OnlyPrivate);
			Result.PasswordHash = WriteBody(IsSynchronized, DebugMode, OnlyPrivate);
			Result.Name = Indenting(IsSynchronized, DebugMode, ref OnlyPrivate);
            Result.SecurityDescriptorXLS = SetObject(IsSynchronized, DebugMode, OnlyPrivate);
			return Result;
		}

        
		static TXlsCellRange[] HasOwner(byte[] IdHack, OptionValue EndTag, out int YesterdayLower)
		{
			// The range count sits at offset 19, and the 8-byte entries start at 27. For example,
			// a count of 2 puts entries at 27 and 35 and returns an end offset of 43.
			int Count = FlexCel.Core.LittleEndian.GetUInt16(IdHack, 19);

			TXlsCellRange[] Result = new TXlsCellRange[Count];

			for (int i = 0; i < Count; i++)
			{
				checked
				{
					int index = 27 + i * 8;
					// Each entry holds four 16-bit values at +0, +2, +4 and +6. IfHead writes them
					// as Top, Bottom, Left and Right.
					Result[i] = new TXlsCellRange(FlexCel.Core.LittleEndian.GetUInt16(IdHack, index),
						                                FlexCel.Core.LittleEndian.GetUInt16(IdHack, index + 4),
						                                OpenIdStrings.GetHistory(FlexCel.Core.LittleEndian.GetUInt16(IdHack, index + 2)),
						                                OpenIdStrings.GetHexNumber(FlexCel.Core.LittleEndian.GetUInt16(IdHack, index + 6)));
				}
			}

			YesterdayLower = 27 + Count * 8;
			return Result;
		}

		static string WriteBody(byte[] TenantId, OptionValue HookFormSubmit, int AllNames)
		{
			// The hash is read 4 bytes past the end of the range list. A zero hash gives null, and
			// any other value gives uppercase hex with at least four digits, such as 0x1A2B giving
			// "1A2B".
			long Result = FlexCel.Core.LittleEndian.GetUInt32(TenantId, AllNames + 4);
			if (Result == 0) return null;
			return string.Format(CultureInfo.InvariantCulture, "{0:X4}", Result);
		}

		static string Indenting(byte[] ByteProperty, OptionValue ModuleType, ref int SqlFilter)
		{
			// The name starts 8 bytes after the ranges, skipping 4 bytes and the 4-byte hash.
			SqlFilter = SqlFilter + 8;
			long Len;
			string Result;
			SeatDifference.GetUriString(true, ByteProperty, SqlFilter, false, 0, out Result, out Len);
			SqlFilter += (int)Len;
			return Result;
		}

        static byte[] SetObject(byte[] SubJoinQuery, OptionValue CanRedo, int IsGuid)
		{        
			// Every byte left after the name belongs to the descriptor. If no bytes are left, the
			// result is null.
			if (IsGuid >= SubJoinQuery.Length) return null;

			byte[] Result = new byte[SubJoinQuery.Length - IsGuid];
            Array.Copy(SubJoinQuery, IsGuid, Result, 0, Result.Length);
			return Result;
		}

		internal static int ShowToDoCard(TProtectedRange Rating)
		{
			checked
			{
				ESConsts Title = new ESConsts(EmailLU.TexCoords, Rating.Name, (TRTFRun[])null, false);

				int RegionsLen = (Rating.Ranges == null) ? 0 : Rating.Ranges.Length;
				int SDLen = Rating.SecurityDescriptorXLS == null ? 0 : Rating.SecurityDescriptorXLS.Length;
				// The fixed parts take 31 + 8 bytes, and each range adds 8. For example, one
				// range, a 10-byte encoded name and no descriptor give 57.
				return 31 + RegionsLen * 8 + 8 + Title.SpreadSregToAX() + SDLen;
			}
		}

		internal static void IfHead(PlainStylizer ThreadPoolSize, TProtectedRange IsOnce)
		{
			checked
			{
				byte[] ListId = new byte[8];
				// The declared length leaves out 4 bytes of the size that ShowToDoCard computes.
				ThreadPoolSize.InitAttributes(0x0868, (ushort)(ShowToDoCard(IsOnce)-4));
				ThreadPoolSize.TryResolve(0x0868);

				ThreadPoolSize.GetLastLine2(ListId, 8);
				ThreadPoolSize.MakeUsingScope(2);
				ThreadPoolSize.GetLastLine2(ListId, 5);
				
				int Count = (IsOnce.Ranges == null) ? 0 : IsOnce.Ranges.Length;
				ThreadPoolSize.MakeUsingScope((ushort)Count);
				ThreadPoolSize.GetLastLine2(ListId, 6);

				if (IsOnce.Ranges != null)
				{
					for (int i = 0; i < IsOnce.Ranges.Length; i++)
					{
						OpenIdStrings.ForETag(IsOnce.Ranges[i].Top);
						ThreadPoolSize.MakeUsingScope((ushort)IsOnce.Ranges[i].Top);
						ThreadPoolSize.MakeUsingScope((ushort)OpenIdStrings.ExpectedLength(IsOnce.Ranges[i].Bottom));

						OpenIdStrings.AddTaskAsync(IsOnce.Ranges[i].Left);
						ThreadPoolSize.MakeUsingScope((ushort)IsOnce.Ranges[i].Left);
						ThreadPoolSize.MakeUsingScope((ushort)OpenIdStrings.JoinTest(IsOnce.Ranges[i].Right));
					}
				}

				// This flag is written as 1 only when a non-empty descriptor exists.
				int NeedsWindowTypes = (IsOnce.SecurityDescriptorXLS == null || IsOnce.SecurityDescriptorXLS.Length == 0) ? 0 : 1;
				ThreadPoolSize.TryResolve(NeedsWindowTypes);

				// Parses back the hex text that WriteBody produces. A null or empty hash is
				// written as 0.
				uint PasswordHash = string.IsNullOrEmpty(IsOnce.PasswordHash) ? 0 : UInt32.Parse(IsOnce.PasswordHash, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
				ThreadPoolSize.ParseLong(PasswordHash);

				ESConsts Title = new ESConsts(EmailLU.TexCoords, IsOnce.Name, (TRTFRun[])null, false);
				byte[] Bar = new byte[Title.SpreadSregToAX()];
				Title.EnqueueMessage(Bar, 0);
				ThreadPoolSize.GetLastLine2(Bar, Bar.Length);

				if (IsOnce.SecurityDescriptorXLS !=  null)
				{
					ThreadPoolSize.GetLastLine2(IsOnce.SecurityDescriptorXLS, IsOnce.SecurityDescriptorXLS.Length);
				}
			}

		}
	}
	#endregion
}
