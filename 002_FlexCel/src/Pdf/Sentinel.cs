/*
 * A function object built from sample bytes, bits per sample and a size array. The constructor
 * makes a compressed copy once. The dictionary writer and the stream writer pick between the two
 * copies by the same test, so given the same flag the Length entry matches the bytes written.
 */
using FlexCel.Pdf;
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class Sentinel: ResetPassword
	{
		private readonly byte[] FCompressedData;
		private readonly byte[] FStreamData;
		private readonly int FBitsPerComponent;//1,2,4,8,16
		private readonly int[] FSize;

		internal Sentinel(double[] domains, double[] range, byte[] streamData, int bitsPerSample, int[] size)
			: base(0, domains, range)
		{
			FStreamData = streamData;
			FBitsPerComponent = bitsPerSample;
			FSize = size;
			FCompressedData = ExitKind.IsNumericType(streamData);
		}


		#region IComparable Members

		public override int CompareTo(object obj)
		{
			int cmp = base.CompareTo(obj);
			if (cmp != 0) return cmp;

            Sentinel sf0 = obj as Sentinel;
            cmp = PdbScope.NewString(FStreamData, sf0.FStreamData);
			if (cmp != 0) return cmp;

            cmp = PdbScope.AssignNoValue(FSize, sf0.FSize);
			if (cmp != 0) return cmp;

			return FBitsPerComponent.CompareTo(sf0.FBitsPerComponent);
		}
		#endregion

		/// <summary>
		/// Hashes only the length of the sample data, not its bytes.
		/// </summary>
		public override int GetHashCode()
        {
            return ArrayMapper.ParseJoin(
				new[]{ModFlags.GetHashCode(), TestOrWithAll(NestedFamily), TestOrWithAll(Setupv2), 
				FStreamData.Length, FBitsPerComponent.GetHashCode()});
        }

		private byte[] GetStreamData(bool b)
		{
			if (UseCompressedData(b)) return FCompressedData;

			return FStreamData;
		}

		/// <summary>
		/// Compressed data is chosen only when b is set and it saves more than 30 bytes: 300 raw
		/// against 260 compressed qualifies, 100 against 80 does not.
		/// </summary>
		private bool UseCompressedData(bool b)
		{
			return b && FStreamData.Length > FCompressedData.Length + 30;
		}

		protected override void DependsOnMsSql(ExitKind e, Destructor drs, bool b)
		{
			JsonTextWriter.ReadLeb128(e, TPdfToken.LengthName, GetStreamData(b).Length.ToString(CultureInfo.InvariantCulture));
			if (UseCompressedData(b))
			{
				FormatGroup.GetFieldValue(e);
			}

			JsonTextWriter.ReadLeb128(e, TPdfToken.SizeName, TableJoin.TestBit(FSize, true));
			JsonTextWriter.WithUsingScope(e, TPdfToken.BitsPerSampleName, FBitsPerComponent);

		}

		protected override void PostCommit(ExitKind e, Destructor drs, bool b)
		{
			FormatGroup.GetDomainBase(e);
			e.AppendHeader(GetStreamData(b));
			FormatGroup.WarnException(e);
		}
	}
}
