/*
 * Gives byte and range access either to a ConnectionEx already in memory (ServiceClient true) or
 * to a Stream read through a 65536-byte window (ServiceClient false). In stream mode FixedArray is
 * the stream position where the window starts and Magenta is how many bytes it holds. Each read
 * calls AwaitResult first and then indexes the window with position - FixedArray. CryptHashData
 * must attach the stream before any stream-mode read.
 */
using System;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class LayoutRenderer
	{
		private const int SubClassMaps = 65536;

		private ConnectionEx CurrentState;
		private readonly bool ServiceClient;
		private Int64 FixedArray;
		private Int64 ManualEncoding;
		private int Magenta;
		private Stream TheHttpContext;

		public LayoutRenderer(ConnectionEx Binding)
		{
			CurrentState = Binding;
			ManualEncoding = Binding.Paintcan;
			ServiceClient = true;
			FixedArray = 0;
		}

		public LayoutRenderer()
		{
			CurrentState = new ConnectionEx(SubClassMaps);
			ServiceClient = false;
			// FixedArray 1 with an empty window makes the first access, even at position 0, load
			// the window.
			FixedArray = 1;
			Magenta = 0;
		}

		public void CryptHashData(Stream DirectionToken)
		{
			TheHttpContext = DirectionToken;
			ManualEncoding = TheHttpContext.Length;
			FixedArray = 1;
			Magenta = 0;
		}

		public Int32 FauxPrefixPath
		{
            get { return (Int32)ManualEncoding; }
		}

		public ConnectionEx RepeatCount
		{
			get
			{
				if (!ServiceClient) FlxMessages.ThrowException(FlxErr.ErrInternal);
				return CurrentState;
			}
		}

		private void AwaitResult(Int64 IsInternalCall, int IsVariadic)
		{
			// Reloads when the position lies before the window or the window holds at most
			// IsVariadic bytes from it. For example, a full window at 0 and a 10-byte request at
			// 65530 leaves 6 bytes, so it reloads at 65530. If the reloaded window is still
			// shorter than IsVariadic, such as near the end of the stream, an internal error is
			// raised.
			if (FixedArray > IsInternalCall || (Magenta - (IsInternalCall - FixedArray)) <= IsVariadic)
			{
				TheHttpContext.Seek(IsInternalCall, SeekOrigin.Begin);
				Magenta = (int)Math.Min(SubClassMaps, ManualEncoding - IsInternalCall);
				CurrentState.ItemEqual2(TheHttpContext, Magenta);
				FixedArray = IsInternalCall;
				if (IsVariadic > Magenta) FlxMessages.ThrowException(FlxErr.ErrInternal);
			}

		}

		public byte this[long IsBuffering]
		{
			get
			{
				if (!ServiceClient) AwaitResult(IsBuffering, 1);
				return CurrentState[IsBuffering-FixedArray];
			}

		}

		internal bool MakeResult(byte[] BookName)
		{
			if (!ServiceClient) AwaitResult(0, BookName.Length);
			return CurrentState.Paintcan > BookName.Length && CurrentState.EnsureValid(BookName);
		}

		internal string ParseStub(long PhotoId, int ValueInt)
		{
			if (!ServiceClient) AwaitResult(PhotoId, ValueInt);
			return CurrentState.IsUnbound((int)(PhotoId - FixedArray), ValueInt);
		}

		internal void AcceptElements(Stream StatsPeriodSec, int TimeDelta, int AllowOverflow)
		{
			TestCapacity(TimeDelta, AllowOverflow, delegate(int IsCData, int Comment) { CurrentState.PrintNode(StatsPeriodSec, IsCData, Comment); });
		}

		private void TestCapacity(int Entities, int LOGOUT, Action<int, int> BottomFrames)
		{
            int rTotal = LOGOUT;
            int cPos = Entities;
			while(rTotal > 0)
			{
                // Stream mode splits the range into window-sized pieces: 100000 bytes at 10 become
                // 65536 at 10 and 34464 at 65546.
                int curReadCount = ServiceClient ? rTotal : Math.Min(rTotal, SubClassMaps);
				if (!ServiceClient) AwaitResult(cPos, curReadCount);
				BottomFrames((int)(cPos - FixedArray), curReadCount);
				rTotal -= curReadCount;
				cPos += curReadCount;
			}
		}

		internal void NormalizeLine(ConnectionEx NewEndDate, int CornerRadius)
		{
			// The destination offset CanceledText + FixedArray - CornerRadius is the absolute
			// position minus CornerRadius, which is the number of bytes already copied.
			TestCapacity(CornerRadius, (int)NewEndDate.Paintcan, delegate(int CanceledText, int IsStartTag) { NewEndDate.ToHexString(CurrentState, CanceledText, IsStartTag, (int)(CanceledText + FixedArray - CornerRadius)); });
		}

	}
}
