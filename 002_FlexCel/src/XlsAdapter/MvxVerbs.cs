/*
 * Remaps row and column sentinel values, clamps format indexes and checks indexes against the
 * 65536-row and 256-column limits named in their errors, throwing through ClientType when a value
 * is out of range.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal static class MvxVerbs
	{
		internal static int FindAllUsers(int Dashes)
		{
			// When ColumnSecret is false, 65535 is widened to Max_Rows, and FileHandler widens 255
			// to Max_Columns the same way; other values pass through.
			if (Dashes == 65535 && !FlxConsts.ColumnSecret)
			{
				return (int)FlxConsts.Max_Rows;
			}
			return Dashes;
		}

		internal static int FileHandler(int SmtpServer)
		{
			if (SmtpServer == 255 && !FlxConsts.ColumnSecret)
			{
				return (int)FlxConsts.Max_Columns;
			}
			return SmtpServer;
		}

		/// <summary>
		/// Clamps the first value to 0..4000 and zeroes the second only when a clamp happens.
		/// </summary>
		internal static void ParseJsonDate(ref int SourceContext, ref int DnsSafeHost)
		{
			if (SourceContext < 0)
			{
				SourceContext = 0;
				DnsSafeHost = 0;
			}
			if (SourceContext > 4000)
			{
				SourceContext = 4000;
				DnsSafeHost = 0;
			}
		}

		internal static void CreateArgNames(int NewRangeStart)
		{
			if (NewRangeStart < 0 || NewRangeStart > 65535)
			{
				// The message gets the one-based count, value + 1, against 65536.
				ClientType.NewObjectId(XlsErr.ErrTooManyRows, new object[] { unchecked(NewRangeStart + 1), 65536 });
			}
		}

		internal static void AtMinute(int CastTypeToken)
		{
			if (CastTypeToken < 0 || CastTypeToken > 255)
			{
				ClientType.NewObjectId(XlsErr.ErrTooManyColumns, new object[] { unchecked(CastTypeToken + 1), 256 });
			}
		}

		internal static void FlushAsync(int DefaultKey)
		{
			if (DefaultKey < 0 || DefaultKey > 4000)
			{
				ClientType.NewObjectId(XlsErr.ErrTooManyXFDefs);
			}
		}

		internal static int CreateList(int KeyString)
		{
			// When ColumnSecret is false, 1048575 narrows to 65535, and DoesNotInherit narrows
			// 16383 to 255; other values must already be in range.
			if (KeyString == 1048575 && !FlxConsts.ColumnSecret)
			{
				return 65535;
			}
			MvxVerbs.CreateArgNames(KeyString);
			return KeyString;
		}

		internal static int DoesNotInherit(int HasBeenStopped)
		{
			if (HasBeenStopped == 16383 && !FlxConsts.ColumnSecret)
			{
				return 255;
			}
			MvxVerbs.AtMinute(HasBeenStopped);
			return HasBeenStopped;
		}

		internal static int GetData(int NIndexesWas)
		{
			// Accepts -32768..32766 and then reinterprets the value as unsigned 16-bit, so -1
			// becomes 65535 and -32768 becomes 32768.
			if (NIndexesWas >= 32767 || NIndexesWas < -32768)
			{
				ClientType.NewObjectId(XlsErr.ErrTooManyRows, new object[] { NIndexesWas, 65536 });
			}
			NIndexesWas = unchecked((ushort)NIndexesWas);
			return NIndexesWas;
		}

		internal static int ToInt32(int OpenIdChannel)
		{
			if (OpenIdChannel >= 127 || OpenIdChannel < -128)
			{
				ClientType.NewObjectId(XlsErr.ErrTooManyColumns, new object[] { OpenIdChannel, 256 });
			}
			// The same holds for 8 bits: -1 becomes 255.
			OpenIdChannel = unchecked((byte)OpenIdChannel);
			return OpenIdChannel;
		}
	}
}
