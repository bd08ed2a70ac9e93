/*
 * Holds an XML fragment read from a NodeData source, with each id attribute in that source's
 * default namespace replaced by a numbered marker, and later writes the fragment out with those
 * markers filled in. The constructor streams the fragment through GetYFromValue, which uses
 * CopyNode and CopyAttributes to copy each node to a writer and collects one CSharpParser per
 * marked element into _parsers. AddScriptlet turns each collected entry into text through the
 * MethodInput, puts it in place of its marker in _connector and passes the result to Receive.
 * FixSemicolon drops two specific ext entries from an extLst, and MovePrevious applies it to
 * copies.
 */
using System;
using FlexCel.Core;
using System.Xml;
using System.Globalization;
using System.IO;
using System.Collections.Generic;
using FlexCel.Report;
using FlexCel.Render;



namespace FlexCel.XlsAdapter

{
	internal class Customer: StringOperator
	{
		/// <summary>
		/// The copied fragment with markers in place of id values; null when the constructor got no
		/// source.
		/// </summary>
		private string _connector;
		#region Private Members

	

		/// <summary>
		/// One entry per marker, in marker order: entry i belongs to marker number i + 1.
		/// </summary>
		private CSharpParser[] _parsers;



		/// <summary>
		/// The marker is this fixed text, then the 1-based entry number, then __KEY_END.
		/// </summary>
		const string __KEY = "{98B6D385-556A-493D-95BD-CEBA4CE4A6F6}";
		/// <summary>
		/// The terminator keeps markers distinct: without it, replacing marker 1 would also match
		/// the start of marker 10.
		/// </summary>
		const string __KEY_END = "#";

		#endregion




		
		#region Constructors
		
		internal Customer(NodeData xml)
				{
					if (xml == null){_connector = null; return;}
			  	_connector = GetYFromValue(xml, xml.AppendCSS());
                }



		/// <summary>
		/// Writes the reader's current node to the writer and then always advances the reader one
		/// node, so the caller's loop moves forward.
		/// </summary>
		private void CopyNode(NodeData r2, XmlReader xr, XmlWriter xwOut, List<CSharpParser> tempList)
		{
			switch (xr.NodeType)
			{
				case XmlNodeType.Element:
			
					xwOut.WriteStartElement(xr.Prefix, xr.LocalName, xr.NamespaceURI);
							
					string v = xr.GetAttribute("id", r2.PreActions.DefaultFilter);
					if (!string.IsNullOrEmpty(v))
					{
                        string lookup_value;
                        FlexCel.Core.CorSymVarFlag mIdx;
                        byte[] kvLength = r2.AsInsert(v, 0, 0, r2.PreActions.DefaultFilter, out lookup_value, out mIdx);
                        mIdx.LiteralInteger = r2.TestIncLong(mIdx.LiteralInteger);

                        // The count after Add gives 1-based numbers: the first id element gets
                        // marker 1 and the second gets marker 2.
                        tempList.Add(new CSharpParser(kvLength, lookup_value, mIdx));
                        CopyAttributes(xr, xwOut, tempList.Count, r2.PreActions.DefaultFilter);
					}
					else
                        xwOut.WriteAttributes(xr, true);
					// An empty element has no separate end node, so it is closed here.
					if (xr.IsEmptyElement)
					{
						xwOut.WriteEndElement();
					}
					break;
				case XmlNodeType.Text:
					xwOut.WriteString(xr.Value);
					break;
				case XmlNodeType.Whitespace:
				case XmlNodeType.SignificantWhitespace:
					xwOut.WriteWhitespace(xr.Value);
					break;
				case XmlNodeType.CDATA:
					xwOut.WriteCData(xr.Value);
					break;
				case XmlNodeType.EntityReference:
					xwOut.WriteEntityRef(xr.Name);
					break;
				case XmlNodeType.ProcessingInstruction:
				case XmlNodeType.XmlDeclaration:
					xwOut.WriteProcessingInstruction(xr.Name, xr.Value);
					break;
				case XmlNodeType.DocumentType:
					xwOut.WriteDocType(xr.Name, xr.GetAttribute("PUBLIC"), xr.GetAttribute("SYSTEM"), xr.Value);
					break;
				case XmlNodeType.Comment:
					xwOut.WriteComment(xr.Value);
					break;
				case XmlNodeType.EndElement:
					xwOut.WriteFullEndElement();
					break;
			}
            
			xr.Read();
		}

		/// <summary>
		/// Called on an element, it moves to the first attribute, calls itself to copy them all,
		/// and then moves back to the element so CopyNode can check IsEmptyElement.
		/// </summary>
		private void CopyAttributes(XmlReader xr, XmlWriter xw, int i, string aNamespaceURI)
		{
			if (xr.NodeType == XmlNodeType.Element || xr.NodeType == XmlNodeType.XmlDeclaration)
			{
				if (xr.MoveToFirstAttribute())
				{
                    CopyAttributes(xr, xw, i, aNamespaceURI);
					xr.MoveToElement();
				}
				return;
			}

			do
			{
				xw.WriteStartAttribute(xr.Prefix, xr.LocalName, xr.NamespaceURI);

				if (xr.NamespaceURI == aNamespaceURI && xr.LocalName == "id")
				{
					// The original value is read through and thrown away, so only the marker
					// reaches the output.
					xw.WriteString(__KEY + i + __KEY_END);
					
					while (xr.ReadAttributeValue())
					{
						//Do Nothing.
					}
				}
				else
					while (xr.ReadAttributeValue())
					{
						if (xr.NodeType == XmlNodeType.EntityReference)
						{
							xw.WriteEntityRef(xr.Name);
						}
						else
						{
							xw.WriteString(xr.Value);
						}
					}
				xw.WriteEndAttribute();
			} while (xr.MoveToNextAttribute());
					
		}
			
