/*
 * Copies an XML fragment taken from the reading context and pulls out each resource referenced by
 * an id attribute in the context's GraphBaseUrl namespace. The constructor runs Expand, which
 * streams the fragment node by node through CopyNode. Along the way it stores each resource's
 * bytes in resources and puts a numbered placeholder in place of its id. PagedQuery comes later:
 * it saves each resource through the writer, swaps its placeholder for the new relationship id and
 * emits the text. Shoppers reads and writes color attributes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using System.Globalization;
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{

	internal class XmlBamlReader: MockGetRequest
	{
		/// <summary>
		/// Holds the rewritten fragment text, or null when the reader was built without a context.
		/// </summary>
		private string extension;
		/// <summary>
		/// Resources in placeholder order, so entry i belongs to placeholder i+1; null when Expand
		/// returned early.
		/// </summary>
		Department[] resources;
		private const string IdPlaceholder = "{98B6D385-556A-493D-95BD-CEBA4CE4A6F6}"; //Does not contain any characters that would be escaped.


		internal XmlBamlReader(TXlsxValueAxis context)
		{
			if (context == null)
			{ extension =  null; return; }

			extension = Expand(context, context.GetActionGroup());
		}

		/// <summary>
		/// The trailing brace keeps numbers apart: placeholder 1 ends in "1}", which is not found
		/// inside placeholder 10's "10}".
		/// </summary>
		private static string Placeholder(int index)
		{
			return IdPlaceholder + index.ToString(CultureInfo.InvariantCulture) + "}";
		}

		private void CopyNode(TXlsxValueAxis context, XmlReader reader, XmlWriter writer, List<Department> resourceList)
		{
			switch (reader.NodeType)
			{
				case XmlNodeType.Element:
					writer.WriteStartElement(reader.Prefix, reader.LocalName, reader.NamespaceURI);
					string settings = reader.GetAttribute("id", context.Asset2.GraphBaseUrl);
					if (!string.IsNullOrEmpty(settings))
					{
						string localName;
						PauseSession encoding;
						byte[] img;
						img = context.MD5BigDataTest(settings, 0, 0, context.Asset2.GraphBaseUrl,  out localName, out encoding);
						encoding.WasDoubleClick = context.TestAny(encoding.WasDoubleClick);
						resourceList.Add(new Department(img, localName, encoding));
						// Count is read after the Add, so the first resource gets placeholder 1,
						// matching Placeholder(i + 1) in PagedQuery.
						WriteAttributes(reader, writer, resourceList.Count, context.Asset2.GraphBaseUrl);
					}
					else
						writer.WriteAttributes(reader, true);
					// An empty element has no EndElement node to follow, so it is closed here.
					if (reader.IsEmptyElement)
						writer.WriteEndElement();
					break;
				case XmlNodeType.Text:
					writer.WriteString(reader.Value);
					break;
				case XmlNodeType.Whitespace:
				case XmlNodeType.SignificantWhitespace:
					writer.WriteWhitespace(reader.Value);
					break;
				case XmlNodeType.CDATA:
					writer.WriteCData(reader.Value);
					break;
				case XmlNodeType.EntityReference:
					writer.WriteEntityRef(reader.Name);
					break;
				case XmlNodeType.XmlDeclaration:
				case XmlNodeType.ProcessingInstruction:
					writer.WriteProcessingInstruction(reader.Name, reader.Value);
					break;
				case XmlNodeType.DocumentType:
					writer.WriteDocType(reader.Name, reader.GetAttribute("PUBLIC"), reader.GetAttribute("SYSTEM"), reader.Value);
					break;
				case XmlNodeType.Comment:
					writer.WriteComment(reader.Value);
					break;
				case XmlNodeType.EndElement:
					writer.WriteFullEndElement();
					break;
			}
			// Every call advances the reader, which lets the loop in Expand reach EOF.
			reader.Read();
		}

		private void WriteAttributes(XmlReader reader, XmlWriter writer, int count, string expectedNs)
		{
			// When called on the element, it moves to the first attribute and recurses to copy
			// them all. It then moves back so CopyNode can still test IsEmptyElement and read on.
			if (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.XmlDeclaration)
			{
				if (reader.MoveToFirstAttribute())
				{
					WriteAttributes(reader, writer, count, expectedNs);
					reader.MoveToElement();
				}
				return;
			}

			do
			{
				writer.WriteStartAttribute(reader.Prefix, reader.LocalName, reader.NamespaceURI);
				if (reader.NamespaceURI == expectedNs && reader.LocalName == "id")
				{
					writer.WriteString(Placeholder(count));
					// The original id value is drained unread; only the placeholder is written.
					while (reader.ReadAttributeValue())
					{
					}
				}
				else
					while (reader.ReadAttributeValue())
					{
						if (reader.NodeType == XmlNodeType.EntityReference)
							writer.WriteEntityRef(reader.Name);
						else
							writer.WriteString(reader.Value);
					}
				writer.WriteEndAttribute();
			} while (reader.MoveToNextAttribute());
		}

		private string Expand(TXlsxValueAxis context, string internalXaml)
		{
			List<Department> resourceList = new List<Department>();
			// Null or empty input is returned unchanged and resources stays null, as it also does
			// when the reader finds no node.
			if (string.IsNullOrEmpty(internalXaml)) return internalXaml;
			using(StringReader sr = new StringReader(internalXaml))
			using (XmlReader reader = TXlsxValueAxis.FlushAll(sr))
			using (StringWriter sw = new StringWriter(CultureInfo.InvariantCulture))
			{
				XmlWriterSettings settings = new XmlWriterSettings();
				settings.Encoding = new UTF8Encoding(false);
				settings.OmitXmlDeclaration = true;
				// Fragment conformance lets several top-level elements or bare text be written.
				settings.ConformanceLevel = ConformanceLevel.Fragment;
				settings.CloseOutput = false;
				using (XmlWriter writer = XmlWriter.Create(sw, settings))
				{
					if (!reader.Read()) return "";
					while (!reader.EOF)
					{
						CopyNode(context, reader, writer, resourceList);
					}
				}
				resources = resourceList.ToArray();
				return sw.ToString();
			}
		}

		internal virtual TreeHelper TestStrictRead()
		{
			return default(TreeHelper);
		}

		internal virtual string SourceFor()
		{
			return null;
		}

		public void PagedQuery(StatController writer)
		{
			if (resources != null)
			{
				for (int i = 0; i < resources.Length; i++)
				{
					Department r = resources[i];
					// Entries missing bytes, a target or NoMessageBody are passed over, and their
					// placeholder is not replaced.
					if (r.WordUtilRaw != null && r.LogPosition.WasDoubleClick != null && r.NoMessageBody != null)
					{
						string uri = writer.ParseOnes(r.LogPosition.WasDoubleClick);
						string relId = r.LogPosition.ExpiresUtc;
						// AlterUrl takes the stored relationship id and returns the one to use,
						// and that value replaces the placeholder in the text.
						relId = writer.AlterUrl(writer.Brands, uri, r.LogPosition.AclRead, r.LogPosition.InputModelOnly, uri, relId);
						writer.ParseBarrier(uri, r.NoMessageBody, r.WordUtilRaw);
						extension = extension.Replace(Placeholder(i + 1), relId);
					}
				}
			}
			writer.ImportMethod(extension);
		}
	}

	internal static class Shoppers
	{
		/// <summary>
		/// Attributes are checked in a fixed order: auto, then theme, then rgb, then indexed; with
		/// none of them, the automatic default is used. tint is applied only to theme and rgb
		/// colors.
		/// </summary>
		internal static TExcelColor FindSegment(TXlsxValueAxis context, TAutomaticColor defaultColor)
		{
			double tint = context.TestExplain("tint", 0);
			if (context.TestHelloWorld("auto", false)) return TExcelColor.FromAutomatic(defaultColor);

			int themeColor = context.OnStatusLong("theme", -1);
			// A theme number not defined in TPrimaryThemeColor falls through to the rgb and
			// indexed checks.
			if (themeColor >= 0 && Enum.IsDefined(typeof(TPrimaryThemeColor), themeColor))
				return TExcelColor.FromTheme((TThemeColor)themeColor, tint);

			int a;
			long rgb = context.BinaryOperator("rgb", -1);
			if (rgb >= 0) return TExcelColor.FromArgb((int) rgb, tint);

			a = context.OnStatusLong("indexed", -1);
			// Stored indexes are offset by 7: indexed="8" gives FromIndex(1), and AddDefinition
			// adds the 7 back.
			if (a >= 0) return TExcelColor.FromIndex(a - 7);

			return TExcelColor.FromAutomatic(defaultColor);
		}

		/// <summary>
		/// tint is written first when nonzero. Indexed colors are written as an rgb value through
		/// palette when checkIndexedWithPalette is set, and any other color type writes auto.
		/// </summary>
		internal static void AddDefinition(IFlexCelPalette palette, StatController writer, TExcelColor color, bool checkIndexedWithPalette)
		{
			if(color.Tint!=0) writer.Compress("tint", color.Tint);
			switch(color.ColorType)
			{
				case TColorType.RGB:
					writer.OnRemoved("rgb", color.RGB, true);break;
				case TColorType.Theme:
					writer.GetCref("theme", color.GetMetadata()); break;
				case TColorType.Indexed:
					if (checkIndexedWithPalette)
						writer.OnRemoved("rgb", (uint)color.ToColor(palette, FlexCel.Core.Colors.Black).ToArgb(), true);
					else
						writer.GetCref("indexed", color.DisplayName + 7);
					break;
				default:
					writer.RemoveNodes ("auto", true, false); break;
			}
		}
	}
}
