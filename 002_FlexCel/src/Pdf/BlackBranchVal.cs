/*
 * Keeps the PDF cross-reference data, one entry per object id, with id n stored at index n - 1.
 * Each entry is reserved as a -1 placeholder and later filled with the writer position or an
 * offset and index pair. At the end the entries are written either as a classic text table
 * (WhenTest) or as a binary cross-reference stream object (UpdateTemplate), which sizes its offset
 * field from the entries. Every reserved id must be filled before either is written, or
 * ErrInternal is thrown.
 */
using System.Collections.Generic;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	#region CrossReference

	/// <summary>
	/// Handles xRefs for a PDF document.
	/// </summary>
	internal class BlackBranchVal: Charge
	{
		private List<MvxRestClient> objects;
		private long firstEntryPos;
		internal BlackBranchVal()
		{
			objects = new List<MvxRestClient>();
		}

		/// <summary>
		/// Reserves one id; ids are 1-based, so the new count is the new id.
		/// </summary>
		internal int KeyDown6()
		{
			objects.Add(new MvxRestClient(-1));
			return objects.Count;
		}

        /// <summary>
        /// Reserves a contiguous block and returns its first id. E.g. with 3 entries, OpenWrite(2)
        /// returns 4 for ids 4 and 5; a count of zero or less reserves nothing and returns -1.
        /// </summary>
        internal int OpenWrite(int count)
        {
            if (count <= 0) return -1;
            
            int ret = objects.Count;
            for (int i = 0; i < count; i++)
            {
                objects.Add(new MvxRestClient(-1));
            }
            return ret + 1;
        }

        /// <summary>
        /// Records the writer's current position as the object's offset.
        /// </summary>
        internal void EmbedImages(int objectId, SpinLock2 w)
		{
			objects[objectId - 1] = new MvxRestClient(w.RegistrantName);
		}

		internal void MultiFileWrite(int objectId, int offset, int index)
		{
            objects[objectId - 1] = new MvxRestClient(offset, (byte)index);
		}

        #region Properties
        public long AfterMap
		{
			get {return firstEntryPos;}
		}
		
		public int CanSet
		{
			get {return objects.Count;}
		}
		#endregion Properties

		internal void WhenTest(SpinLock2 pwrt)
		{
			this.firstEntryPos = pwrt.RegistrantName;
			
			string normalEntryFormat = " 00000 n ";

			SimpleProperty.IsString(pwrt, IsExpression.EmitArrayNew(TPdfToken.XRef));
			// The subsection starts at 0 and counts the entries plus the free entry for object 0.
			SimpleProperty.IsString(pwrt, "0 " + (objects.Count + 1).ToString(System.Globalization.CultureInfo.InvariantCulture));

			int count = objects.Count;
			SimpleProperty.IsString(pwrt, "0000000000 65535 f ");

			for (int i = 0; i < count; i++)
			{
				if (objects[i].MaxQueueSize < 0) PdfMessages.ThrowException(PdfErr.ErrInternal);
				// E.g. offset 1234 is written as "0000001234 00000 n ".
				SimpleProperty.IsString(pwrt, objects[i].MaxQueueSize.ToString("0000000000", System.Globalization.CultureInfo.InvariantCulture) + normalEntryFormat);
			}
		}
		
		internal void UpdateTemplate(SpinLock2 w, bool extended, int offsetPos, int pathPos, string objAsString)
		{
			this.firstEntryPos = w.RegistrantName;

			// The stream reserves its own id so that it appears in the table it writes.
			int xrefId = KeyDown6();
			PdbLine.Exception2(this, w, xrefId);

			Printf.AsText(w);
			Printf.SetUiManager(w, TPdfToken.TypeName, TPdfToken.XRefName);

			DocFileBuilder.GetFileInfo(w, this, 1, offsetPos, pathPos, objAsString);	

			int maxLength = GetOffsetSize();

			// /W is [1 maxLength 1]: a type byte, an offset field of maxLength bytes and a
			// one-byte last field, matching the layout built by GetRawData and GetCompressedData.
			Printf.MakeShared(w, TPdfToken.WName, IsExpression.EmitArrayNew(TPdfToken.OpenArray) + "1 " + maxLength.ToString (System.Globalization.CultureInfo.InvariantCulture) + " 1" + IsExpression.EmitArrayNew(TPdfToken.CloseArray));

			byte[] data = GetXRefData(extended, maxLength);
            
			Printf.TestCase(w, TPdfToken.LengthName, data.Length);
            if (extended) MD5Hash.AsFailed(w);
		
			Printf.TestSkip(w);
			MD5Hash.IsUpperCase(w);

            // Compression is switched off while the data is written, so the bytes match the
            // /Length already written; the finally block restores the previous setting even if the
            // write throws.
            bool convert = w.InpcProperty;
			try
            {
                w.InpcProperty = false;
                w.GetRecipient(data);
            }
            finally
            {
                w.InpcProperty = convert;
            }

			MD5Hash.EnumLiftUp(w);

			PdbLine.SetShouldRaise(w);
			DocFileBuilder.DeleteJob(w, this);
		}

		/// <summary>
		/// Sizes the offset field from the last entry that is not of the second type; with no such
		/// entry it uses 2 bytes.
		/// </summary>
		private int GetOffsetSize()
		{
			for (int i = objects.Count - 1; i>=0; i--)
			{
				if (!objects[i].QuerySource) return BytesNeeded(objects[i].MaxQueueSize);
			}      
			return 2;
		}     
      
		/// <summary>
		/// E.g. 70000 needs 4 bytes; 65535 itself already takes 4 because the tests are strict.
		/// </summary>
		private int BytesNeeded(long value)
		{
			if (value < 65535) return 2;
			if (value < 4294967295) return 4;
			return 8;
		}
      
		private byte[] GetXRefData(bool extended, int maxLength)
		{
			if (extended) return GetCompressedData(maxLength);
			else return GetRawData (maxLength);
		}

		private byte[] GetRawData(int maxLength)
		{
			using (MemoryStream str = new MemoryStream())
			{
				// A full entry width of zero bytes stands for object 0 with type 0.
				for (int i = 0; i < maxLength + 2; i++) str.WriteByte(0);

				int count = objects.Count;
				for (int i = 0; i < count; i++)
				{
					if (objects[i].MaxQueueSize < 0) PdfMessages.ThrowException(PdfErr.ErrInternal);
					if (objects[i].QuerySource) str.WriteByte(2);
					else str.WriteByte (1);
					// Only the maxLength low bytes are kept, so the field width must fit every
					// written value.
					str.Write(ToBigEndian(objects[i].MaxQueueSize, maxLength), 0, maxLength);
					str.WriteByte(objects[i].AsyncMoveNext);
				}
				return str.ToArray();
			}
		}

		private byte[] GetCompressedData(int maxLength)
		{
			byte[] single = new byte[1];
			byte[] typeEntry = new byte[]{1};
			byte[] typeCompressed = new byte[]{2};

			// Same layout as GetRawData, fed through the compressor with the same start and finish
			// calls SpinLock2 uses when compression is switched on and off.
			using (Plugin objs = new Plugin())
			{
				using (MemoryStream ms = new MemoryStream())
				{
					objs.FromHex();
					int count = objects.Count;
					objs.AddToLog(new byte[maxLength + 2], 0, ms);
					for (int i = 0; i < count; i++)
					{
						if (objects[i].MaxQueueSize < 0) PdfMessages.ThrowException(PdfErr.ErrInternal);
						if (objects[i].QuerySource) objs.HandleLineEnd(typeCompressed, 0, 1, ms);
						else objs.HandleLineEnd(typeEntry, 0, 1, ms);
						objs.HandleLineEnd(ToBigEndian(objects[i].MaxQueueSize, maxLength), 0, maxLength, ms);
						single[0] = objects[i].AsyncMoveNext;
						objs.HandleLineEnd(single, 0, 1, ms);
					}
					objs.HeaderMotion(ms);
					return ms.ToArray();
				}
			}
		}

		private byte[] ToBigEndian(long value, int m)
		{
			byte[] ret = new byte[m];
			// Most significant byte first; e.g. 1234 with m = 2 gives {0x04, 0xD2}, and any higher
			// bytes are dropped.
			for (int i = 0; i < m; i++) ret[m - i - 1] = (byte) (value >> (i * 8));
			return ret;
		}

	}
	#endregion
}
