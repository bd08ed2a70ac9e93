/*
 * Reads and writes a protected-range record with id 2152. The record holds a list of 8-byte cell
 * ranges, then an optional password hash and a name, and any bytes left over become the security
 * descriptor. Reading walks one offset forward through these parts in a fixed order. Writing
 * computes the same total size in CommandMode1, so it and SetHtml must stay in step with each
 * other.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class ControlMessage : BindingConfig 
	{
		#region Reading Methods

		/// <summary>
		/// Accepts the buffer only when the value at offset 0 is 2152 and the value at offset 12 is
		/// 2.
		/// </summary>
		internal static bool SetTitle(byte[] DataID)
		{
			if (FlexCel.Core.ChildDto.GetAndSet(DataID, 0) != 2152) return false;
			if (FlexCel.Core.ChildDto.GetAndSet(DataID, 12) != 2) return false;

			return true;
		}

		internal static TProtectedRange ForMember(byte[] ServerTimeout, BindingInit GuidValue)
		{

			TProtectedRange p = new TProtectedRange();
			int i;
			// SetCountZero returns the offset just past the range list, and each later step
			// depends on it, so the calls must stay in this order.
			p.Ranges = SetCountZero(ServerTimeout, GuidValue, out i);
			p.PasswordHash = GetSetting(ServerTimeout, GuidValue, i);

			// ReadInto moves i past the name, which leaves it on the first byte of the security
			// descriptor.
			p.Name = ReadInto(ServerTimeout, GuidValue, ref i);

			p.SecurityDescriptorXLS = MergeSiblings(ServerTimeout, GuidValue, i);

			return p;
		}
		private static TXlsCellRange[] SetCountZero(byte[] DefaultFilter, BindingInit NullableInt, out int ChildRules)
		{
			// The count sits at offset 19 and entries start at 27, so a count of 2 puts the ranges
			// at 27 and 35 and the next field at 43.
			int RangeCount = FlexCel.Core.ChildDto.GetAndSet(DefaultFilter, 19);
			TXlsCellRange[] res = new TXlsCellRange[RangeCount];
			for (int i = 0; i < RangeCount; i++)
			{
				int k = 27 + i * 8;
				// Fields come from offsets k, k+4, k+2 and k+6. The values at k+2 and k+6 go
				// through conversions that mirror the ones the writer applies to Bottom and Right.
				res[i] = new TXlsCellRange(FlexCel.Core.ChildDto.GetAndSet(DefaultFilter, k), FlexCel.Core.ChildDto.GetAndSet(DefaultFilter, k + 4), _LARGE_INTEGER.BoolFromYaml(FlexCel.Core.ChildDto.GetAndSet(DefaultFilter, k + 2)), _LARGE_INTEGER.ConvertCatch(FlexCel.Core.ChildDto.GetAndSet(DefaultFilter, k + 6)));
			}
			ChildRules = 27 + RangeCount * 8;

			return res;
		}

		private static string GetSetting(byte[] BucketColumn, BindingInit Flatten, int IncludeDeleted)
		{
			// The hash is read 4 bytes past the range list.
			long w = FlexCel.Core.ChildDto.TestCredential(BucketColumn, IncludeDeleted + 4);
			if (w == 0) return null;
			// A stored zero means no password. Any other value becomes uppercase hex padded to at
			// least 4 digits, for example 0xCC1 gives "0CC1", and SetHtml parses it back.
			return String.Format(CultureInfo.InvariantCulture, "{0:X4}", w);
		}

		private static string ReadInto(byte[] HardwareId, BindingInit LastExtent, ref int NoWildcardUri)
		{
			// The name starts 8 bytes past the range list. The consumed length k then advances the
			// shared offset.
			NoWildcardUri += 8;
			string Title; long k;
			DoubleClass.CountOfOneItem(true, HardwareId, NoWildcardUri, false, 0, out Title, out k);
			NoWildcardUri += (int)k;

            return Title;
		}

		private static byte[] MergeSiblings(byte[] ItemChanged, BindingInit TraceEventType, int CurrentPalette)
		{
			// When nothing follows the name there is no descriptor, so null is returned rather
			// than an empty array.
			if (CurrentPalette >= ItemChanged.Length) return null;
			byte[] w = new byte[ItemChanged.Length - CurrentPalette];
			Array.Copy(ItemChanged, CurrentPalette, w, 0, w.Length);
			return w;

		}
		#endregion

		#region Writing Methods

		internal static int CommandMode1(TProtectedRange Runner)
		{
			QnAMakerResult wr = new QnAMakerResult(Attendee.DumpResponse, Runner.Name, null, false);
			int wl = Runner.Ranges == null? 0: Runner.Ranges.Length;
			int sdl = Runner.SecurityDescriptorXLS == null? 0: Runner.SecurityDescriptorXLS.Length;
			// The total includes a 4-byte header. For 2 ranges, a 10-byte name and no descriptor,
			// it gives 31 + 16 + 8 + 10 = 65, and SetHtml then writes a length of 61.
			return 31 + wl * 8 + 8 + wr.SpecAbsTests() + sdl;
		}

        internal static void SetHtml(JReMatcher Projects, TProtectedRange CommandTimeout)
		{
			// A zero-filled buffer that is reused for the 8-, 5- and 6-byte filler runs.
			byte[] Write1RecordHeader = new byte[8];

            // The checked cast throws OverflowException if the record body would exceed 65535
            // bytes.
            Projects.DeserializeId(2152, checked((ushort)(CommandMode1(CommandTimeout)-4)));
            Projects.TestAsInt64(2152);

			Projects.GenericMethod(Write1RecordHeader, 8);
			Projects.TestSQLite10(2);
			Projects.GenericMethod(Write1RecordHeader, 5);
			int w = CommandTimeout.Ranges == null? 0: CommandTimeout.Ranges.Length;
			Projects.TestSQLite10(checked((ushort)w));
			Projects.GenericMethod(Write1RecordHeader, 6);
			if (CommandTimeout.Ranges != null)
			{
				for(int i = 0; i < CommandTimeout.Ranges.Length; i++)
				{
					_LARGE_INTEGER.FlushTest(CommandTimeout.Ranges[i].Top);
					Projects.TestSQLite10(checked((ushort)CommandTimeout.Ranges[i].Top));
					Projects.TestSQLite10(checked((ushort)_LARGE_INTEGER.GetEndOffset(CommandTimeout.Ranges[i].Bottom)));
					_LARGE_INTEGER.RunAnimateShow(CommandTimeout.Ranges[i].Left);
					Projects.TestSQLite10(checked((ushort)CommandTimeout.Ranges[i].Left));
					Projects.TestSQLite10(checked((ushort)_LARGE_INTEGER.HasDefinedType(CommandTimeout.Ranges[i].Right)));
				}
			}
			// Flag is 1 only when a non-empty descriptor follows.
			int lsd = CommandTimeout.SecurityDescriptorXLS == null || CommandTimeout.SecurityDescriptorXLS.Length == 0?
				0:
				1;

			Projects.TestAsInt64(lsd);

			// A null or empty hash is written as 0, which matches the reader's mapping of 0 back
			// to null.
			uint key = String.IsNullOrEmpty(CommandTimeout.PasswordHash)? 0: uint.Parse(CommandTimeout.PasswordHash, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			Projects.EmitEpilogue(key);

			// The name is encoded with the same arguments as in CommandMode1, so its length
			// matches the size already declared in the header.
			QnAMakerResult wr = new QnAMakerResult(Attendee.DumpResponse, CommandTimeout.Name, null, false);
			byte[] b = new byte[wr.SpecAbsTests()];
            wr.TestNaN(b, 0);
			Projects.GenericMethod(b, b.Length);

			if (CommandTimeout.SecurityDescriptorXLS != null) Projects.GenericMethod(CommandTimeout.SecurityDescriptorXLS, CommandTimeout.SecurityDescriptorXLS.Length);

		}
		#endregion

	}
}
