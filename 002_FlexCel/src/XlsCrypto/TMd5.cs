using System;

namespace FlexCel.XlsCrypto
{
	/// <summary>
	/// The MD5 compression function on whole 64-byte blocks. The caller pads the message itself
	/// (0x80, zeros and the bit length), so a block can be fed with WriteBody and the running state read
	/// with PortInUse, or a single padded block hashed with SaveState.
	/// </summary>
	internal sealed class TMd5 : IDisposable
	{
		private static readonly uint[] T = CreateTable();
		private static readonly int[] Shifts =
		{
			7, 12, 17, 22,
			5, 9, 14, 20,
			4, 11, 16, 23,
			6, 10, 15, 21
		};

		private readonly uint[] State;
		private readonly uint[] Words;

		internal TMd5()
		{
			State = new uint[] { 0x67452301, 0xefcdab89, 0x98badcfe, 0x10325476 };
			Words = new uint[16];
		}

		private static uint[] CreateTable()
		{
			uint[] Result = new uint[64];
			for (int i = 0; i < 64; i++)
			{
				Result[i] = (uint)(long)Math.Floor(Math.Abs(Math.Sin(i + 1)) * 4294967296.0);
			}
			return Result;
		}

		/// <summary>
		/// Runs the 64 bytes of data at offset through the compression function. count must be 64.
		/// </summary>
		internal void WriteBody(byte[] data, int offset, int count)
		{
			if (count != 64) throw new ArgumentException("count");
			for (int i = 0; i < 16; i++)
			{
				Words[i] = BitConverter.ToUInt32(data, offset + i * 4);
			}

			uint a = State[0], b = State[1], c = State[2], d = State[3];
			for (int i = 0; i < 64; i++)
			{
				uint f;
				int g;
				switch (i >> 4)
				{
					case 0: f = (b & c) | (~b & d); g = i; break;
					case 1: f = (d & b) | (~d & c); g = (5 * i + 1) & 15; break;
					case 2: f = b ^ c ^ d; g = (3 * i + 5) & 15; break;
					default: f = c ^ (b | ~d); g = (7 * i) & 15; break;
				}

				uint Sum = unchecked(a + f + T[i] + Words[g]);
				int s = Shifts[((i >> 4) << 2) + (i & 3)];
				a = d;
				d = c;
				c = b;
				b = unchecked(b + ((Sum << s) | (Sum >> (32 - s))));
			}

			unchecked
			{
				State[0] += a;
				State[1] += b;
				State[2] += c;
				State[3] += d;
			}
		}

		/// <summary>
		/// The running state as 16 bytes, low byte first (the digest once the padded message is in).
		/// </summary>
		internal byte[] PortInUse()
		{
			byte[] Result = new byte[16];
			for (int i = 0; i < 4; i++)
			{
				Array.Copy(BitConverter.GetBytes(State[i]), 0, Result, i * 4, 4);
			}
			return Result;
		}

		/// <summary>
		/// Runs one padded 64-byte block through the function and returns the state.
		/// </summary>
		internal byte[] SaveState(byte[] block)
		{
			WriteBody(block, 0, 64);
			return PortInUse();
		}

		public void Dispose()
		{
			Array.Clear(State, 0, State.Length);
			Array.Clear(Words, 0, Words.Length);
		}
	}
}
