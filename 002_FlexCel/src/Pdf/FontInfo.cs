/*
 * Loads 16 font data sets once, from a gzip-compressed embedded resource, when EFunction is first
 * used, and looks them up by base font plus style. The lookup index adds 8 for italic and 4 for
 * bold to the base value. Slots 6, 10 and 14 reuse slot 2's data instead of reading their own.
 * Each set is an int array plus an ActionLog keyed by uint, read as length-prefixed 32-bit values
 * in machine byte order. InsertedNode pairs an object number with a byte offset.
 */
using System;
using FlexCel.Core;
using System.IO;
using System.IO.Compression;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Pdf
{
	internal static class EFunction
	{

		internal static int[] TestCanLimit(LeafOEM2 startingByte, TUIFontStyle AllowResize)
		{
			return ChunkId.ShowToDo[SleepAsync(startingByte, AllowResize)];
		}

		internal static ActionLog RemoveStart(LeafOEM2 fonts, TUIFontStyle ReportNumber)
		{
			return ChunkId.NLength[SleepAsync(fonts, ReportNumber)];
		}

		private static int SleepAsync(LeafOEM2 glyph, TUIFontStyle givenFontStyle)
		{
			// Example: base 1 with Bold and Italic gives 1 + 8 + 4 = 13. The sum must stay below
			// 16, or the array lookup throws.
			int style = (givenFontStyle & TUIFontStyle.Italic) != 0 ? 8 : 0;
			int bold = (givenFontStyle & TUIFontStyle.Bold) != 0 ? 4 : 0;
			return (int)glyph + style + bold;
		}

		private static FragmentData BindConvert()
		{
			FragmentData fd =
				   default(FragmentData);
			fd.ShowToDo = new int[16][];
			fd.NLength = new ActionLog[fd.ShowToDo.Length];

			using (Stream file = FieldBinder.NumberComplex().GetManifestResourceStream("FlexCel.Pdf.PdfStandardFontInfo.data.gz"))
				using (Stream compressed = new GZipStream(file, CompressionMode.Decompress, true))
				{
					// Records are read in index order, so the resource must store them in that
					// order with no records for slots 6, 10 and 14.
					for (int i = 0; i < fd.ShowToDo.Length; i++)
					{
						switch (i) //points to an already read font
						{
							case 2 + 4:
							case 2 + 8:
							case 2 + 8 + 4:
								fd.ShowToDo[i] = fd.ShowToDo[2];
								fd.NLength[i] = fd.NLength[2];
								continue;
						}

						fd.ShowToDo[i] = FromYaml(compressed);
						fd.NLength[i] = CheckFullName(compressed);
					}
				}

			return fd;
		}

		/// <summary>
		/// Sh.Read repeats until the buffer is full. Values are read in machine byte order.
		/// </summary>
		private static int DoRead(Stream stream, byte[] buf_4)
		{
			Sh.Read(stream, buf_4, 0, buf_4.Length);
			return BitConverter.ToInt32(buf_4, 0);
		}

		private static uint UrlEscape(Stream removeWin, byte[] buf_4)
		{
			Sh.Read(removeWin, buf_4, 0, buf_4.Length);
			return BitConverter.ToUInt32(buf_4, 0);
		}

		private static ActionLog CheckFullName(Stream value)
		{
			byte[] buf_4 = new byte[4];
			// Layout: an int count, then that many pairs of a uint key and an int value.
			int count = DoRead(value, buf_4);
			ActionLog result = new ActionLog();

			for (int i = 0; i < count; i++)
			{
				uint key = UrlEscape(value, buf_4);
				result[key] = DoRead(value, buf_4);
			}

			return result;
		}

		private static int[] FromYaml(Stream value)
		{
			byte[] buf_4 = new byte[4];
			// Layout: an int count followed by that many ints; buf_4 is reused for every read.
			int count = DoRead(value, buf_4);
			int[] result = new int[count];
			for (int i = 0; i < count; i++)
			{
				result[i] = DoRead(value, buf_4);
			}
			return result;
		}


		/// <summary>
		/// BindConvert runs during type initialization, so any exception while loading makes the
		/// first use of EFunction fail with TypeInitializationException.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields", Justification="Optimizer may use it.")]
		[SuppressMessage("Microsoft.Performance", "CA1805:DoNotInitializeUnnecessarily", Justification="Explicit init is less error prone.")]
		[ConsumerInfo]
		private static FragmentData ChunkId = BindConvert();
	}

	internal struct InsertedNode
	{
		public readonly int PrettyBody;
		public readonly long TotalCommits;

		public InsertedNode(int number, long offset)
		{
			PrettyBody = number;
			TotalCommits = offset;
		}
	}

}
