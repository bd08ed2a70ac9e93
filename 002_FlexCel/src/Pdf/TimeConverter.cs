/*
 * Collects PDF objects into one object stream. Object bytes arrive through TestInnerEnum into a
 * memory buffer with a running byte count. CombineRights records each object number with that
 * count. CreateBindings then writes the stream object: an index header of number/offset pairs
 * followed by the buffered bytes. LiteralDate holds the stream's own object number, set by the
 * writer before the stream is written.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class TimeConverter : IDisposable
	{
		public int LiteralDate;
		private readonly MemoryStream RcMonitor = new MemoryStream();
		private readonly List<SessionMock> JobtypeField = new List<SessionMock>();
		private readonly bool BufferIndex;
		/// <summary>
		/// Bytes buffered so far, which is the offset the next CombineRights records, so
		/// CombineRights must run before that object's bytes are written.
		/// </summary>
		private long InProcAdapter;
		public TimeConverter(bool Dropped)
		{
			LiteralDate = -1; //can't use zero, because some and PDF/A forbid obj 0.
			BufferIndex = Dropped;
		}

		public void CombineRights(int LogPath)
		{
			JobtypeField.Add(new SessionMock(LogPath, InProcAdapter)); 
		}

		public void TestInnerEnum(byte[] BaseIdentifier, int Mention, int FileSize)
		{
			RcMonitor.Write(BaseIdentifier, Mention, FileSize); 
			InProcAdapter += FileSize;
		}

		public void CreateBindings(ComponentDTO RequestTracing, CatchClause InstanceType)
		{
			if (JobtypeField.Count == 0) return; //nothing to insert.

			int first;
			byte[] EndTag = Forward4(out first);
			byte[] TravelMode;
			byte[] BuildOutReport;
			TestInt32(EndTag, out TravelMode, out BuildOutReport);

			GeneralDTO.Test0x0x0(InstanceType, RequestTracing, LiteralDate);

			AQueryClause.RegisterLocal(RequestTracing);
			AQueryClause.IsComAttribute(RequestTracing, TPdfToken.TypeName, TPdfToken.ObjStmName);
			AQueryClause.TryGetIndex(RequestTracing, TPdfToken.LengthName, TravelMode.Length + BuildOutReport.Length);
			AQueryClause.TryGetIndex(RequestTracing, TPdfToken.NName, JobtypeField.Count);  /*<</ /N 5*/
			// First is the header length, where the object data begins: objects 5 at 0 and 6 at
			// 120 give "5 0 6 120 ", so 10.
			AQueryClause.TryGetIndex(RequestTracing, TPdfToken.FirstName, first);
			if (BufferIndex) AuthModule.LineUp2(RequestTracing);

			AQueryClause.FindMembers(RequestTracing);

			AuthModule.InvokeCallback(RequestTracing); //stream
			RequestTracing.FindTreeNode(TravelMode);
			if (BuildOutReport.Length > 0) RequestTracing.FindTreeNode(BuildOutReport);

			AuthModule.AddBlockMap(RequestTracing);
            GeneralDTO.CreatePointer(RequestTracing);
		}


		/// <summary>
		/// Returns the PDF syntax for the int array
		/// </summary>
		private byte[] Forward4(out int NonSerialized)
		{
			NonSerialized = 0;
			using (MemoryStream ms = new MemoryStream())
			{
				for (int i = 0; i < JobtypeField.Count; i++)
				{
					// Offsets are relative to the first recorded object, so the first offset is
					// always 0.
					byte[] newData = SeatsReserved.TestFileInput.GetBytes(JobtypeField[i].MonitorExit.ToString(CultureInfo.InvariantCulture) + " " + (JobtypeField[i].Hash2 - JobtypeField[0].Hash2).ToString(CultureInfo.InvariantCulture) + " ");
					NonSerialized += newData.Length;
					ms.Write(newData, 0, newData.Length);
				}


				return ms.ToArray();
			}
		}

		private void TestInt32(byte[] SegmentsCount, out byte[] EndTag, out byte[] TravelMode)
		{
			// When compressing, header and body go into one array and the second is empty;
			// otherwise they stay separate.
			if (BufferIndex)
			{
				//Prepares and compresses the buffer.
				using (SqlQuery br = new SqlQuery())
				using (MemoryStream ms2 = new MemoryStream())
				{
					br.Parenthesized();
					//copy text.
					br.CopyStream(SegmentsCount, 0, ms2);

					//Copy buffer.
					br.CopyStream(RcMonitor.ToArray(), 0, ms2);
					br.GetInterfaces(ms2);

					EndTag = ms2.ToArray();
					TravelMode = new byte[0];
					return;
				}

			}

			EndTag = SegmentsCount;
			TravelMode = RcMonitor.ToArray();
		}

		public void Dispose()
		{
			if (RcMonitor != null) RcMonitor.Dispose();
			GC.SuppressFinalize(this);
		}


		public int WatermarkColor
		{
			get
			{
				// ComponentDTO starts a new object stream once this passes 90.
				return JobtypeField.Count; 
			}
		}
	}
}
