/*
 * Reads and edits a record kept as a byte array. Byte 12 holds three flag bits (values 1, 2 and
 * 4), and bytes 13 and 14 are exposed as single values. A character count sits at offset 16,
 * followed by a UTF-16 name starting at offset 18. The bytes after the name are returned as a
 * separate array. Setting the name rebuilds the whole array, because the name length changes where
 * everything after it sits.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter 
{
	internal class Connection: FlexCel.Core.Shortie
	{
		internal Connection(int virtualPaths, byte[] isStarted, YieldStatement corObjectValue):base(virtualPaths, isStarted, corObjectValue)
		{		
		}

		internal bool IsMissing
		{
			get
			{
				return (NotOverridable[12] & 1) != 0;
			}
		}

		internal bool IsCollapsed
		{
			get
			{
				return (NotOverridable[12] & 2) != 0;
			}
		}

		internal bool TimeLocked
		{
			get
			{
				return (NotOverridable[12] & 4) != 0;
			}
		}

		internal byte DefaultAccents
		{
			get
			{
				return NotOverridable[13];
			}
		}

		internal byte ArrowToken
		{
			get
			{
				return NotOverridable[14];
			}
		}

		internal byte[] StateReason
		{
			get 
			{
				// The count at 16 is in characters and UTF-16 uses two bytes each. A 5-character
				// name gives pos 28, so a 40-byte record yields a 12-byte tail.
				int count = BatchAsync(16) * 2;
				int pos = 18 + count;
				// No tail or a tail of 7000 bytes or more gives null rather than an array.
				if (pos < NotOverridable.Length && NotOverridable.Length - pos < 7000)
				{
					byte[] ret = new byte[NotOverridable.Length - pos];
					Array.Copy(NotOverridable, pos, ret, 0, ret.Length);
					return ret;
				}
				else
					return null;
			}
		}

		internal string Column1
		{
			get
			{
				// When the first flag bit is set and PanoramaDemo.UnscalePoint accepts byte 14,
				// the name comes from bytes 14 and 15 instead of the stored string.
				if (IsMissing && PanoramaDemo.UnscalePoint(NotOverridable[14]))
					return PanoramaDemo.GetEpoch(NotOverridable[14], NotOverridable[15]);
				else
				{
					int count = BatchAsync(16);
					return System.Text.Encoding.Unicode.GetString(NotOverridable, 18, count * 2);
				}
			}
			set 
			{
				// The new record keeps the first 16 bytes, writes the new length at 16, puts the
				// name at 18 and then the rest of the old record. Bytes 14 and 15 are copied
				// from the old record.
				int count = BatchAsync(16) * 2;
				byte[] newName = System.Text.Encoding.Unicode.GetBytes(value);

				// Old length minus old name bytes plus new name bytes. A 40-byte record with a
				// 5-character name renamed to 3 characters becomes 40 - 10 + 6 = 36 bytes.
				byte[] newData = new byte[NotOverridable.Length - count + newName.Length];
				Array.Copy(NotOverridable, 0, newData, 0, 16);
				TraceLogWriter.WithinPolygon(newData, 16, newName.Length / 2);
				Array.Copy(newName, 0, newData, 18, newName.Length);
				Array.Copy(NotOverridable, 18 + count, newData, 18 + newName.Length, NotOverridable.Length - 18 - count);

				NotOverridable = newData;
			}
		}
	}
}
