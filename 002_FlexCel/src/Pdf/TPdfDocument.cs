/*
 * Writes PDF graphics-state references and objects, and stores and reads large byte buffers.
 * YieldBreak first writes a reference into a content stream, taking an object number from the
 * cross-reference helper on first use. It later writes that object and, when it has content, a
 * form XObject used as a luminosity soft mask. Several small records sort by a single key.
 * VisualLineText keeps a buffer of any length as 65536-byte chunks. AlphaFunction reads bytes and
 * big-endian UTF-16 strings either from such a buffer held in memory or from a stream through one
 * reloadable 65536-byte window.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using System.Reflection;
using FlexCel.Core;
using System.Xml.Serialization;



#pragma warning disable 3021 //Does not need CLSCompliant attribute.
#pragma warning disable 1591 //Missing XML comment for publicly visible type or member

namespace FlexCel.Pdf
{
	#region PdfPages
	internal partial class YieldBreak: IComparable
	{
		private readonly int PageNumber;
		/// <summary>
		/// Zero until UpsertMany first needs it; from then on it holds the object number that
		/// DoReplace writes.
		/// </summary>
		private int ObjectIndex;
		
		private ReliefData AData;
		private readonly string DestDataString;
		/// <summary>
		/// Set by DoReplace only when TrueExpr is present and then read by CheckForEvent, so
		/// CheckForEvent depends on DoReplace running first.
		/// </summary>
		private int ParentIndex;
		/// <summary>
		/// Written divided by 255, so 0 gives 0 and 255 gives 1; also the first sort key.
		/// </summary>
		private readonly int FileOffset;
		private readonly TPdfToken ADest;

		public YieldBreak(int pageNumber, int fileOffset, TPdfToken aDest, ReliefData adata, string destDataString)
		{
			PageNumber = pageNumber;
			FileOffset = fileOffset;
			ADest = aDest;
			AData = adata;
			DestDataString = destDataString;
		}

		/// <summary>
		/// Emits KbAnswer and the gs operator without reserving any object.
		/// </summary>
		public void SkipNSessions(AddNoiseEffect PdfStream)
		{
			DatabaseSchema.TestRgba(PdfStream, KbAnswer + " " + SizeOf.CreateMiniNode(TPdfToken.Commandgs));
		}

		/// <summary>
		/// Writes KbAnswer and an indirect reference; the number is drawn from xRef only the first
		/// time, so repeated calls reuse one object number.
		/// </summary>
		public void UpsertMany(AddNoiseEffect PdfStream, StringPair xRef)
		{
			DatabaseSchema.IsJsonType(PdfStream, KbAnswer + " ");
			if (ObjectIndex <= 0)
			{
				ObjectIndex = xRef.ConvertTime();
			}
			MvxTraceLevel.GetMember(PdfStream, ObjectIndex);
		}

		/// <summary>
		/// Writes the object reserved by UpsertMany, so UpsertMany must have run first. The object
		/// is a dictionary typed ExtGState whose ADest entry is FileOffset / 255. When TrueExpr is
		/// set, it also reserves ParentIndex and nests an SMask dictionary that points G at it.
		/// After closing the object it writes that form through CheckForEvent.
		/// </summary>
		public void DoReplace(AddNoiseEffect PdfStream, StringPair xRef)
		{
			MvxTraceLevel.FindAnyProject(xRef, PdfStream, ObjectIndex);
			ForceParse.SetVisible(PdfStream);
			ForceParse.MarkAsInvalid(PdfStream, TPdfToken.TypeName, TPdfToken.ExtGStateName);
			ForceParse.IsNumericType(PdfStream, ADest, EventModel.UsingNamespace(FileOffset / 255d));
			if (AData.TrueExpr != null)
			{
				ParentIndex = xRef.ConvertTime();
				DatabaseSchema.TestRgba(PdfStream, SizeOf.CreateMiniNode(TPdfToken.SMaskName));
				ForceParse.SetVisible(PdfStream);
				ForceParse.MarkAsInvalid(PdfStream, TPdfToken.TypeName, TPdfToken.MaskName);
				ForceParse.MarkAsInvalid(PdfStream, TPdfToken.SName, TPdfToken.LuminosityName);
				DatabaseSchema.IsJsonType(PdfStream, SizeOf.CreateMiniNode(TPdfToken.GName) + " ");
				MvxTraceLevel.GetMember(PdfStream, ParentIndex);
				ForceParse.GetTargetName(PdfStream);
			}
			// Pairs with the first SetVisible and closes the outer dictionary; the call inside the
			// block closes the nested SMask dictionary.
			ForceParse.GetTargetName(PdfStream);
			MvxTraceLevel.TestDivideInt(PdfStream);
			if (AData.TrueExpr != null)
			{
				CheckForEvent(PdfStream, xRef);
			}
		}

		/// <summary>
		/// Writes object ParentIndex as a form XObject. Length is TrueExpr.Length and BBox is
		/// DestDataString as given. It adds a DeviceGray transparency Group, optional Resources,
		/// then TrueExpr as the stream body. Called before DoReplace, ParentIndex would still be 0.
		/// </summary>
		public void CheckForEvent(AddNoiseEffect PdfStream, StringPair xRef)
		{
			MvxTraceLevel.FindAnyProject(xRef, PdfStream, ParentIndex);
			ForceParse.SetVisible(PdfStream);
			ForceParse.IsMetastream(PdfStream, TPdfToken.LengthName, AData.TrueExpr.Length);
			ForceParse.MarkAsInvalid(PdfStream, TPdfToken.TypeName, TPdfToken.XObjectName);
			ForceParse.MarkAsInvalid(PdfStream, TPdfToken.SubtypeName, TPdfToken.FormName);
			ForceParse.IsNumericType(PdfStream, TPdfToken.BBoxName, DestDataString);
			DatabaseSchema.TestRgba(PdfStream, SizeOf.CreateMiniNode(TPdfToken.GroupName));
			ForceParse.SetVisible(PdfStream);
			ForceParse.MarkAsInvalid(PdfStream, TPdfToken.CSName, TPdfToken.DeviceGrayName);
			ForceParse.MarkAsInvalid(PdfStream, TPdfToken.SName, TPdfToken.TransparencyName);
			ForceParse.GetTargetName(PdfStream);
			if (AData.Principal != null)
			{
				DatabaseSchema.TestRgba(PdfStream, SizeOf.CreateMiniNode(TPdfToken.ResourcesName));
				ForceParse.SetVisible(PdfStream);
				// Principal receives the same stream and xRef, and the string it returns is
				// written inside the Resources dictionary.
				DatabaseSchema.IsJsonType(PdfStream, AData.Principal(PdfStream, xRef));
				ForceParse.GetTargetName(PdfStream);
			}
			ForceParse.GetTargetName(PdfStream);
			Parsers.ValidateTypes(PdfStream);
			DatabaseSchema.IsJsonType(PdfStream, AData.TrueExpr);
			Parsers.StartRPC(PdfStream);
			MvxTraceLevel.TestDivideInt(PdfStream);
		}
			
		#region IComparable Members
		/// <summary>
		/// Orders by FileOffset, then ADest, then TrueExpr, then the bounding box compared ordinally. Anything that is not
		/// a YieldBreak, including null, sorts before.
		/// </summary>
		public int CompareTo(object obj)
		{
			YieldBreak tn = obj as YieldBreak;
			if (tn == null) return -1;

			// ObjectIndex, ParentIndex and PageNumber play no part, so entries with equal content
			// compare as 0 whatever their object numbers.
			int res = FileOffset.CompareTo(tn.FileOffset);
			if(res != 0) return res;

			res = ADest.CompareTo(tn.ADest);
			if(res != 0) return res;

			// string.Compare places a null TrueExpr before any non-null one.
			res = string.Compare(AData.TrueExpr, tn.AData.TrueExpr, StringComparison.Ordinal);
			if(res != 0) return res;

			return  string.Compare(DestDataString, tn.DestDataString, StringComparison.Ordinal);

		}
		#endregion
	}
	#endregion

	#region PdfObjectStreams
	internal struct ScrollBox
	{
		public string[] MatchRegex;
		public int Launched;

		public ScrollBox(string[] entry, int streamOffset)
		{
			MatchRegex = entry;
			Launched = streamOffset;
		}

		/// <summary>
		/// Maps font flag bits to a style; 262208 (262144 + 64) yields Bold | Italic, and 0 yields
		/// Regular.
		/// </summary>
		internal static TUIFontStyle GetNegotiator(int type)
		{
			TUIFontStyle ff = TUIFontStyle.Regular;
			if ((type & 262144) != 0) ff |= TUIFontStyle.Bold; //ForceBold flag
			if ((type & 64) != 0) ff |= TUIFontStyle.Italic; //Italic flag
			return ff;
		}


	}
	
	internal class PortsHelper: IComparable
	{
		internal int Operator;
		internal int MainWindow;

		internal PortsHelper(int objectNumber, int value)
		{
			Operator = objectNumber;
			MainWindow = value;
		}

		#region IComparable Members

		/// <summary>
		/// Orders by Operator alone; MainWindow does not affect order, and null or another type
		/// returns -1.
		/// </summary>
		public int CompareTo(object obj)
		{
			PortsHelper pp = obj as PortsHelper  ;
			if (pp == null) return -1;
			
			return Operator.CompareTo(pp.Operator);
		}

		#endregion

	}
	
	internal struct BsonJavaScript
	{
		internal uint Unsubscribed;
		internal uint AndHasValue;

		internal BsonJavaScript(uint first, uint second)
		{
			Unsubscribed = first;
			AndHasValue = second;
		}
	}
	internal class HttpEntity : IComparable
	{
		internal uint NumLdloca;
		internal uint BoundingBox;
		internal uint OauthVersion;
		internal uint PipeBusy;
		internal uint EventsCreate;

		internal HttpEntity(uint value1, uint sortKey, uint value3, uint value4, uint value5)
		{
			NumLdloca = value1;
			BoundingBox = sortKey;
			OauthVersion = value3;
			PipeBusy = value4;
			EventsCreate = value5;
		}

		#region IComparable Members

		/// <summary>
		/// Only BoundingBox, the second constructor argument, decides order; the other four values
		/// play no part in sorting.
		/// </summary>
		public int CompareTo(object obj)
		{
			HttpEntity se = obj as HttpEntity;
			if (se == null) return -1;

			return BoundingBox.CompareTo(se.BoundingBox);
		}

		#endregion
	}
	
	internal sealed class SourceValue: Dictionary<string, BsonJavaScript>
	{
		public SourceValue():base() {}
	}
	
	internal sealed class NestedSource: Dictionary<int, int>
	{
		internal NestedSource(int capacity) : base(capacity)
		{
		}
	}

	internal sealed class ServiceFactory: Dictionary<uint, int>
	{
	}
	#endregion

	#region PdfDocument
	internal struct CompilerAssign
	{
		internal int IntProperty1;
		internal int LoopSym;
		internal int DecodeOnceOnly;
		internal int SessionAware;

		internal CompilerAssign(int value1, int value2, int value3, int value4)
		{
			IntProperty1 = value1;
			DecodeOnceOnly = value3;
			LoopSym = value2;
			SessionAware = value4;
		}

		/// <summary>
		/// Rescales each value to 1000 units per factor and joins them with spaces in invariant
		/// culture. The cast truncates toward zero, so with factor 2048, 1023 gives 499 and -1023
		/// gives -499.
		/// </summary>
		internal string ValidateOutput(int factor)
		{
			return ((int)(IntProperty1 * 1000.0 / factor)).ToString(CultureInfo.InvariantCulture) + " " + ((int)(LoopSym * 1000.0 / factor)).ToString(CultureInfo.InvariantCulture)
				+ " " + ((int)(DecodeOnceOnly * 1000.0 / factor)).ToString(CultureInfo.InvariantCulture) + " " + ((int)(SessionAware * 1000.0 / factor)).ToString(CultureInfo.InvariantCulture);

		}
	}

	#endregion

	#region StoreFactory
	/// <summary>
	/// Splits storage into chunks of Escalate bytes so no single array holds the whole length;
	/// every chunk but the last is full.
	/// </summary>
	internal struct VisualLineText
	{
		public const int Escalate = 65536;
		private readonly int length;
		private readonly byte[][] buf;

		public VisualLineText(int initialLength)
		{
			length = initialLength;
			buf = new byte[ChildQuery(initialLength)][];
			for (int i = 0; i < buf.Length - 1; i++)
				buf[i] = new byte[Escalate];
			// The last chunk holds the remainder, 1 to 65536 bytes. 65537 gives one full chunk
			// plus a 1-byte chunk, and length 0 gives a single empty chunk.
			buf[buf.Length - 1] = new byte[(initialLength - 1) % Escalate + 1];
		}

		public VisualLineText(byte[] array) : this(array.Length)
		{
			for (int i = 0; i < buf.Length - 1; i++)
				Array.Copy(array, Escalate * i, buf[i], 0, Escalate);

			Array.Copy(array, Escalate * (buf.Length - 1), buf[buf.Length - 1], 0, buf[buf.Length - 1].Length);
		}

		/// <summary>
		/// Chunk count rounded up: (65537 - 1) / 65536 + 1 = 2.
		/// </summary>
		private static int ChildQuery(int totalLength)
		{
			return (totalLength - 1) / Escalate + 1;
		}

		public long Component1
		{
			get {return length;}
		}

		public byte this[long i]
		{
			get
			{
				return buf[i / Escalate][i % Escalate];
			}
		}

		/// <summary>
		/// Fills only the first chunk, so count must not exceed its length; AlphaFunction uses this
		/// with a single-chunk 65536-byte buffer.
		/// </summary>
		internal void ParseBool(Stream source, int count)
		{
			HostControl.GetLCID(source, buf[0], 0, count);
		}

		internal bool ProcessWrite(byte[] expected)
		{
			return ExecuteMethod.AppendChange(expected, buf[0], 0);
		}
		
		/// <summary>
		/// Decodes count bytes at index as big-endian UTF-16. A run inside one chunk is decoded in
		/// place. A run crossing a boundary, such as index 65534 with count 4, is first gathered
		/// into a temporary array.
		/// </summary>
		public string TestNotNull(int index, int count)
		{
			int ind = index / Escalate;
			int localIndex = index % Escalate;

			if (localIndex + count <= buf[ind].Length)
			{
				return Encoding.BigEndianUnicode.GetString(buf[ind], localIndex, count);
			}
			else
			{
				byte[] ba = new byte[count];
				Read(ba, index, 0, count);
				return Encoding.BigEndianUnicode.GetString(ba, 0, ba.Length);
			}
		}

		private void Read(byte[] buffer, int arrayIndex, int offset, int count)
		{
			ForEachPart(arrayIndex, count, delegate(byte[] ba, int index, int off, int c)
			{
				Array.Copy(ba, index, buffer, offset + off, c);
			}
				);
		}

		/// <summary>
		/// Fills this buffer from position 0 with count bytes of source starting at sourceIndex;
		/// off keeps both sides aligned across chunk boundaries.
		/// </summary>
		internal void AddSetting(VisualLineText source, int sourceIndex, int count)
		{
			ForEachPart(0, count, delegate(byte[] ba, int index, int off, int c)
			{
				source.Read(ba, sourceIndex + off, index, c);
			}
				);
		}

		internal void MakeMethod(Stream Stream, int arrayIndex, int count)
		{
			ForEachPart(arrayIndex, count, delegate(byte[] ba, int index, int off, int c)
			{
				HostControl.GetLCID(Stream, ba, index, c);
			}
				);
		}

		internal void RemoveSegment(Stream Stream, int arrayIndex, int count)
		{
			ForEachPart(arrayIndex, count, delegate(byte[] ba, int index, int off, int c)
			{
				Stream.Write(ba, index, c);
			}
				);
		}
		/// <summary>
		/// Walks a run that may cross chunks, passing the chunk, the start inside it, the offset
		/// reached in the run and the piece length. For arrayIndex 65530 and count 10, the calls
		/// are (chunk 0, 65530, 0, 6) then (chunk 1, 0, 6, 4).
		/// </summary>
		private void ForEachPart(int arrayIndex, int count, Action<byte[], int, int, int> funcName)
		{
			int c = count;
			int ind = arrayIndex / Escalate;
			arrayIndex = arrayIndex % Escalate;

			int sourceArrayIndex = 0;
			while (c > 0)
			{

				int canCopy = Math.Min(c, buf[ind].Length - arrayIndex);
				funcName(buf[ind], arrayIndex, sourceArrayIndex, canCopy);

				sourceArrayIndex += canCopy;
				arrayIndex = 0;
				ind++;
				c -= canCopy;
			}
		}

		internal void FindTypeMember(Action<byte[]> func2)
		{
			for (int i = 0; i < buf.Length; i++)
			func2(buf[i]);
		}
	}
	#endregion

	#region StoreManager
	/// <summary>
	/// Reads from a whole VisualLineText in memory or from a stream through a one-chunk window.
	/// offset is the absolute position of the window's first byte, and count is how many of its
	/// bytes are valid.
	/// </summary>
	internal class AlphaFunction
	{
		private const int MaxSize = VisualLineText.Escalate;
		private VisualLineText b;
		private readonly bool inMemory;
		private long offset;
		private  long size;
		private int count;
		private  Stream sr;

		public AlphaFunction(VisualLineText b)
		{
			this.b = b;
			size = b.Component1;
			inMemory = true;
			offset = 0;
		}

		/// <summary>
		/// offset 1 with count 0 marks the window empty, so the first Request reloads whatever
		/// position is asked for. CreateBehavior must supply the stream before any read.
		/// </summary>
		public AlphaFunction()
		{
			b = new VisualLineText(MaxSize);
			inMemory = false;
			offset = 1;
			count = 0;
		}

		/// <summary>
		/// Resets the window so bytes loaded from an earlier stream are not reused.
		/// </summary>
		public void CreateBehavior(Stream sr)
		{
			this.sr = sr;
			size = sr.Length;
			offset = 1;
			count = 0;
		}

		public int TypeParsers
		{
			get {return (int)size;}
		}

		/// <summary>
		/// Only the in-memory form holds all data in b; in stream mode b is just the window, so
		/// access throws.
		/// </summary>
		public VisualLineText IsBsonDateTime
		{
			get
			{
				if (!inMemory)
				{
					FlxMessages.ThrowException(FlxErr.ErrInternal);
				}
				return b;
			}
		}

		/// <summary>
		/// Reloads from position when it lies before the window, or when the bytes left from
		/// position to the window end are no more than count. A window at 0 holding 65536 bytes,
		/// asked for 10 bytes at 65530, has 6 left and reloads from 65530. It throws if count still
		/// exceeds what could be loaded near the stream end.
		/// </summary>
		private void Request(long position, int count)
		{
			if (offset > position || 
				(this.count - (position - offset) <= count))
			{
				sr.Seek(position, SeekOrigin.Begin);
				this.count = (int)Math.Min(MaxSize, size - position);
				b.ParseBool(sr, this.count);
				offset = position;
				if (count > this.count) FlxMessages.ThrowException(FlxErr.ErrInternal);
			}
		}

		public byte this[long i]
		{
			get
			{
				if (!inMemory)
				{
					Request(i, 1);
				}
				// Subtracting offset turns the absolute position into a window index; in memory
				// offset stays 0.
				return b[i - offset];
			}
		}

		internal bool Example2(byte[] expected)
		{
			if (!inMemory)
			{
				Request(0, expected.Length);
			}
			// In stream mode b.Component1 is the window size, 65536, not the stream length.
			return b.Component1 > expected.Length && b.ProcessWrite(expected);
		}

		internal string AsNumberValue(long index, int count)
		{
			if (!inMemory)
			{
				Request(index, count);
			}
			return b.TestNotNull((int)(index - offset), count);
		}

		internal void ToBytes(Stream write, int index, int count)
		{
			ForEachBlock(index, count, delegate(int index2, int size)
				{
					b.RemoveSegment(write, index2, size);
				});
		}
		/// <summary>
		/// In memory the range goes to action in one call. In stream mode it is split into slices
		/// of at most 65536 bytes, each loaded by Request first. A slice past the stream end makes
		/// Request throw.
		/// </summary>
		private void ForEachBlock(int index, int size, Action<int, int> action)
		{
			long off = index;
			int sz = size;
			while (sz > 0)
			{
				int csize = inMemory ? sz : Math.Min(sz, MaxSize);
				if (!inMemory)
				{
					Request(off, csize);
				}
				action((int)(off - offset), csize);
				sz -= csize;
				off += csize;
			}
		}
		/// <summary>
		/// Copies nb.Component1 bytes from absolute position iOffset into nb, one MemoryStream per
		/// block. index + offset - iOffset converts the window index into a position within nb. nb
		/// is passed by value, but its chunk arrays are shared, so the caller sees the data.
		/// </summary>
		internal void VisitUnary(VisualLineText nb, int iOffset)
		{
			ForEachBlock(iOffset, (int)nb.Component1, delegate(int index, int size)
				{
					using (MemoryStream ms = new MemoryStream(size))
					{
						b.RemoveSegment(ms, index, size);
						ms.Position = 0;
						nb.MakeMethod(ms, (int)(index + offset - iOffset), size);
					}
				});
		}
	}
	#endregion
}
