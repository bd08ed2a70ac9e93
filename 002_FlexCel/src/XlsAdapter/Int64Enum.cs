/*
 * Writes metafile bytes from an array to a stream, dealing with the 22-byte Windows metafile
 * placeable header. CheckError skips that header when the array starts with its key. LookupBlock
 * can build a new header from values in the array and write it before the body.
 */
using System;
using System.IO;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region Int64Enum

	internal static class Int64Enum
	{
		internal static void CheckError(byte[] ResultPaths, System.IO.Stream MessageCounter, 
			bool TableEndpoint)
		{
			const uint WmfPlaceableKey = 0x9AC6CDD7;

			int i = 0;
			// The key is read as a uint at offset 0, and only arrays longer than 4 bytes are
			// checked.
			if (!TableEndpoint) 
				if (ResultPaths.Length >4 && (uint)FlexCel.Core.Preferences.GetUsingList(ResultPaths,0)== WmfPlaceableKey) i+=22;

			using (PInvokeInfo DebugDecorator = new PInvokeInfo())
			{
				DebugDecorator.BetterFunction(ResultPaths, i, MessageCounter);
			}
		}

		
		internal static ushort ValidateEnd(byte[] CompensationId)
		{
			ushort ret = 0;
			// The final word is left out of the XOR. For 22 bytes, the loop covers the words at
			// offsets 0 through 18.
			for (int i = 0; i < CompensationId.Length - 2; i+=2)
				ret ^= BitConverter.ToUInt16(CompensationId, i);

			return ret;
		}

		internal static void LookupBlock(byte[] VenuePage, int BaseURI, System.IO.Stream IndentLengths, bool PagePos)
		{
			const uint WmfPlaceableKey = 0x9AC6CDD7;

			if (!PagePos)
			{
				//Create placeable header
				CustomProfile2 Header = new CustomProfile2();

				Header.ByteCount = WmfPlaceableKey;
				try
				{
					// The four values are Int16 fields read at BaseURI plus 4, 8, 12 and 16.
					Header.CommitStampEnd = BitConverter.ToInt16(VenuePage,BaseURI + 4);
				}
				catch(OverflowException){Header.CommitStampEnd = 0;}
				
				try
				{
					Header.HttpBadRequest = BitConverter.ToInt16(VenuePage, BaseURI + 4 + 4);
				}
				catch(OverflowException){Header.HttpBadRequest = 0;}
				
				try
				{
					Header.Encyclopedia = BitConverter.ToInt16(VenuePage,BaseURI + 4 + 8);
				}
				catch(OverflowException){Header.Encyclopedia = 4095;}
				
				try
				{
					Header.MissingElement = BitConverter.ToInt16(VenuePage,BaseURI+4 + 12);
				}
				catch(OverflowException){Header.MissingElement = 4095;}
				
				Header.MessageHandler = 96;

				// The checksum is taken over Header.IsHoisted, the same bytes written next.
				Header.LeftExpression = ValidateEnd(Header.IsHoisted);

				//Write placeable header.
				IndentLengths.Write(Header.IsHoisted,0,Header.IsHoisted.Length);
			}

			// If the byte at BaseURI+0x20 is zero, the data goes to HasDefinition. Otherwise it is
			// copied unchanged to the end of the array.
			if (VenuePage[BaseURI + 0x20] == 0)
			{
				using (PInvokeInfo DebugDecorator = new PInvokeInfo())
				{
					DebugDecorator.HasDefinition(VenuePage, BaseURI + 0x22, IndentLengths);
				}
			}
			else
			{
				IndentLengths.Write(VenuePage, BaseURI + 0x22, VenuePage.Length - BaseURI - 0x22);
			}
		}
		

	}
	#endregion
}
