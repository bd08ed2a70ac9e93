/*
 * Captures an XML fragment from the reader and rewrites it. Every element carrying an "id"
 * attribute in the HotelTypeName.PersistLogs namespace has its referenced data loaded and that id
 * replaced by a numbered placeholder. The constructor does this at once through Create2, which
 * copies the fragment node by node with CreateTagSpans and BubbleClicked, storing the loaded items
 * in DeleteOnClose in order of appearance. GetTimeAfter later writes each stored item through the
 * BuffersCursor, swaps each placeholder for the name returned by WrapXml, and hands the final text
 * to TestAggregate.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class InputNode : PixelateData
	{
		/// <summary>
		/// Rewritten XML text holding placeholders until GetTimeAfter substitutes them; null when
		/// the constructor got a null reader.
		/// </summary>
		private string NodesToDelete;
		/// <summary>
		/// Loaded items in placeholder order: entry k belongs to the placeholder numbered k+1.
		/// </summary>
		private InstanceProxy[] DeleteOnClose;

		/// <summary>
		/// Prefix of every placeholder written into id attributes; GetTimeAfter searches for it
		/// followed by the 10-digit number.
		/// </summary>
		private const string ForceNewLine = "{98B6D385-556A-493D-95BD-CEBA4CE4A6F6}";

		internal InputNode(FileActions BufferedEvents)
		{
			if (BufferedEvents == null) { NodesToDelete = null; return; }
			NodesToDelete = Create2(BufferedEvents, BufferedEvents.WriteToTargets());
		}

        /// <summary>
        /// Copies the current reader node to the writer and then advances the reader one node,
        /// which is why Create2 simply loops until EOF. For an element, a non-empty id attribute
        /// triggers loading its data via EmitAssign.
        /// </summary>
        private void CreateTagSpans(FileActions Encyclopedia, XmlReader ZoomCollection, XmlWriter IsRoot, List<InstanceProxy> IsFlaged)
        {
			switch (ZoomCollection.NodeType)
			{
				case XmlNodeType.Element:
					IsRoot.WriteStartElement(ZoomCollection.Prefix, ZoomCollection.LocalName, ZoomCollection.NamespaceURI);
                    string AttributeValue = ZoomCollection.GetAttribute("id", Encyclopedia.HotelTypeName.PersistLogs);
                    if (!string.IsNullOrEmpty(AttributeValue))
					{
                        string ContentType;
                        MainClass ToProtect;
                        byte[] CData = Encyclopedia.EmitAssign(AttributeValue, 0, 0, Encyclopedia.HotelTypeName.PersistLogs, out ContentType, out ToProtect);

                        // ExplicitLayout is passed through MethodNameTest before the item is
                        // stored, so GetTimeAfter sees the converted value.
                        ToProtect.ExplicitLayout = Encyclopedia.MethodNameTest(ToProtect.ExplicitLayout);
						IsFlaged.Add(new InstanceProxy(CData, ContentType, ToProtect));
						// The item is added first so its placeholder number equals the new list
						// count, which makes numbering start at 1.
						BubbleClicked(ZoomCollection, IsRoot, IsFlaged.Count, Encyclopedia.HotelTypeName.PersistLogs);
					}
					else
					{
						IsRoot.WriteAttributes(ZoomCollection, true);
					}
					// An empty element produces no EndElement node, so its end tag must be written
					// here.
					if (ZoomCollection.IsEmptyElement) IsRoot.WriteEndElement();
					break;

				case XmlNodeType.Text:
					IsRoot.WriteString(ZoomCollection.Value);
					break;

				case XmlNodeType.Whitespace:
				case XmlNodeType.SignificantWhitespace:
					IsRoot.WriteWhitespace(ZoomCollection.Value);
					break;

				case XmlNodeType.CDATA:
					IsRoot.WriteCData(ZoomCollection.Value);
					break;

				case XmlNodeType.EntityReference:
					IsRoot.WriteEntityRef(ZoomCollection.Name);
					break;

				case XmlNodeType.ProcessingInstruction:
				case XmlNodeType.XmlDeclaration:
					IsRoot.WriteProcessingInstruction(ZoomCollection.Name, ZoomCollection.Value);
					break;

				case XmlNodeType.DocumentType:
					IsRoot.WriteDocType(ZoomCollection.Name, ZoomCollection.GetAttribute("PUBLIC"), ZoomCollection.GetAttribute("SYSTEM"), ZoomCollection.Value);
					break;

				case XmlNodeType.Comment:
					IsRoot.WriteComment(ZoomCollection.Value);
					break;

				case XmlNodeType.EndElement:
					IsRoot.WriteFullEndElement();
					break;

				default:
					break;
			}

			ZoomCollection.Read();
		}

		/// <summary>
		/// Writes all attributes of the current node. Called on an element, it moves to the first
		/// attribute, recurses to run the attribute loop, and moves back so the caller still sees
		/// the element.
		/// </summary>
		private void BubbleClicked(XmlReader WMajority, XmlWriter LogOnText, int IsSane, string ParentControls)
		{
			if (WMajority.NodeType == XmlNodeType.Element || WMajority.NodeType == XmlNodeType.XmlDeclaration)
			{
				if (WMajority.MoveToFirstAttribute())
				{
					BubbleClicked(WMajority, LogOnText, IsSane, ParentControls);
					WMajority.MoveToElement(); //Move back to element
				}
				return;
			}

			do
			{
				LogOnText.WriteStartAttribute(WMajority.Prefix, WMajority.LocalName, WMajority.NamespaceURI);
				if (WMajority.NamespaceURI == ParentControls &&  WMajority.LocalName == "id")
				{
					// D10 pads to a fixed width, e.g. item 3 becomes the prefix plus "0000000003",
					// so placeholder 1 is never the start of placeholder 10.
					LogOnText.WriteString(ForceNewLine  + IsSane.ToString("D10", CultureInfo.InvariantCulture)); 
					//can't use string.Empty cause the underlying stream might make it 
					//an empty node, and values would be lost.
					while (WMajority.ReadAttributeValue()){};
				}
				else
				{
					// Values are read node by node so entity references are written as references
					// rather than expanded text.
					while (WMajority.ReadAttributeValue())
					{
						if (WMajority.NodeType == XmlNodeType.EntityReference)
							LogOnText.WriteEntityRef(WMajority.Name);
						else
							LogOnText.WriteString(WMajority.Value);
					}
				}
				LogOnText.WriteEndAttribute();
			}
			while (WMajority.MoveToNextAttribute());
		}

		/// <summary>
		/// Returns the input unchanged when it is null or empty, and an empty string when the
		/// reader yields no first node; in both cases DeleteOnClose is left unset.
		/// </summary>
		private string Create2(FileActions IsDead, string LogUserName)
		{
            List<InstanceProxy> IsFlaged = new List<InstanceProxy>();
			if (string.IsNullOrEmpty(LogUserName)) return LogUserName;
			using (StringReader ComEvents = new StringReader(LogUserName))
			using (XmlReader ZoomCollection = FileActions.ReadImageFrom(ComEvents))
			using (StringWriter IsGB = new StringWriter(CultureInfo.InvariantCulture))
			{
				XmlWriterSettings IsAni = new XmlWriterSettings();
				IsAni.OmitXmlDeclaration = true;
				IsAni.ConformanceLevel = ConformanceLevel.Fragment;
				// CloseOutput false keeps the StringWriter usable, so its text can be read after
				// disposing the XmlWriter has flushed everything into it.
				IsAni.CloseOutput = false;

				using (XmlWriter IsRoot = XmlWriter.Create(IsGB, IsAni))
				{
					if (!ZoomCollection.Read()) return string.Empty;
					while (!ZoomCollection.EOF)
					{
						CreateTagSpans(IsDead, ZoomCollection, IsRoot, IsFlaged);
					}
				}
				DeleteOnClose = IsFlaged.ToArray();
				return IsGB.ToString();
			}
		}

		/// <summary>
		/// Default for subclasses: a new KeyType.
		/// </summary>
		internal virtual KeyType OnResumed()
		{
			return new KeyType();
		}

		internal virtual string CreateEdge()
		{
			return null;
		}

		/// <summary>
		/// Entries with a null MethodProps, NeverVerify or ShowHelpCmd.ExplicitLayout are skipped.
		/// For the rest, GetBaseMember derives a name from ExplicitLayout and WrapXml computes the
		/// replacement text. GetItemInfo receives the entry's data, and then the placeholder
		/// numbered IsZero+1 is replaced. TestAggregate runs even when there are no entries.
		/// </summary>
		public void GetTimeAfter(BuffersCursor BtmRightPoint)
		{
            if (DeleteOnClose != null)
            {
                for (int IsZero = 0; IsZero < DeleteOnClose.Length; IsZero++)
                {
                    InstanceProxy KoPath = DeleteOnClose[IsZero];
                    if (KoPath.MethodProps == null || KoPath.ShowHelpCmd.ExplicitLayout == null || KoPath.NeverVerify == null) continue;
                    string NamespaceURI = BtmRightPoint.GetBaseMember(KoPath.ShowHelpCmd.ExplicitLayout);

                    string LocalName = KoPath.ShowHelpCmd.Property;
                    LocalName = BtmRightPoint.WrapXml(BtmRightPoint.Confirmed, NamespaceURI, KoPath.ShowHelpCmd.Asset2, KoPath.ShowHelpCmd.PrefSize, NamespaceURI, LocalName);

                    BtmRightPoint.GetItemInfo(NamespaceURI, KoPath.NeverVerify, KoPath.MethodProps);
                    NodesToDelete = NodesToDelete.Replace(ForceNewLine + (IsZero + 1).ToString("D10", CultureInfo.InvariantCulture), LocalName);

                }

            }
            BtmRightPoint.TestAggregate(NodesToDelete);
        }
    }

}
