using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.IO;
using System.Diagnostics;
using System.Drawing.Imaging;
using FlexCel.Core;

#if (COCOA)
using UIImage=System.Drawing.Image;
using UITraceListener=System.Diagnostics.TraceListener;
#elif (XAMARINMAC)
using UIImage=AppKit.NSImage;
using UITraceListener=System.Diagnostics.TraceListener;
#else
using UIImage=System.Drawing.Image;
#endif

namespace FlexCel.Pdf
{
   internal class TwistEffect: IDisposable
	{
      public int PluginPostfix = -1;

      readonly bool compress;
      List<FakeProducer> entries = new List<FakeProducer>();
      MemoryStream data = new MemoryStream();
      long dataLength = 0;
      public TwistEffect(bool aCompress)
		{
         compress =  aCompress;
		}

      public void GetExactType(int objectId)
		{
         entries.Add(new FakeProducer(objectId, dataLength));
		}

      public void AddFileHandler(byte[] buffer, int offset, int count)
		{
         data.Write(buffer, offset, count);
         dataLength += count;
		}

      public void EventPublished(ValueMapping writer, MetroImage document)
		{
         if (entries.Count == 0) return;

         int headerLength;
         byte[] header = SetProcedures(out headerLength);
         byte[] part1;
         byte[] part2;
         FindFile(header, out part1, out part2);

         QueryCommand.GetString(document, writer, PluginPostfix);
         SetValueReport.Display(writer);
         SetValueReport.KeepTemp(writer, TPdfToken.TypeName, TPdfToken.ObjStmName);
            SetValueReport.GetSpanStack(writer, TPdfToken.LengthName, part1.Length + part2.Length);
            SetValueReport.GetSpanStack(writer, TPdfToken.NName, entries.Count);
         SetValueReport.GetSpanStack(writer, TPdfToken.FirstName, headerLength);

         if(compress)
         {
            ViewModel4.UpdateIndices(writer);
         }
            SetValueReport.FromEvent(writer);
         ViewModel4.ReplyUpdated(writer);
         
         writer.GetArrayRank(part1);
         if (part2.Length != 0) writer.GetArrayRank(part2);

         ViewModel4.GetILProcessor(writer);
         QueryCommand.GetUsername(writer);
		}

		private byte[] SetProcedures(out int headerLength)
		{
			headerLength = 0;
			using  (MemoryStream header = new MemoryStream())
			{
				for (int i = 0; i < entries.Count; i++)
				{
					byte[] entryBytes = DataElement.Ptable.GetBytes(entries[i].StringCache.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + (entries[i].CompletionData - entries[0].CompletionData).ToString(System.Globalization.CultureInfo.InvariantCulture) + " ");
					headerLength += entryBytes.Length;
					header.Write(entryBytes, 0, entryBytes.Length);
				}

				return header.ToArray();
			}
		}

      private void FindFile(byte[] header, out byte[] part1, out byte[] part2)
		{
			if (compress)
			{
				using (OutputCache compressor = new OutputCache())
				{
					using (MemoryStream compressed = new MemoryStream())
					{
						compressor.FindCombiner();
						compressor.ConvertToChar(header, 0, compressed);
						compressor.ConvertToChar(data.ToArray(), 0, compressed);
						compressor.ReverseString(compressed);
						part1 = compressed.ToArray();
						part2 = new byte[0];
						return;
					}
				}
			}

			part1 = header;
			part2 = data.ToArray();
		}

		public void Dispose()
		{
			if (data != null) data.Dispose();
			GC.SuppressFinalize(this);
		}

      public int Remote
      {
         get
         {
            return entries.Count;
         }
		}
	}
}
