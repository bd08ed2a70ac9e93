/*
 * Captures the raw XML of an element as a string and rewrites its embedded part references. While
 * the XML is copied node by node, each element carrying an "id" attribute in the ListLock
 * namespace has its referenced part loaded into a CSharp779 entry, and the id value is replaced by
 * a marker plus the entry's one-based index. KeyDown6 later registers each stored part with the
 * target writer, swaps every marker for the name the writer returns, and emits the rewritten XML.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class ChunkedSeq : LispReader
	{
		private string MarkToDo;
		private CSharp779[] CmapIndex;

		internal ChunkedSeq(SecureData CalendarBase)
		{
			// A null source leaves the text null, and KeyDown6 then emits null.
			if (CalendarBase == null) { MarkToDo = null; return; }
			MarkToDo = ReadTestData(CalendarBase, CalendarBase.FindBlob());
		}
		/// <summary>
		/// Marker prefix; the index number follows it directly inside the id attribute.
		/// </summary>
		private const string LayoutDvorak = "{98B6D385-556A-493D-95BD-CEBA4CE4A6F6}";

		/// <summary>
		/// Copies one node to the writer and advances the reader by one node. The blob is added
		/// before its attributes are written, so the list count at that point is the one-based
		/// index placed in the marker.
		/// </summary>
		private void KeyTypeName(SecureData HasStackTrace, XmlReader CustomMapper, XmlWriter CompileUnits, List<CSharp779> ByExpressions)
		{
			switch (CustomMapper.NodeType)
			{
				case XmlNodeType.Element:
					CompileUnits.WriteStartElement(CustomMapper.Prefix, CustomMapper.LocalName, CustomMapper.NamespaceURI);
					string id = CustomMapper.GetAttribute("id", HasStackTrace.InField.ListLock);
					if (!string.IsNullOrEmpty(id))
					{
						string originalPath;
						FlexCel.Core.LeafReal80 Buffer;
						byte[] CustomElements = HasStackTrace.DefineField(id, 0, 0, HasStackTrace.InField.ListLock, out originalPath, out Buffer);
						// The stored path is passed through LoadCardJson before the entry is kept.
						Buffer.LogFilePath = HasStackTrace.LoadCardJson(Buffer.LogFilePath);
						ByExpressions.Add(new CSharp779(CustomElements, originalPath, Buffer));
						ReadFromStream(CustomMapper, CompileUnits, ByExpressions.Count, HasStackTrace.InField.ListLock);
					}
					else CompileUnits.WriteAttributes(CustomMapper, true);
					// A self-closing element has no EndElement node to follow, so it is closed
					// here.
					if (CustomMapper.IsEmptyElement) CompileUnits.WriteEndElement();
					break;
				case XmlNodeType.Text:
					CompileUnits.WriteString(CustomMapper.Value);
					break;
				case XmlNodeType.Whitespace:
				case XmlNodeType.SignificantWhitespace:
					CompileUnits.WriteWhitespace(CustomMapper.Value);
					break;
				case XmlNodeType.CDATA:
					CompileUnits.WriteCData(CustomMapper.Value);
					break;
				case XmlNodeType.EntityReference:
					CompileUnits.WriteEntityRef(CustomMapper.Name);
					break;
				case XmlNodeType.ProcessingInstruction:
				case XmlNodeType.XmlDeclaration:
					CompileUnits.WriteProcessingInstruction(CustomMapper.Name, CustomMapper.Value);
					break;
				case XmlNodeType.DocumentType:
					CompileUnits.WriteDocType(CustomMapper.Name, CustomMapper.GetAttribute("PUBLIC"), CustomMapper.GetAttribute("SYSTEM"),
						CustomMapper.Value);
					break;
				case XmlNodeType.Comment:
					CompileUnits.WriteComment(CustomMapper.Value);
					break;
				case XmlNodeType.EndElement:
					CompileUnits.WriteFullEndElement();
					break;
			}
			CustomMapper.Read();
		}

		/// <summary>
		/// On an element, moves to its first attribute, runs the attribute loop, then returns the
		/// reader to the element. Every attribute is copied, except that the "id" in the
		/// RenewalDate namespace gets the marker plus IsImported instead of its value.
		/// </summary>
		private void ReadFromStream(XmlReader AutoScroll, XmlWriter ForwardMessage, int IsImported, string RenewalDate)
		{
			if (AutoScroll.NodeType == XmlNodeType.Element || AutoScroll.NodeType == XmlNodeType.XmlDeclaration)
			{
				if (AutoScroll.MoveToFirstAttribute())
				{
					this.ReadFromStream(AutoScroll, ForwardMessage, IsImported, RenewalDate);
					AutoScroll.MoveToElement();
				}
				return;
			}

			//Attributes here.
			do
			{
				ForwardMessage.WriteStartAttribute(AutoScroll.Prefix, AutoScroll.LocalName, AutoScroll.NamespaceURI);
				if (AutoScroll.NamespaceURI == RenewalDate && AutoScroll.LocalName == "id")
				{
					ForwardMessage.WriteString(ChunkedSeq.LayoutDvorak + IsImported.ToString());
					while (AutoScroll.ReadAttributeValue());
				}
				else
				{
					while (AutoScroll.ReadAttributeValue())
					{
						if (AutoScroll.NodeType == XmlNodeType.EntityReference) ForwardMessage.WriteEntityRef(AutoScroll.Name);
						else ForwardMessage.WriteString(AutoScroll.Value);
					}
				}

				ForwardMessage.WriteEndAttribute();
			}
			while (AutoScroll.MoveToNextAttribute());
		}
		private string ReadTestData(SecureData PreProperty, string IsUnsafe)
		{
			List<CSharp779> Blobs = new List<CSharp779>();
			// For null or empty input CmapIndex stays null, so KeyDown6 registers nothing.
			if (string.IsNullOrEmpty(IsUnsafe)) return IsUnsafe;

			using (StringReader s = new StringReader(IsUnsafe))
			using (XmlReader r = SecureData.ToGdkColor(s))
			using (StringWriter sw = new StringWriter(CultureInfo.InvariantCulture))
			{
				XmlWriterSettings settings = new XmlWriterSettings();
				settings.OmitXmlDeclaration = true;
				// Fragment mode with no declaration lets the captured element be written on its
				// own.
				settings.ConformanceLevel = ConformanceLevel.Fragment;
				settings.CloseOutput = false;
				using (XmlWriter w = XmlWriter.Create(sw, settings))
				{

					// If the reader yields no node, empty text is returned and CmapIndex is not
					// set.
					if (!r.Read()) return string.Empty;

					do
					{
						KeyTypeName(PreProperty, r, w, Blobs);
					}
					while (!r.EOF);
				}
				CmapIndex = Blobs.ToArray();
				return sw.ToString();
			}
		}

		internal virtual ProjectsSample GetOverlap()
		{
			return new ProjectsSample();
		}

		internal virtual string IsNewLine()
		{
			return null;
		}

		/// <summary>
		/// Each entry with ClassSym, LogFilePath and AllKeys all non-null is registered with
		/// WriteLineImpl, and its marker is replaced by the sheet value from ConnectTo. Entries
		/// missing any of these keep their marker.
		/// </summary>
		public void KeyDown6(ModuleRefProps WriteLineImpl)
		{
			if (CmapIndex != null)
			{
				for (int i = 0; i < CmapIndex.Length; i++)
				{
					CSharp779 t = CmapIndex[i];
					if (t.ClassSym != null && t.HalfUp.LogFilePath != null && t.AllKeys != null)
					{
						string Name = WriteLineImpl.GetCreator(t.HalfUp.LogFilePath);
						string Sheet = t.HalfUp.PaymentId;
						Sheet = WriteLineImpl.ConnectTo(WriteLineImpl.WatermarkColor, Name, t.HalfUp.PartitionAt, t.HalfUp.Assocs, Name, Sheet);

						WriteLineImpl.TestOneInt32(Name, t.AllKeys, t.ClassSym);
						// Matching the closing quote keeps marker 1 from also hitting the start of
						// marker 10.
						MarkToDo = MarkToDo.Replace(ChunkedSeq.LayoutDvorak + (i + 1).ToString() + "\"", Sheet + "\"");
					}
				}
			}
			// The text is emitted even when no entries were replaced.
			WriteLineImpl.EmitArrayStore(MarkToDo);
		}
	}
}
