/*
 * Copies an XML fragment from a MemberCache node by node, collecting a BasicBehavior for every
 * element whose id attribute is in the ElementStart.ShardRouter namespace and swapping that id for
 * a numbered placeholder. The rewritten text goes to OutputEncoding and the entries to Diagnostic,
 * both during construction. SkipEOL runs afterwards: it hands each entry's bytes to a
 * ViewRenderer, replaces each placeholder with the string TestSetAliases returns, and passes the
 * result to GetVariables. Cloning through SetPluralizer also runs the text through ParseServers,
 * which drops two kinds of ext entries.
 */
using FlexCel.Core;
using FlexCel.XlsAdapter;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace FlexCel.XlsAdapter
{
	internal class CachedResource : AsyncHelpers
	{
		/// <summary>
		/// Text with placeholders until SkipEOL replaces them; null when constructed without a
		/// MemberCache.
		/// </summary>
		private string OutputEncoding;

		/// <summary>
		/// Diagnostic[i] belongs to the placeholder numbered i + 1. Stays null if the text was
		/// null, empty or had no readable node.
		/// </summary>
		private BasicBehavior[] Diagnostic;

		/// <summary>
		/// Prefix of every placeholder; MakeMacro and SkipEOL repeat this literal inline, so all
		/// three must stay equal.
		/// </summary>
		private const string WorkStream = "{98B6D385-556A-493D-95BD-CEBA4CE4A6F6}";

		internal CachedResource(MemberCache RankCode)
		{
			if (RankCode == null)
			{
				OutputEncoding = null;
			}
			else
			{
				OutputEncoding = HasModifierKey(RankCode, RankCode.ByteAndUShort());
			}
		}

		private void ScanGetter(MemberCache AppliesTo, XmlReader ValueDouble, XmlWriter AnyElement, List<BasicBehavior> LongValue)
		{
			switch (ValueDouble.NodeType)
			{
			case XmlNodeType.Element:
			{
				AnyElement.WriteStartElement(ValueDouble.Prefix, ValueDouble.LocalName, ValueDouble.NamespaceURI);
				// Only an id in the ShardRouter namespace counts; any other id is copied like an
				// ordinary attribute.
				string attribute = ValueDouble.GetAttribute("id", AppliesTo.ElementStart.ShardRouter);
				if (!string.IsNullOrEmpty(attribute))
				{
					byte[] data = AppliesTo.FindDraftOrder(attribute, 0, 0, AppliesTo.ElementStart.ShardRouter, out string NewReference, out FlexCel.Core.Direction direction);
					direction.CheckpointBuf = AppliesTo.AtomOctal(direction.CheckpointBuf);
					LongValue.Add(new BasicBehavior(data, NewReference, direction));
					// Count after Add is the 1-based number of this entry, so the first id becomes
					// placeholder 1 and matches Diagnostic[0].
					MakeMacro(ValueDouble, AnyElement, LongValue.Count, AppliesTo.ElementStart.ShardRouter);
				}
				else
				{
					AnyElement.WriteAttributes(ValueDouble, true);
				}
				// An empty element yields no EndElement node, so it is closed here; other elements
				// are closed by the EndElement case.
				if (ValueDouble.IsEmptyElement)
				{
					AnyElement.WriteEndElement();
				}
				break;
			}
			case XmlNodeType.Text:
				AnyElement.WriteString(ValueDouble.Value);
				break;
			case XmlNodeType.Whitespace:
			case XmlNodeType.SignificantWhitespace:
				AnyElement.WriteWhitespace(ValueDouble.Value);
				break;
			case XmlNodeType.CDATA:
				AnyElement.WriteCData(ValueDouble.Value);
				break;
			case XmlNodeType.EntityReference:
				AnyElement.WriteEntityRef(ValueDouble.Name);
				break;
			case XmlNodeType.ProcessingInstruction:
			case XmlNodeType.XmlDeclaration:
				AnyElement.WriteProcessingInstruction(ValueDouble.Name, ValueDouble.Value);
				break;
			case XmlNodeType.DocumentType:
				AnyElement.WriteDocType(ValueDouble.Name, ValueDouble.GetAttribute("PUBLIC"), ValueDouble.GetAttribute("SYSTEM"), ValueDouble.Value);
				break;
			case XmlNodeType.Comment:
				AnyElement.WriteComment(ValueDouble.Value);
				break;
			case XmlNodeType.EndElement:
				AnyElement.WriteFullEndElement();
				break;
			}
			// Each call handles exactly one node and then advances the reader, which lets
			// HasModifierKey loop until EOF.
			ValueDouble.Read();
		}

		private void MakeMacro(XmlReader XriResolver, XmlWriter RequestOptions, int HttpPort, string Decimal2)
		{
			// Called on the element, it steps onto the first attribute, writes all attributes
			// through the recursive call and moves back to the element, so ScanGetter's
			// IsEmptyElement check still sees the element.
			if (XriResolver.NodeType == XmlNodeType.Element || XriResolver.NodeType == XmlNodeType.XmlDeclaration)
			{
				if (XriResolver.MoveToFirstAttribute())
				{
					MakeMacro(XriResolver, RequestOptions, HttpPort, Decimal2);
					XriResolver.MoveToElement();
				}
				return;
			}
			do
			{
				RequestOptions.WriteStartAttribute(XriResolver.Prefix, XriResolver.LocalName, XriResolver.NamespaceURI);
				// Example: with HttpPort 3 the id is written as the placeholder prefix followed by
				// 3, and its original value nodes are read and dropped.
				if (XriResolver.NamespaceURI == Decimal2 && XriResolver.LocalName == "id")
				{
					RequestOptions.WriteString("{98B6D385-556A-493D-95BD-CEBA4CE4A6F6}" + HttpPort);
					while (XriResolver.ReadAttributeValue())
					{
					}
				}
				else
				{
					// Copying value nodes one by one keeps entity references as references instead
					// of expanding them.
					while (XriResolver.ReadAttributeValue())
					{
						if (XriResolver.NodeType == XmlNodeType.EntityReference)
						{
							RequestOptions.WriteEntityRef(XriResolver.Name);
						}
						else
						{
							RequestOptions.WriteString(XriResolver.Value);
						}
					}
				}
				RequestOptions.WriteEndAttribute();
			}
			while (XriResolver.MoveToNextAttribute());
		}

		private string HasModifierKey(MemberCache SerializedType, string QueryCompleted)
		{
			List<BasicBehavior> list = new List<BasicBehavior>();
			if (string.IsNullOrEmpty(QueryCompleted))
			{
				return QueryCompleted;
			}
			using (StringReader input = new StringReader(QueryCompleted))
			{
				using (XmlReader xmlReader = MemberCache.TestNotGT(input))
				{
					using (StringWriter stringWriter = new StringWriter(CultureInfo.InvariantCulture))
					{
						// Fragment conformance accepts several top-level nodes, and no declaration
						// is added to the copy.
						XmlWriterSettings settings = new XmlWriterSettings
						{
							Encoding = new UTF8Encoding(false),
							OmitXmlDeclaration = true,
							ConformanceLevel = ConformanceLevel.Fragment,
							CloseOutput = false
						};
						using (XmlWriter xmlWriter = XmlWriter.Create(stringWriter, settings))
						{
							// No first node: the result is the empty string and Diagnostic is not
							// set.
							if (!xmlReader.Read())
							{
								return "";
							}
							do
							{
								ScanGetter(SerializedType, xmlReader, xmlWriter, list);
							}
							while (!xmlReader.EOF);
						}
						// The XmlWriter is already disposed here, which flushes its output into
						// stringWriter before ToString reads it.
						Diagnostic = list.ToArray();
						return stringWriter.ToString();
					}
				}
			}
		}

		protected override ItemsSample SetPluralizer(CreateBug IfMatchETag)
		{
			// The base clone is a shallow MemberwiseClone, so the clone shares the Diagnostic
			// array and only gets its own text.
			CachedResource cachedResource = (CachedResource)(object)base.SetPluralizer(IfMatchETag);
			cachedResource.OutputEncoding = ParseServers(OutputEncoding);
			return cachedResource;
		}

		/// <summary>
		/// Removes ext elements with either of the two listed uri values, from a root extLst or
		/// from a run of sibling ext elements. Unexpected structure, or no match, returns the input
		/// unchanged; kept ext elements are re-serialized by ReadOuterXml.
		/// </summary>
		public static string ParseServers(string Schedules)
		{
			if (string.IsNullOrEmpty(Schedules))
			{
				return Schedules;
			}
			bool flag = false;
			string text = "";
			string text2 = "";
			string text3 = "";
			using (StringReader input = new StringReader(Schedules))
			{
				using (XmlReader xmlReader = MemberCache.TestNotGT(input))
				{
					if (!MemberCache.RemoveChain(xmlReader))
					{
						return Schedules;
					}
					bool flag2 = xmlReader.LocalName == "ext";
					if (xmlReader.LocalName != "extLst" && !flag2)
					{
						return Schedules;
					}
					// An extLst root has its start and end tags rebuilt from its qualified name
					// and attributes; for a bare ext root both stay empty, so removing every ext
					// yields "".
					if (!flag2)
					{
						string text4 = SpecTestDivInt(xmlReader);
						if (text4 != "")
						{
							text4 = " " + text4;
						}
						text2 = "<" + xmlReader.Name + text4 + ">";
						text3 = "</" + xmlReader.Name + ">";
						if (!MemberCache.RemoveChain(xmlReader))
						{
							return Schedules;
						}
					}
					// Stops at EOF or at the next node named extLst.
					while (!xmlReader.EOF && xmlReader.LocalName != "extLst")
					{
						if (xmlReader.LocalName != "ext")
						{
							return Schedules;
						}
						string attribute = xmlReader.GetAttribute("uri");
						if (attribute == "{C3380CC4-5D6E-409C-BE32-E72D297353CC}" || attribute == "{FF2B5EF4-FFF2-40B4-BE49-F238E27FC236}")
						{
							flag = true;
							xmlReader.ReadOuterXml();
							MemberCache.ParseIf(xmlReader);
						}
						else
						{
							text += xmlReader.ReadOuterXml();
							MemberCache.ParseIf(xmlReader);
						}
					}
				}
			}
			// Nothing removed: the original text is returned rather than the re-serialized copy.
			if (!flag)
			{
				return Schedules;
			}
			return text2 + text + text3;
		}

		/// <summary>
		/// Joins name="value" pairs with single spaces, then moves back to the element so the
		/// caller reads on from there.
		/// </summary>
		private static string SpecTestDivInt(XmlReader ConditionType)
		{
			string text = "";
			if (ConditionType.HasAttributes)
			{
				while (ConditionType.MoveToNextAttribute())
				{
					if (text != "")
					{
						text += " ";
					}
					text = text + ConditionType.Name + "=\"" + ConditionType.Value + "\"";
				}
			}
			ConditionType.MoveToElement();
			return text;
		}

		/// <summary>
		/// Defaults for instances without source data; ReplayStorage overrides both.
		/// </summary>
		internal virtual SourceWithList AtLeastOne()
		{
			return default(SourceWithList);
		}

		internal virtual string TestAddressOf()
		{
			return null;
		}

		public void SkipEOL(ViewRenderer ZoomCollection)
		{
			if (Diagnostic != null)
			{
				for (int i = 0; i < Diagnostic.Length; i = checked(i + 1))
				{
					BasicBehavior basicBehavior = Diagnostic[i];
					// Entries missing bytes, a CheckpointBuf or a name are skipped, and their
					// placeholder stays in the text.
					if (basicBehavior.GetModules != null && basicBehavior.FirstUpper.CheckpointBuf != null && basicBehavior.IfPossible != null)
					{
						string typeId = ZoomCollection.GetTypeId(basicBehavior.FirstUpper.CheckpointBuf);
						string encoders = basicBehavior.FirstUpper.Encoders;
						encoders = ZoomCollection.TestSetAliases(ZoomCollection.IsArbiterOnly, typeId, basicBehavior.FirstUpper.AddRole, basicBehavior.FirstUpper.GroupCommon, typeId, encoders);
						ZoomCollection.TestLimit(typeId, basicBehavior.IfPossible, basicBehavior.GetModules);
						// The closing quote keeps placeholder 1 from matching the start of
						// placeholder 12; the writer puts attribute values in double quotes, so
						// the quote ends each placeholder.
						OutputEncoding = OutputEncoding.Replace("{98B6D385-556A-493D-95BD-CEBA4CE4A6F6}" + checked(i + 1) + "\"", encoders + "\"");
					}
				}
			}
			// Also runs when Diagnostic is null, passing the text unchanged.
			ZoomCollection.GetVariables(OutputEncoding);
		}
	}
}
