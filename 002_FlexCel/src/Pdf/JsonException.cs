/*
 * Collects serialized objects into one PDF object stream and writes it as a single indirect
 * object. Callers pair GetFloat, which records an object number at the current write position,
 * with FieldTests, which appends that object's bytes. AddDirectory then builds the header of
 * number and offset pairs and writes the stream dictionary, the header and the data, doing nothing
 * if no object was recorded. When linearized, the header and the data are merged into one buffer;
 * otherwise they are written one after the other.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Holds objects that are written together into a PDF object stream.
	/// </summary>
	internal class JsonException: IDisposable
	{
        #region Variables
        private MemoryStream FStreamData = new MemoryStream();
        /// <summary>
        /// One entry per recorded object: its number and the value FInsertPosition had when the
        /// entry was added.
        /// </summary>
        private List<ThingDto> FGroupNumbers = new List<ThingDto>();
        public int ObjectLock = -1;
		private readonly bool FIsLinearized;
		/// <summary>
		/// Total bytes appended by FieldTests so far, which is the offset the next recorded entry
		/// receives.
		/// </summary>
		private long FInsertPosition;
		#endregion


		/// <summary>
		/// Creates a new object stream. 
		/// </summary>
		/// <param name="islinear">Indicates if the file will be linearized. The data will be compressed if the file is linearized.</param>
		public JsonException(bool islinear)
		{
			FIsLinearized = islinear;
		}

        #region Methods
        /// <summary>
        /// Adds an entry for an object that starts at the current position of the data.
        /// </summary>
        public void GetFloat(int offset)
		{
			FGroupNumbers.Add(new ThingDto(offset, FInsertPosition));
		}

        public void FieldTests(byte[] ob, int ofs, int count)
		{
            FStreamData.Write(ob, ofs, count);
			FInsertPosition += count;
		}

		/// <summary>
		/// Builds the header as "number offset " text, with offsets relative to the first entry.
		/// Example: entries (5, 0) and (7, 120) give "5 0 7 120 ", so with single-byte characters
		/// the out count, which is the header's byte length, is 10.
		/// </summary>
		private byte[] GetOffsetTable(out int linearized1ObjectCount)
		{
			linearized1ObjectCount = 0;
			using (MemoryStream ms = new MemoryStream())
			{
                foreach (ThingDto o in FGroupNumbers)
				{
					byte[] line = ConcreteObject.DefaultCulture.GetBytes(o.EnvPrefix.ToString(CultureInfo.InvariantCulture) + " " + (o.Register - FGroupNumbers[0].Register).ToString(CultureInfo.InvariantCulture) + " ");
					linearized1ObjectCount+= line.Length;
					ms.Write(line, 0, line.Length);
				}

                return ms.ToArray();
			}
			
		}
        
        public void AddDirectory(OwinConstants pdfCode, BinderWrapper cancel)
		{
            if (FGroupNumbers.Count == 0) return;
			int linearized1ObjectCount;
			byte[] stream = GetOffsetTable(out linearized1ObjectCount);

			byte[] data;
			byte[] stream2;
			GetStreamData(stream, out data, out stream2);

            FooRegistry.ShowStats(cancel, pdfCode, ObjectLock);
			AnyActionMatch.GetLocalCount(pdfCode);
			AnyActionMatch.ScanChildren(pdfCode, TPdfToken.TypeName, TPdfToken.ObjStmName);
			// Length adds both parts, which also holds when linearized because stream2 is then
			// empty.
			AnyActionMatch.ClassNameTest(pdfCode, TPdfToken.LengthName, data.Length + stream2.Length);
			AnyActionMatch.ClassNameTest(pdfCode, TPdfToken.NName, FGroupNumbers.Count);
			// First is the header's byte length, so the first object's bytes start right after the
			// header.
			AnyActionMatch.ClassNameTest(pdfCode, TPdfToken.FirstName, linearized1ObjectCount);

			if (FIsLinearized)
				JToken.AddAfterSelf(pdfCode);

			AnyActionMatch.EndObject(pdfCode);
			JToken.RunXap(pdfCode);
			pdfCode.AddAttributes(data);
			if (stream2.Length > 0) pdfCode.AddAttributes(stream2);
			JToken.DrawText(pdfCode);
            FooRegistry.SkipsComments(pdfCode);
        }

        private void GetStreamData(byte[] stream, out byte[] contents, out byte[] source2)
        {
            // Without linearization, the header and the raw data are returned separately and
            // written as two chunks.
            if (!FIsLinearized)
            {
                contents = stream;
                source2 = FStreamData.ToArray();
                return;
            }

            // Header and data go through the same JsonSettings instance into one buffer, so
            // source2 is empty and AddDirectory writes only contents.
            using (FlexCel.Core.JsonSettings compressor = new FlexCel.Core.JsonSettings())
            using (MemoryStream comp = new MemoryStream())
            {
                {
                    compressor.OnLeave();
                    compressor.FindAllAs(stream, 0, comp);
                    compressor.FindAllAs(FStreamData.ToArray(), 0, comp);
                    compressor.SaveToMemory(comp);
                    contents = comp.ToArray();
                    source2 = new byte[0];
                }
            }
        }


		#endregion

		#region IDisposable Members

		/// <summary>
		/// Release any resource used by this object.
		/// </summary>
		public void Dispose()
		{
			if (FStreamData != null) FStreamData.Dispose();

			GC.SuppressFinalize(this);
		}
		#endregion

		#region Properties
		/// <summary>
		/// How many objects are in this object stream
		/// </summary>
		public int Levels
		{
			get
			{
				return FGroupNumbers.Count;
			}
		}
		#endregion
	}
}
