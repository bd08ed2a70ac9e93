/*
 * Buffers the bytes of several PDF objects in memory and writes them as one /ObjStm object.
 * ModuleWriter calls Static with an object number before sending that object's bytes to
 * VariadicArgs3c, so each entry pairs a number with its offset in Data. WithinCircle writes the
 * stream dictionary (N entries, First = index size), then the index of number/offset pairs and the
 * data, compressed together when Compress is set.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Globalization;

#endregion

namespace FlexCel.Pdf
{
	#region Immutable Structs

	/// <summary>
	/// KeyFilter holds the object number given to Static, and ObjectId the buffer offset where that
	/// object's bytes begin.
	/// </summary>
	internal struct HostStartMode
	{
		public readonly int KeyFilter;
		public readonly long ObjectId;

		public HostStartMode(int keyFilter, long objectId)
		{
			KeyFilter = keyFilter;
			ObjectId = objectId;
		}
	}

	#endregion

	internal class ServiceEvents :IDisposable
	{

		#region Variables
		private readonly List<HostStartMode> Entries = new List<HostStartMode>();
		private readonly System.IO.MemoryStream Data = new System.IO.MemoryStream();
		/// <summary>
		/// Reference of the stream object itself; -1 until ModuleWriter.SetMax allocates it.
		/// </summary>
		public int WordCollection;
		private readonly bool Compress;
		private long DataLength;

		#endregion

		#region Constructors

		public ServiceEvents(bool indexObjStm)
		{
			WordCollection = -1;
			Compress = indexObjStm;
		}

		#endregion

		#region Public

		public void Static(int keyFilter)
		{
			Entries.Add(new HostStartMode(keyFilter, DataLength));
		}

		public void VariadicArgs3c(byte[] buffer, int offset, int count)
		{
			Data.Write(buffer, offset, count);
			DataLength = checked(DataLength + count);
		}

		public void WithinCircle(ModuleWriter writer, ActivityDay tokens)
		{
			// An empty buffer writes nothing.
			if (Entries.Count == 0) return;
			
			int idxOffset;
			byte[] idx = BuildIndex(out idxOffset);
			byte[] head;
			byte[] endObjStm;
			GetStreamParts(idx, out head, out endObjStm);			
			
			LogRecordType.InSearch1(tokens, writer, WordCollection);
			DefaultSource.Invert(writer);
			DefaultSource.TestOneMinute(writer, TPdfToken.TypeName, TPdfToken.ObjStmName);

			// Length covers head plus tail, so it is the compressed size when Compress is set.
			DefaultSource.CloneAndSet(writer, TPdfToken.LengthName, checked(head.Length + unchecked(endObjStm.Length)));

			DefaultSource.CloneAndSet(writer, TPdfToken.NName, Entries.Count);
			DefaultSource.CloneAndSet(writer, TPdfToken.FirstName, idxOffset);
			if (Compress)
			{
				CheckIdWindow.ToMongoCommit(writer);
			}

			DefaultSource.ProcessSend(writer);

			CheckIdWindow.LastSearch2(writer);
			writer.TestSort(head);
			if (endObjStm.Length > 0) 
			{
				writer.TestSort(endObjStm);
			}
			CheckIdWindow.CreateView(writer);

			LogRecordType.TestInt64RefId(writer);
		}

		/// <summary>
		/// Offsets are relative to the first entry; e.g. entries (12, 0) and (13, 40) give "12 0 13
		/// 40 ", and indexLength is 11, which becomes First.
		/// </summary>
		private byte[] BuildIndex(out int indexLength)
		{
			indexLength = 0;
			using (var idx = new System.IO.MemoryStream())
			{
				for (int i = 0; i < Entries.Count; i++)
				{
					byte[] keyAndId = ListComparer.CntUsage.GetBytes(Entries[i].KeyFilter.ToString(CultureInfo.InvariantCulture) + " " + checked(Entries[i].ObjectId - Entries[0].ObjectId).ToString(CultureInfo.InvariantCulture) + " ");
					indexLength = checked(indexLength + unchecked(keyAndId.Length));
					idx.Write(keyAndId, 0, keyAndId.Length);
				}				
				return idx.ToArray();
			}
		}

		/// <summary>
		/// With Compress, index and data go through one PubSym32 into head and tail is empty;
		/// otherwise head is the index and tail the raw data.
		/// </summary>
		private void GetStreamParts(byte[] index, out byte[] head, out byte[] tail)
		{
			if (Compress)
			{
				using (var aesCtr = new FlexCel.Core.PubSym32())
				using (var dest = new System.IO.MemoryStream())
				{
					aesCtr.GetBookmark();

					//Write the objStm index.
					aesCtr.ShowOrFocus(index, 0, dest);

					//Write the objstm data in the same stream.
					aesCtr.ShowOrFocus(Data.ToArray(), 0, dest);

					aesCtr.DefineProxy(dest);
					head = dest.ToArray();
					tail= FlexCel.Core.ValidateResult.GetStringIndex<byte>();
					return;
				}
			}

			head = index;
			tail = Data.ToArray();
		}

		#endregion

		#region IDisposable
		public void Dispose()
		{
			if (Data != null) Data.Dispose();
			GC.SuppressFinalize(this);
		}
		#endregion

		#region Properties
		public int MyName
		{
			get
			{
				return Entries.Count;
			}
		}

		#endregion
	}
}