		/// <summary>
		/// Returns the rewritten fragment and sets _parsers. For empty input, or a reader with
		/// nothing to read, _parsers stays unset.
		/// </summary>
		private string GetYFromValue(NodeData aNamespaceURI, string schema)
		{
			List<CSharpParser> list = new List<CSharpParser>();
			if (string.IsNullOrEmpty(schema)) return schema;

			StringReader sr = new StringReader(schema);
            using (XmlReader xr = NodeData.AddResumePoint(sr))
			{
				StringWriter sw = new StringWriter(CultureInfo.InvariantCulture);
				XmlWriterSettings xrs = new XmlWriterSettings();
				xrs.Encoding = new System.Text.UTF8Encoding(false);
				xrs.OmitXmlDeclaration = true;
				// Fragment conformance allows more than one top-level node and no XML declaration.
				xrs.ConformanceLevel = ConformanceLevel.Fragment;
				xrs.CloseOutput = false;
                using (XmlWriter xw = XmlWriter.Create(sw, xrs))
				{
					if (false == xr.Read()) return "";
					do
                    {
                        CopyNode(aNamespaceURI, xr, xw, list);
					} while (!xr.EOF);
				}
				_parsers = list.ToArray();
				return (sw.ToString());
			}
		}

		/// <summary>
		/// Returns the input unchanged unless it holds at least one ext with either listed uri. For
		/// example, an extLst with three ext children, one of them listed, comes back as the extLst
		/// tags around the other two. A lone listed ext comes back as an empty string.
		/// </summary>
		public static string FixSemicolon(string xml)
		{
			if (string.IsNullOrEmpty(xml)) return xml;
			bool skip = false;
			string ret = "";
			string start = "";
			string stop = "";

			string attributes = "";
			StringReader sr = new StringReader(xml);
			using (XmlReader xr = NodeData.AddResumePoint(sr))
			{
				if (!NodeData.Unprocessed(xr)) return xml;
				bool isExt = xr.LocalName == "ext";
				if (xr.LocalName != "extLst" && !isExt) return xml;
				if (!isExt)
				{
					// The extLst tag is rebuilt from its name and attributes because only its
					// children are kept.
					attributes = NodeByTotal(xr);
					if (attributes != "")
					{
						attributes = " " + attributes;
					}
                    start = "<" + xr.Name + attributes + ">";
                    stop = "</" + xr.Name + ">";
					if (!NodeData.Unprocessed(xr)) return xml;
				}

				// Stops at the end of the extLst; any child other than ext gives up and returns
				// the input.
				while (!xr.EOF && xr.LocalName != "extLst")
				{
					if (xr.LocalName == "ext")
					{
						string uri = xr.GetAttribute("uri");
						if (uri == "{C3380CC4-5D6E-409C-BE32-E72D297353CC}" ||
							uri == "{FF2B5EF4-FFF2-40B4-BE49-F238E27FC236}")
						{
							skip = true;
							xr.ReadOuterXml();
                            NodeData.CheckCharacter(xr);
						}
						else
						{
							ret += xr.ReadOuterXml();
                            NodeData.CheckCharacter(xr);
						}
					}
					else
						return xml;
				}
			}
			if (!skip) return xml;
			return start + ret + stop;
		}

        /// <summary>
        /// Joins the attributes as name="value" pairs with single spaces and leaves the reader back
        /// on the element.
        /// </summary>
        private static string NodeByTotal(XmlReader SomeOtherParam)
        {
            string AtPath = "";
            if (SomeOtherParam.HasAttributes)
            {
                while (SomeOtherParam.MoveToNextAttribute())
                {
                    if (AtPath != "") AtPath += " ";
                    AtPath = AtPath + SomeOtherParam.Name + "=\"" + SomeOtherParam.Value + "\"";
                }
            }
            SomeOtherParam.MoveToElement();
            return AtPath;
        }

		#endregion

		#region Internal Members
        internal virtual NewEvent SwapSigns()
		{
            return new NewEvent();
		}

        internal virtual string CheckVariation()
        {
            return null;
        }

		#endregion

        /// <summary>
        /// The copy from the base class gets this instance's fragment with the listed ext entries
        /// removed.
        /// </summary>
        protected override Shortie MovePrevious(MvxImageCache a)
        {
            Shortie aFormat = base.MovePrevious(a);

            ((Customer)(object)aFormat)._connector = Customer.FixSemicolon(_connector);

            return aFormat;
        }

        public void AddScriptlet(MethodInput Changeset)
        {
            if (_parsers != null)
            {
                for (int i = 0; i < _parsers.Length; i++)
                {
                    CSharpParser parser = _parsers[i];
                    // Entries lacking any of these values are skipped, and their marker stays in
                    // the text.
                    if (parser.InnerRegister != null && parser.InvocableOnly.LiteralInteger != null && parser.IsPressed != null)
                    {
                        string relId = Changeset.ResolveTypeRef(parser.InvocableOnly.LiteralInteger);
                        string code = parser.InvocableOnly.DatabaseOpener;
                        code = Changeset.EnterStopped(Changeset.RotationY, relId, parser.InvocableOnly.Incoming, parser.InvocableOnly.ThisAssembly, relId, code);

                        Changeset.SetVersionInfo(relId, parser.IsPressed, parser.InnerRegister);

                        // Marker numbers are 1-based, so entry i is matched with marker i + 1.
                        _connector = _connector.Replace(__KEY + (i + 1) + __KEY_END, code);
                    }
                }
            }
            // Called even when there are no entries, so the fragment is passed on in every case.
            Changeset.Receive(_connector);            		
        }
    }
}
