/*
 * Copies an XML fragment and swaps ids that point at embedded binary parts for numbered markers,
 * so the parts can be written again under new ids. The constructor passes the parser's fragment to
 * DoFindOne, which copies it node by node through SwitchChunk. Each id found fills one slot of
 * Subsystems. SetFileSize later writes each part, puts the new id in place of its marker, and
 * emits the final text.
 */
using System;
using System.Collections.Generic;

using System.Text;
using System.Xml;
using System.Globalization;
using System.IO;

namespace FlexCel.XlsAdapter
{

	internal class CaseExpr : DetachCommand
	{

		/// <summary>
		/// Holds the rewritten fragment with markers, or null when there was no parser; SetFileSize
		/// replaces markers in it in place.
		/// </summary>
		private string NumStloc;
		/// <summary>
		/// Entry i matches marker number i + 1; stays null when the fragment is empty or
		/// unreadable.
		/// </summary>
		private PolicyServer[] Subsystems = null;
		internal CaseExpr(IntParser ExternToken)
		{
			if (ExternToken == null) NumStloc = null;
			else NumStloc = DoFindOne(ExternToken, ExternToken.InnerRun());
		}
		/// <summary>
		/// Marker prefix; the 1-based part number is appended to it.
		/// </summary>
		private const string VstsScope = "{98B6D385-556A-493D-95BD-CEBA4CE4A6F6}";

		private void SwitchChunk(IntParser AnotherInt, XmlReader HasWarnings, XmlWriter ExtentCount, List<PolicyServer> Referrer)
		{
			switch (HasWarnings.NodeType)
			{
				case XmlNodeType.Element:
					ExtentCount.WriteStartElement(HasWarnings.Prefix, HasWarnings.LocalName, HasWarnings.NamespaceURI);
					// Only an id in the parser's FindId.ViewName namespace counts as a part
					// reference; other attributes are copied unchanged.
					string s = HasWarnings.GetAttribute("id", AnotherInt.FindId.ViewName);
					if (!string.IsNullOrEmpty(s))
					{
						string contentType;
						FlexCel.Core.SpecialPolicy policyHeaders;
						byte[] oldData = AnotherInt.GetDbMetadata(s, 0, 0, AnotherInt.FindId.ViewName, out contentType, out policyHeaders);
						// The start position is remapped through the parser before being stored
						// with the part.
						policyHeaders.StartPosition = AnotherInt.RouteInputsAre(policyHeaders.StartPosition);
						Referrer.Add(new PolicyServer(oldData, contentType, policyHeaders));
						// Referrer.Count is read after the Add, so the first part gets marker 1,
						// the second marker 2, and so on.
						WriteZero(HasWarnings, ExtentCount, Referrer.Count, AnotherInt.FindId.ViewName);
					}
					else ExtentCount.WriteAttributes(HasWarnings, true);
					// An empty element has no EndElement node, so it must be closed here or the
					// writer would nest what follows inside it.
					if (HasWarnings.IsEmptyElement)	ExtentCount.WriteEndElement();
					break;
				case System.Xml.XmlNodeType.Text:
					ExtentCount.WriteString(HasWarnings.Value);
					break;
				case System.Xml.XmlNodeType.Whitespace:
				case System.Xml.XmlNodeType.SignificantWhitespace:
					ExtentCount.WriteWhitespace(HasWarnings.Value);
					break;
				case System.Xml.XmlNodeType.CDATA:
					ExtentCount.WriteCData(HasWarnings.Value);
					break;
				case System.Xml.XmlNodeType.EntityReference:
					ExtentCount.WriteEntityRef(HasWarnings.Name);
					break;
				case System.Xml.XmlNodeType.ProcessingInstruction:
				case System.Xml.XmlNodeType.XmlDeclaration:
					ExtentCount.WriteProcessingInstruction(HasWarnings.Name, HasWarnings.Value);
					break;
				case System.Xml.XmlNodeType.DocumentType:
					ExtentCount.WriteDocType(HasWarnings.Name, HasWarnings.GetAttribute("PUBLIC"), HasWarnings.GetAttribute("SYSTEM"), HasWarnings.Value);
					break;
				case System.Xml.XmlNodeType.Comment:
					ExtentCount.WriteComment(HasWarnings.Value);
					break;
				case System.Xml.XmlNodeType.EndElement:
					ExtentCount.WriteFullEndElement();
					break;
			}
			// Every call advances the reader one node, which keeps DoFindOne's loop moving toward
			// EOF.
			HasWarnings.Read();
		}

