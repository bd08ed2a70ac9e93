/*
 * MultiIndexBase renames the SentinelType members: each sealed override forwards to an abstract
 * member, so subclasses implement only those. LeafVTShape runs bytes at a given stream position
 * through an RC4 object in 1024-byte blocks. It keeps the current block in CorPublish and the
 * position after the last processed byte in NodeStartIndex. TestMethodName is called whenever a
 * new block is entered. The scalar overloads wrap their value in a byte array and reuse the
 * byte-array path.
 */
using System;
using System.Text;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace FlexCel.XlsAdapter
{
	internal abstract class MultiIndexBase : SentinelType
	{
		#region SentinelType under the names of this class
		internal sealed override bool CharTest1(string password) { return BuildArc(password); }
		internal sealed override byte[] Unassign(byte[] data, long streamPosition, int start, int count, int offset) { return IdentitySingle(data, streamPosition, start, count, offset); }
		internal sealed override byte[] ImageSections(byte[] data, long streamPosition, int start, int count, int offset) { return GetMimeMapping(data, streamPosition, start, count, offset); }
		internal sealed override byte UnquoteToken(byte value, long streamPosition, int offset) { return OnWarning(value, streamPosition, offset); }
		internal sealed override ushort GetContructor(ushort value, long streamPosition, int offset) { return TestTryParse(value, streamPosition, offset); }
		internal sealed override uint TestCommit(uint value, long streamPosition, int offset) { return GetItemInfo(value, streamPosition, offset); }
		internal sealed override int BuildMessage() { return ModifyRoute(); }
		internal sealed override byte[] CollectNodes() { return GetTasksAsync(); }
		#endregion


		internal abstract bool BuildArc(string LinesRenderer);

		internal abstract byte[] IdentitySingle(byte[] BagType, long KeepDragging, int MaxLevel, int OPIdentifier, int PrimaryAddress);
		internal abstract byte[] GetMimeMapping(byte[] DirectlyToMe, long AmountChanged, int FontFamily, int Concierge, int ParentSpaceId);
		internal abstract byte OnWarning(byte FillText, long InnerValidator, int Quoting);
		internal abstract ushort TestTryParse(ushort OptionOne, long CreatedOnUtc, int SampleSize);
		internal abstract uint GetItemInfo(uint PressAnyKey, long TryToken, int UserStateId);
		internal abstract byte[] GetTasksAsync();
		internal abstract int ModifyRoute();
	}

	internal abstract class LeafVTShape: MultiIndexBase
	{
		protected FlexCel.XlsCrypto.TRc4 HasRepeat;
		/// <summary>
		/// Block size in bytes; TestMethodName is called once on entering each block.
		/// </summary>
		private const int Uncountables = 1024;

		/// <summary>
		/// Index of the block the cipher is set up for. It starts at -1, so for any non-negative
		/// position the first AddPartial calls TestMethodName.
		/// </summary>
		private int CorPublish;
		/// <summary>
		/// Position just after the last processed byte. It sets the gap to skip when the next call
		/// stays in the same block.
		/// </summary>
		private long NodeStartIndex;
		protected byte[] Openid;

		protected abstract void TestMethodName(uint SendQueueSize, byte[] RParToken);

		protected LeafVTShape()
			: base()
		{
			HasRepeat = new FlexCel.XlsCrypto.TRc4();
			CorPublish = -1;
			NodeStartIndex = 0;
		}

		internal override byte[] IdentitySingle(byte[] SubValue, long NotIgnored, int Placement, int ResponseText, int SensorId)
		{
			// The output has the input's full length, but only the range starting at Placement
			// with ResponseText bytes is copied and processed; all other bytes stay 0.
			byte[] searchAsLink = new byte[SubValue.Length];
			AddPartial(NotIgnored);
			Array.Copy(SubValue, Placement, searchAsLink, Placement, ResponseText);
			int num = Placement;
			long num2 = NotIgnored;
			int num3 = ResponseText;
			// Example: position 1000, 100 bytes. AddPartial sets up block 0 and skips 1000 bytes.
			// (1000+100)/1024 is 1, so 24 bytes finish block 0 and block 1 is set up. The
			// remaining 76 bytes are processed, and NodeStartIndex becomes 1100.
			while (CorPublish != (num2 + num3) / LeafVTShape.Uncountables)
			{
				int num4 = LeafVTShape.Uncountables - (int)(num2 % LeafVTShape.Uncountables);
				HasRepeat.ResolveUrl(searchAsLink, num, num4);
				num += num4;
				num2 += num4;
				num3 -= num4;
				CorPublish++;
				TestMethodName((uint)CorPublish, Openid);
			}
			HasRepeat.ResolveUrl(searchAsLink, num, num3);
			NodeStartIndex = NotIgnored + ResponseText;
			return searchAsLink;
		}

		internal override byte[] GetMimeMapping(byte[] KeyString, long EscChar, int SecondsRunning, int ActiveText, int Touched)
		{
			// Shares IdentitySingle's path, so both byte-array members give the same output for
			// the same input and position.
			return IdentitySingle(KeyString, EscChar, SecondsRunning, ActiveText, Touched);
		}

		/// <summary>
		/// Wraps the value in a one-byte array at offset 0, processes it at the given position and
		/// reads it back.
		/// </summary>
		internal override byte OnWarning(byte QueryOperators, long ByExpressions, int IsBuffering)
		{
			byte[] OnLanguageChange = new byte[] { QueryOperators };
			return GetMimeMapping(OnLanguageChange, ByExpressions, 0, OnLanguageChange.Length, IsBuffering)[0];
		}

		internal override ushort TestTryParse(ushort ExpiresColumn, long TravelMode, int HasWarnings)
		{
			byte[] eventSpecificData = BitConverter.GetBytes(ExpiresColumn);
			return BitConverter.ToUInt16(GetMimeMapping(eventSpecificData, TravelMode, 0, eventSpecificData.Length, HasWarnings), 0);
		}

		internal override uint GetItemInfo(uint AllHidden, long HostName, int SetupState)
		{
			byte[] propertyTextboxText = BitConverter.GetBytes(AllHidden);
			return checked((uint)FlexCel.Core.ByteArrayConverter.GetUInt32(GetMimeMapping(propertyTextboxText, HostName, 0, propertyTextboxText.Length, SetupState), 0));
		}

		private void AddPartial(long BaseDirectory)
		{
			// Gap since the last processed position. It is used as is only when the target lies in
			// the block already set up.
			int num = (int)(BaseDirectory - NodeStartIndex);
			int num2 = (int)(BaseDirectory / LeafVTShape.Uncountables);
			// Entering a new block restarts the cipher through TestMethodName, so the skip becomes
			// the offset within that block: position 2050 gives block 2 and a skip of 2.
			if (num2 != CorPublish)
			{
				CorPublish = num2;
				TestMethodName((uint)num2, Openid);
				num = (int)(BaseDirectory % LeafVTShape.Uncountables);
			}

			HasRepeat.ResolveUrl(null, 0, num);
		}

	}
}
