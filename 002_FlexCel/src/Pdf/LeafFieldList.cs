/*
 * Collects objects into one PDF object stream. AddProperties records an object number at the
 * current byte count, SimpleRuleTest appends that object's bytes, and GeoSpatial writes the whole
 * stream as object ModuleRef. The header lists each number with its offset from the first recorded
 * one, and /First gives the header length. When the constructor flag is set, the header and body
 * are sent through JobStoreCMT together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class LeafFieldList : IDisposable
	{
		private readonly MemoryStream queue = new MemoryStream();
		private readonly List<InsertedNode> RestoreURIs = new List<InsertedNode>();
		/// <summary>
		/// Object number used by GeoSpatial; it starts at -1 and must be set before writing.
		/// </summary>
		public int ModuleRef;
		private readonly bool ReadonlyMask;
		private long HandleCount;

		public LeafFieldList(bool CntrFld)
		{
			ModuleRef = -1;
			ReadonlyMask = CntrFld;
		}

		public void AddProperties(int TestPostLogin)
		{
			// Call this before appending the object's bytes, since the current byte count becomes
			// its offset.
			RestoreURIs.Add(new InsertedNode(TestPostLogin, HandleCount));
		}

		public void SimpleRuleTest(byte[] GroupByAlias, int TrueStatement, int Memento)
		{
			queue.Write(GroupByAlias, TrueStatement, Memento);
			HandleCount += Memento;
		}
		public void GeoSpatial(AbstractParser writer, LayerActions xRefR)
		{
			// With no objects recorded nothing is written, not even ModuleRef's object.
			if (RestoreURIs.Count == 0) return;

			int firstOffset;
			byte[] Pairs = TriggerInvoke(out firstOffset);
			byte[] d;
			byte[] e;
			AddDeclarator(Pairs, out d, out e);

			Refund.EndBreakLease(xRefR, writer, ModuleRef);
			NamingStyle.GetPort(writer);
			NamingStyle.GetBlobStorage(writer, TPdfToken.TypeName, TPdfToken.ObjStmName);
			NamingStyle.CreateTypeface(writer, TPdfToken.LengthName, d.Length + e.Length);
			NamingStyle.CreateTypeface(writer, TPdfToken.NName, RestoreURIs.Count);
			NamingStyle.CreateTypeface(writer, TPdfToken.FirstName, firstOffset);

			if (ReadonlyMask) TwitterStream.TryReadAt(writer);
			NamingStyle.AddParameter(writer);
			TwitterStream.ExportGraph(writer);
			writer.GetPredicate(d);
			if (e.Length != 0) writer.GetPredicate(e);
			TwitterStream.SetFullName(writer);
			Refund.SpeedTest(writer);
		}

		private byte[] TriggerInvoke(out int firstOffset)
		{
			firstOffset = 0;
			using (MemoryStream result = new MemoryStream())
			{
				for (int i = 0; i < RestoreURIs.Count; i++)
				{
					// Example: objects 12 at 0 and 13 at 40 give the header 12 0 13 40 followed by
					// a space, and its 11 bytes become /First.
					byte[] line = ChaserCaughtUp.ReadPoint.GetBytes(RestoreURIs[i].PrettyBody.ToString(CultureInfo.InvariantCulture) + " " +
										   (RestoreURIs[i].TotalCommits - RestoreURIs[0].TotalCommits).ToString(CultureInfo.InvariantCulture) + " ");
					firstOffset += line.Length;
					result.Write(line, 0, line.Length);
				}
				return result.ToArray();
			}
		}

		private void AddDeclarator(byte[] Content, out byte[] CurVal, out byte[] h2)
		{
			// With the flag set, header and body are joined into one processed array and the
			// second output is empty. Otherwise they stay separate, and /Length adds both lengths.
			if (ReadonlyMask)
			{
				using (JobStoreCMT bsOut = new JobStoreCMT())
				{
					using (MemoryStream tempMs = new MemoryStream())
					{
						bsOut.AggregatePaths();
						bsOut.ToPixbuf(Content, 0, tempMs);
						bsOut.ToPixbuf(queue.ToArray(), 0, tempMs);
						bsOut.TestBlueInfo(tempMs);
						CurVal = tempMs.ToArray();
						h2 = new byte[0];
						return;
					}
				}
			}

			CurVal = Content;
			h2 = queue.ToArray();
		}

		public void Dispose()
		{
			if (queue != null) queue.Dispose();
			GC.SuppressFinalize(this);
		}

		public int SpecialFolders
		{
			get { return RestoreURIs.Count; }
		}
	}
}
