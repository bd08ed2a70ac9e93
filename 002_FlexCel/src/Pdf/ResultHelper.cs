/*
 * Write-only, non-seekable stream that signs what passes through it. Until TestOneDouble, each
 * write goes both to the signer and to the wrapped stream. TestOneDouble(n) reserves n bytes and
 * buffers later writes in a StringSeq, with Length and Position counting as if the reserved bytes
 * were already written. PopToken then fills the reservation, signs it together with the buffer,
 * and writes the signature into a slot the signer never sees.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Pdf
	{
	internal class ResultHelper : Stream
		{
		private readonly Stream SingleLine;
		[Borrower]private readonly TPdfSigner Schemas;
		private StringSeq ReturnVariable;
		private int UsernameLength;

		internal ResultHelper(Stream AccountKey, TPdfSigner ReflectedType)
			{
			SingleLine = AccountKey;
			Schemas = ReflectedType;
			ReturnVariable = null;
			UsernameLength = 0;
			}

		public override bool CanRead
		{
			get { return false; }
		}

		public override bool CanSeek
		{
			get { return false; }
		}

		public override bool CanWrite
		{
			get { return AstNodes.CanWrite; }
		}

		public override void Flush()
		{
			if (ReturnVariable != null) FlxMessages.ThrowException(FlxErr.ErrInternal);
			AstNodes.Flush();
		}

		public override long Length
		{
			get 
			{
				if (ReturnVariable == null) return SingleLine.Length;
				// Example: 500 bytes in the stream, a 100-byte reservation and 20 buffered bytes
				// give 620.
				return SingleLine.Length + UsernameLength + ReturnVariable.IsStruct; 
			}
		}

		public override long Position
		{
			get
			{
				if (ReturnVariable == null) return SingleLine.Position;
				return SingleLine.Position + UsernameLength + ReturnVariable.IsStruct; 
			}
			set
			{
				FlxMessages.ThrowException(FlxErr.ErrInternal);
			}
		}

		public override void Write(byte[] Classification, int BsonNull, int FeatureArgs)
		{
			// While buffering, the signer is skipped; PopToken passes it the whole buffer in one
			// piece.
			if (ReturnVariable == null) Schemas.Write(Classification, BsonNull, FeatureArgs);
			AstNodes.Write(Classification, BsonNull, FeatureArgs);
		}

		public override int Read(byte[] HasGetHashCode, int OriginalAssets, int MasterStatus)
		{
			FlxMessages.ThrowException(FlxErr.ErrInternal);
			return 0;
		}

		public override long Seek(long AutoReload, SeekOrigin LockOwners)
		{
			FlxMessages.ThrowException(FlxErr.ErrInternal);
			return 0;
		}

		public override void SetLength(long IsDouble)
		{
			FlxMessages.ThrowException(FlxErr.ErrInternal);
		}

		private Stream AstNodes
		{
			get
			{
				if (ReturnVariable != null) return ReturnVariable.ShowLogo;
				return SingleLine;
			}
		}

		/// <summary>
		/// Counts only the bytes actually in the wrapped stream, excluding the reservation and the
		/// buffer.
		/// </summary>
		internal long Updateable
		{
			get
			{
				return SingleLine.Length;
			}
		}

		internal void TestOneDouble(int Rights)
		{
			UsernameLength = Rights;
			ReturnVariable = new StringSeq();
		}

		/// <summary>
		/// Returns Caching copies of TokensList; PopToken uses it for space padding.
		/// </summary>
		private static byte[] GetUsedFields(byte TokensList, int Caching)
		{
			var op = new byte[Caching];
			for (int i= 0; i < Caching; i++) op[i]=TokensList;
			return op;
		}

		internal void PopToken(byte[] OptionIndex, int IsBsonArray)
		{
			Schemas.Write(OptionIndex,0, OptionIndex.Length);

			// Trace with UsernameLength 100, IsBsonArray 60 and a 10-byte OptionIndex. The signer
			// gets OptionIndex, 30 spaces and the buffer. The stream gets a 60-byte slot of "<",
			// the encoded signature, zero padding and ">", then the same 40 bytes and the buffer,
			// so the reservation is filled exactly.
			if (IsBsonArray + OptionIndex.Length > UsernameLength) PdfMessages.ThrowException(PdfErr.ErrSigningLengthToSmall);
			var rem = GetUsedFields( 32, UsernameLength - (IsBsonArray + OptionIndex.Length)); 
			Schemas.Write(rem,0,rem.Length);

			byte[] array = ReturnVariable.ShowLogo.ToArray();
			ReturnVariable.Dispose();
			ReturnVariable = null;

			Schemas.Write(array,0, array.Length);
			
			byte[] hash = Schemas.GetSignature();

			// The slot must leave room for the closing ">", so an encoding longer than IsBsonArray
			// - 1 bytes throws.
			byte[] initial = MisfireJob.RecOEM.GetBytes("<" + SourceMethod.UpdateVisible(hash, false));
			SingleLine.Write(initial, 0, initial.Length);
			if (initial.Length > IsBsonArray - 1) PdfMessages.ThrowException(PdfErr.ErrSigningLengthToSmall);

			for (int i = initial.Length; i < IsBsonArray - 1; i++)
				SingleLine.WriteByte((byte)0);

			SingleLine.Write(MisfireJob.RecOEM.GetBytes(">"), 0, 1);
			SingleLine.Write(OptionIndex,0, OptionIndex.Length);
			SingleLine.Write(rem,0,rem.Length);
			SingleLine.Write(array,0, array.Length);
		}

		protected override void Dispose(bool HoistedThis)
		{
			if (HoistedThis)
			{
				ReturnVariable?.Dispose();
				ReturnVariable = null;
			}

			base.Dispose(HoistedThis);
		}
	}
}
