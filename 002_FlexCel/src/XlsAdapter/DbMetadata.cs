/*
 * Provides record-reading helpers. Two methods add a delta to a 16-bit field in a byte array or to
 * an int, and report an XlsErr through ReduceProduct.DoClose when the sum leaves 0 to a maximum.
 * The copy routine reads bytes across a chain of Shortie blocks joined through RemoveHandler. It
 * moves to the next block whenever the current one runs out, and when the chain ends it can ask an
 * RgbColor source for more.
 */
using FlexCel.Core;
using System;

namespace FlexCel.XlsAdapter
{
	internal static class DbMetadata
	{
		internal static void TestPublic(byte[] isHoisted, int isListening, int dispatched, int privateGetter, XlsErr childrenTokens)
		{
			int v = TraceLogWriter.OnPreRender(isHoisted, isListening) + dispatched; //value being written is the sum of the original value and the given value
			// The error gets v + 1 and the maximum + 1 as its arguments.
			if (v < 0 || v > privateGetter) ReduceProduct.DoClose(childrenTokens, new object[]{v + 1, privateGetter +1});
			TraceLogWriter.WithinPolygon(isHoisted, isListening, (ushort)v);
		}

		internal static void ParseThenBy(ref int indexCounters, int primaryKeySql, int logOnText, XlsErr tenantName)
		{
			// The sum is taken in long, so an int overflow is caught by the range check instead of
			// wrapping.
			long v = indexCounters + primaryKeySql;
			if (v < 0L || v > logOnText) ReduceProduct.DoClose(tenantName, new object[]{v + 1L, logOnText +1});
			indexCounters = (int)v;
		}


		/// <summary>
		/// Copies asserted bytes, starting at commandMode in insertMode, into sessionHandle at
		/// hostScreen. On return the ref arguments point just past the data read. A null
		/// sessionHandle only advances the position.
		/// </summary>
		internal static void AssertPoint(ref Shortie insertMode, ref int commandMode, byte[] sessionHandle, int hostScreen, int asserted, RgbColor autoCrop)
		{
			int resPos = hostScreen;
			int len = 0;

			do
			{
				len = insertMode.NamespaceURI - commandMode;
				if (len < 0) ReduceProduct.DoClose(XlsErr.ErrReadingRecord); //errReadingRecord
				// When the block is used up, reading moves to the linked block from its start. A
				// block from autoCrop must carry the same PopupSupported id, and for id 2150
				// reading starts at offset 0xE.
				if (len == 0 && asserted > 0)
				{
					commandMode = 0;
					int id = insertMode.PopupSupported;
					insertMode = (Shortie)insertMode.RemoveHandler;
					if (insertMode == null && autoCrop != null) 
					{
						insertMode = autoCrop.TestFindType();
						if (insertMode == null || id != insertMode.PopupSupported)
							ReduceProduct.DoClose(XlsErr.ErrReadingRecord); 
						if (insertMode.PopupSupported == 2150)
							commandMode = 0xE;
					}
					if (insertMode == null)
						ReduceProduct.DoClose(XlsErr.ErrReadingRecord); 
					
				}

				len = insertMode.NamespaceURI - commandMode;
				int l = Math.Min(asserted, len);
				if (sessionHandle != null) Array.Copy(insertMode.NotOverridable, commandMode, sessionHandle, resPos, l);
				commandMode += l;
				resPos += l;
				asserted -= l;
			}
			while (asserted > 0);
		}

		internal static void IoCConstruct(ref Shortie stateless, ref int viewModelType, byte[] nonceStrength)
		{
			// Fills the whole array, from index 0, using only the linked chain.
			AssertPoint(ref stateless, ref viewModelType, nonceStrength, 0, nonceStrength.Length, null);
		}

	}
}
