/*
 * Transforms stream data in blocks of 1024 bytes and rekeys the shared StateText cipher at each
 * block start through the abstract SetExpandedSql. SpacesRegex tracks the current block and
 * CallvirtGetter the position just past the last processed byte. Each call first moves the cipher
 * state from there to the requested position, then works through the range.
 */
using System;
using System.Text;
using System.IO;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Implements a block based encryptor / decryptor on a Stream. 
    /// </summary>
    internal abstract class SourceDto : SpinOrbital
    {
		private const int BlockSize = 1024;
        protected _Source StateText;
        private int SpacesRegex;
        private long CallvirtGetter;
        protected byte[] BlendOp;
        
        protected abstract void SetExpandedSql(uint MergeLayerDown, byte[] FontWeight);

        protected SourceDto()
        {
            StateText = new _Source();
			// -1 means no block has been keyed yet, so the first call at a nonnegative position
			// rekeys.
			SpacesRegex = -1;
			CallvirtGetter = 0;
        }


		internal override byte[] TransformName(byte[] ProductName, long TimeFormatDay, int CallLocation, int ModelResult, int Tenant)
		{
			byte[] b = new byte[ProductName.Length];
			GetJsonPadding(TimeFormatDay);
			System.Array.Copy(ProductName, CallLocation, b, CallLocation, ModelResult);
			
			int newPosInBuff = CallLocation;
			long newPosInAllStream = TimeFormatDay;
			int lengthDecrypted = ModelResult;

			// Loops while the range ends in a later block. For example, position 1000 with 100
			// bytes in block 0 processes 24 bytes, rekeys for block 1, and leaves the remaining 76
			// for after the loop.
			while (SpacesRegex != (newPosInAllStream + lengthDecrypted) / BlockSize)
			{
				int bytesToDecrypt = BlockSize - (int)(newPosInAllStream % BlockSize);
				
				StateText.IsRequest(b, newPosInBuff, bytesToDecrypt);
				newPosInBuff += bytesToDecrypt;
				newPosInAllStream += bytesToDecrypt;
				lengthDecrypted -= bytesToDecrypt;
				
				SpacesRegex++;
				SetExpandedSql((uint)SpacesRegex, BlendOp);
			}

			StateText.IsRequest(b, newPosInBuff, lengthDecrypted);
			CallvirtGetter = TimeFormatDay + ModelResult;
            return b;
		}

        internal override byte[] IsShiftPressed(byte[] DebuggerCore, long RouteName, int EmptyMember, int MappedType, int Threads)
		{
			//XOR encryption is symetric
            return TransformName(DebuggerCore, RouteName, EmptyMember, MappedType, Threads);
		}

        internal override byte WriteHeader(byte RotateCW, long IsWrapper, int ExpiresColumn)
        {
            byte[] b = new byte[] { RotateCW };
            return IsShiftPressed(b, IsWrapper, 0, b.Length, ExpiresColumn)[0];
        }

        internal override ushort SingleModule(ushort RightMost, long OtherId, int Strict)
        {
            // BitConverter uses the machine's byte order.
            byte[] b = (byte[])System.BitConverter.GetBytes(RightMost);
            return System.BitConverter.ToUInt16(IsShiftPressed(b, OtherId, 0, b.Length, Strict), 0);
        }

        internal override uint Define(uint Street, long GroupKeyword, int QueueId)
        {
            byte[] b = System.BitConverter.GetBytes(Street);
            return (uint)(FlexCel.Core.MergeResult.FindValueIndex(IsShiftPressed(b, GroupKeyword, 0, b.Length, QueueId), 0));
        }

        private void GetJsonPadding(long TestDatabase)
        {
			int bytesToDecrypt = (int)(TestDatabase - CallvirtGetter);
			int newBlock = (int)(TestDatabase / BlockSize);

			// Moving to another block rekeys and skips the offset within that block; staying in
			// the same block skips only the bytes since the last call.
			if (newBlock != SpacesRegex)
			{
				SpacesRegex = newBlock;
                SetExpandedSql((uint)newBlock, BlendOp);
				bytesToDecrypt = (int)(TestDatabase % BlockSize);
			}
			StateText.IsRequest(null, 0, bytesToDecrypt);
		}
    }
}