		private void WriteZero(XmlReader Fullscreen, XmlWriter IntProperty, int SmallThumbnail, string Battery)
		{
			// Called first while positioned on the element; it moves onto the attributes, recurses
			// to copy them, then moves back so IsEmptyElement and Read act on the element.
			if (Fullscreen.NodeType == System.Xml.XmlNodeType.Element || Fullscreen.NodeType == System.Xml.XmlNodeType.XmlDeclaration)
			{
				if (Fullscreen.MoveToFirstAttribute())
				{
					WriteZero(Fullscreen, IntProperty, SmallThumbnail, Battery);
					Fullscreen.MoveToElement();
				}
				return;
			}
			do
			{
				IntProperty.WriteStartAttribute(Fullscreen.Prefix, Fullscreen.LocalName, Fullscreen.NamespaceURI);
				if (Fullscreen.NamespaceURI == Battery && Fullscreen.LocalName == "id")
				{
					// Example: with SmallThumbnail 3 the value becomes the marker prefix followed
					// by "3"; the loop below only consumes the old value.
					IntProperty.WriteString(VstsScope + SmallThumbnail.ToString());
					while (Fullscreen.ReadAttributeValue()) ;
				}
				else while (Fullscreen.ReadAttributeValue()) 
						if (Fullscreen.NodeType == XmlNodeType.EntityReference) IntProperty.WriteEntityRef(Fullscreen.Name);
						else IntProperty.WriteString(Fullscreen.Value);
				IntProperty.WriteEndAttribute();
			}
			while (Fullscreen.MoveToNextAttribute());
		}

		/// <summary>
		/// Returns the input unchanged when it is null or empty, "" when the reader yields no node,
		/// and otherwise the copied text.
		/// </summary>
		private string DoFindOne(IntParser EndRegexType, string BindByName)
		{
			List<PolicyServer> entryList = new List<PolicyServer>();
			if (string.IsNullOrEmpty(BindByName))
			{
				return BindByName;
			}
			using (StringReader readerVideoId = new StringReader(BindByName))
			{
				using (XmlReader sscReader = IntParser.AddEnvelope(readerVideoId))
				{
					using (StringWriter sw = new StringWriter(CultureInfo.InvariantCulture))
					{
						XmlWriterSettings settings = new XmlWriterSettings();
						settings.Encoding = new UTF8Encoding(false);
						settings.OmitXmlDeclaration = true;
						// Fragment conformance lets the output have several top-level nodes.
						settings.ConformanceLevel = ConformanceLevel.Fragment;
						settings.CloseOutput = false;

						using (XmlWriter prevWriter = XmlWriter.Create(sw, settings))
						{
							if (!sscReader.Read()) return "";
							do
							{
								SwitchChunk(EndRegexType, sscReader, prevWriter, entryList);
							}
							while (!sscReader.EOF);
						}
						// Assigned after the writer's using block ends, so the writer has been
						// disposed and its output is in sw before ToString reads it.
						Subsystems = entryList.ToArray();
						return sw.ToString();
					}
				}
			}
		}

		/// <summary>
		/// Base defaults; Indexed overrides both to return values given to its constructor.
		/// </summary>
		internal virtual TypeTreeNode DefineMethod()
		{
			return default(TypeTreeNode);
		}

		internal virtual string CustomProfile()
		{
			return null;
		}


		public void SetFileSize(Router3 CustomerÆøå)
		{
			if (Subsystems != null)
			{
				for (int i = 0; i < Subsystems.Length; i++)
				{
					var connAttrEndpoint = Subsystems[i];
					// A part missing any of these three values is skipped, and its marker stays in
					// the text.
					if (connAttrEndpoint.FakeDnsIpsEnv != null && connAttrEndpoint.NumBuffers.StartPosition != null && connAttrEndpoint.Midpoints != null)
					{
						string script1TMP = CustomerÆøå.RunObservable(connAttrEndpoint.NumBuffers.StartPosition);
						string s = connAttrEndpoint.NumBuffers.NoGrip;
						s = CustomerÆøå.WriteAsset(CustomerÆøå.IsFixed, script1TMP, connAttrEndpoint.NumBuffers.TwitterSearch, connAttrEndpoint.NumBuffers.MissCount, script1TMP, s);
						CustomerÆøå.WindowClosing(script1TMP, connAttrEndpoint.Midpoints, connAttrEndpoint.FakeDnsIpsEnv);
						// The closing quote is part of the match, so marker 1 cannot match the
						// start of marker 10.
						NumStloc = NumStloc.Replace(VstsScope + (i + 1).ToString() + "\"", s + "\"");
					}
				}
			}
			// Runs whether or not any parts were replaced.
			CustomerÆøå.CompleteTypes(NumStloc);
		}
	}
}
