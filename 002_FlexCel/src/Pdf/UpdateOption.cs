/*
 * Builds, once and into a static field, a table of sixteen slots read from a gzip-compressed
 * embedded resource. Each slot is an int array and an AspNetResponse map, read in that order.
 * Lookups pick a slot from the BoolLiteral value plus 4 for bold and 8 for italic. Slots 6, 10 and
 * 14 are not read; they share slot 2's objects.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal static class UpdateOption
    {
        internal static int[] ModeKindTest(BoolLiteral ExceptionRef, FlexCel.Core.TUIFontStyle SqlDbType)
        {
            return LockStatement.Label1[FindModelType(ExceptionRef, SqlDbType)];
        }

        internal static AspNetResponse AssertNotNull(BoolLiteral VisualLineMode, FlexCel.Core.TUIFontStyle Studio)
        {
            return LockStatement.TableCryptoKey[FindModelType(VisualLineMode, Studio)];
        }

        /// <summary>
        /// For example, value 1 with bold and italic gives 1 + 8 + 4 = 13, and value 2 with bold
        /// gives 6, which shares slot 2. An index above 15 throws in the callers.
        /// </summary>
        private static int FindModelType(BoolLiteral SkipFrames, FlexCel.Core.TUIFontStyle IsDeferred)
        {
            int italic = ((IsDeferred & FlexCel.Core.TUIFontStyle.Italic) != 0) ? 8 : 0;
            int bold = ((IsDeferred & FlexCel.Core.TUIFontStyle.Bold) != 0) ? 4 : 0;
            return (int)SkipFrames + italic + bold;
        }

		[ExceptionJob]
        private static CheckedExpr LockStatement = FromFile();

        /// <summary>
        /// Slots are read in order and shared slots consume no data, so the stream holds 13
        /// records.
        /// </summary>
        private static CheckedExpr FromFile()
        {
            CheckedExpr Result;
			Result = new CheckedExpr();
			Result.Label1 = new int[16][];
			Result.TableCryptoKey = new AspNetResponse[Result.Label1.Length];

            using (System.IO.Stream s = new System.IO.MemoryStream(FlexCel.Resources.PdfData.StandardFontInfo))
            using (System.IO.Stream Stream = new System.IO.Compression.GZipStream(s, System.IO.Compression.CompressionMode.Decompress, true))
            {

                for (int i = 0; i < Result.Label1.Length; i++)
                {
                    switch (i)
                    {
						case 6:
						case 10:
						case 14:
							Result.Label1[i] = Result.Label1[2];
							Result.TableCryptoKey[i] = Result.TableCryptoKey[2];
							continue;
                        default:
							Result.Label1[i] = IsLink(Stream);
							Result.TableCryptoKey[i] = ShouldEndWith(Stream);
							break;
                    }
                }
            }
            return Result;
        }


        /// <summary>
        /// Reads one little-endian or native-order 32-bit value. Sh.Read repeats until the buffer
        /// is full.
        /// </summary>
        private static int FileSearch(System.IO.Stream Altitude, byte[] Points)
        {
            Sh.Read(Altitude, Points, 0, Points.Length);
			return BitConverter.ToInt32(Points, 0);
        }

        /// <summary>
        /// Reuses the caller's 4-byte buffer like FileSearch, but returns the value as unsigned.
        /// </summary>
        private static uint UpdateRules(System.IO.Stream TypeUnderTest, byte[] PreferTable)
        {
			Sh.Read(TypeUnderTest, PreferTable, 0, PreferTable.Length);
			return BitConverter.ToUInt32(PreferTable, 0);
		}

		/// <summary>
		/// Record layout: an int count, then that many pairs of an unsigned key and an int value.
		/// </summary>
		private static AspNetResponse ShouldEndWith(System.IO.Stream KeyValue)
		{
			byte[] TempArray = new byte[sizeof(int)];
			int ActionNameFormat = FileSearch(KeyValue, TempArray);
			AspNetResponse Result = new AspNetResponse();
			for (int i = 0; i < ActionNameFormat; i++)
			{
				uint uj = UpdateRules(KeyValue, TempArray);
				Result[uj] = FileSearch(KeyValue, TempArray);
			}

			return Result;
		}

        /// <summary>
        /// Record layout: an int count, then that many ints. A count of 0 gives an empty array.
        /// </summary>
        private static int[] IsLink(System.IO.Stream DataType)
        {
            byte[] TempArray = new byte[sizeof(int)];
            int ActionNameFormat = FileSearch(DataType, TempArray);
            int[] Result = new int[ActionNameFormat];

            for (int i = 0; i < ActionNameFormat; i++)
            {
                Result[i] = FileSearch(DataType, TempArray);
            }
            return Result;
        }


    }
}
