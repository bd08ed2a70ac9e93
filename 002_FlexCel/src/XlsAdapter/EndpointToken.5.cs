using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal partial class EndpointToken
	{
		#region Text bodies
		/// <summary>
		/// Reads the text body the reader is on (a chart's rich text or text properties, txPr) into text, as the
		/// writer (NullProcessor.AsSerialized) writes it: the body properties (bodyPr), the list styles kept as
		/// their XML, and the paragraphs, each kept as its XML (which the writer writes back as it was) with its
		/// runs, line breaks and fields read out of it for their text. defaultBody is the body properties to start
		/// from (null: the default layout).
		/// </summary>
		internal void CreateTopic(ref BlockSym32 text, SeatAssignment defaultBody)
		{
			text.HeaderBytes = defaultBody == null ? null : defaultBody.SaveLayouts();
			if (FReader.h9748f13f52254d06b6b93b097025d034)
			{
				FReader.CreateFrom();
				return;
			}
			string endTag = FReader.PopToken();
			if (!FReader.CreateFrom()) return;

			List<TDrawingTextParagraph> paragraphs = new List<TDrawingTextParagraph>();
			while (!FReader.UpdateTab(endTag))
			{
				switch (FReader.DeleteMin())
				{
					case "bodyPr":
						if (text.HeaderBytes == null) text.HeaderBytes = new SeatAssignment();
						ReadBodyProperties(text.HeaderBytes);
						break;
					case "lstStyle":
						text.EncMap = FReader.XmlAndJson();
						break;
					case "p":
						paragraphs.Add(ParagraphOf(FReader.XmlAndJson()));
						break;
					default:
						FReader.XmlAndJson();
						break;
				}
			}
			text.FindNext = new TDrawingRichString(paragraphs.ToArray());
		}

		private static readonly string[] VertNames = { "horz", "vert", "vert270", "wordArtVert", "eaVert", "mongolianVert", "wordArtVertRtl" };
		private static readonly string[] AnchorNames = { "t", "ctr", "b" };

		/// <summary>
		/// bodyPr: rotation (1/60000 degree), upright, vert, overflows, wrap, margins in EMU, anchor (t, ctr, b with
		/// anchorCtr into AnchorText; just and dist into the vertical alignment) and spAutoFit.
		/// </summary>
		private void ReadBodyProperties(SeatAssignment body)
		{
			string rot = FReader.GetAttribute("rot");
			if (rot != null) body.BrokenBrowsers = Fraction(rot, 60000);
			body.MatchRegex = IsTrue(FReader.GetAttribute("upright"), false);
			int vert = Array.IndexOf(VertNames, FReader.GetAttribute("vert"));
			if (vert > 0) body.WordStart = vert;
			string horzOverflow = FReader.GetAttribute("horzOverflow");
			if (horzOverflow != null) body.LiteralInteger = horzOverflow == "clip" ? TTextHorzOverflow.Clip : TTextHorzOverflow.Overflow;
			switch (FReader.GetAttribute("vertOverflow"))
			{
				case "ellipsis": body.KeepUsername = TTextVertOverflow.Ellipsis; break;
				case "clip": body.KeepUsername = TTextVertOverflow.Clip; break;
				case "overflow": body.KeepUsername = TTextVertOverflow.Overflow; break;
			}
			body.RouteValues = FReader.GetAttribute("wrap") != "none";
			body.DllImport = CoordinateOf(FReader.GetAttribute("lIns"));
			body.ThreadAgnostic = CoordinateOf(FReader.GetAttribute("tIns"));
			body.Stderr = CoordinateOf(FReader.GetAttribute("rIns"));
			body.SshPassphrase = CoordinateOf(FReader.GetAttribute("bIns"));
			string anchor = FReader.GetAttribute("anchor");
			int anchorText = Array.IndexOf(AnchorNames, anchor);
			if (anchorText >= 0)
			{
				if (IsTrue(FReader.GetAttribute("anchorCtr"), false)) anchorText += 3;
				if (anchorText > 0) body.AnchorText = anchorText;
			}
			else if (anchor == "just") body.Health = TVFlxAlignment.justify;
			else if (anchor == "dist") body.Health = TVFlxAlignment.distributed;

			if (FReader.h9748f13f52254d06b6b93b097025d034)
			{
				FReader.CreateFrom();
				return;
			}
			string endTag = FReader.PopToken();
			if (!FReader.CreateFrom()) return;
			while (!FReader.UpdateTab(endTag))
			{
				if (FReader.DeleteMin() == "spAutoFit") body.LastWriteDate = true;
				FReader.XmlAndJson();
			}
		}

		private static TDrawingCoordinate? CoordinateOf(string emu)
		{
			long value;
			if (emu == null || !Int64.TryParse(emu, NumberStyles.Integer, CultureInfo.InvariantCulture, out value)) return null;
			return new TDrawingCoordinate(value);
		}

		/// <summary>
		/// A paragraph kept as its XML, with the text of its runs (r), line breaks (br) and fields (fld) in order.
		/// </summary>
		private static TDrawingTextParagraph ParagraphOf(string xml)
		{
			List<TDrawingTextRun> runs = new List<TDrawingTextRun>();
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.ConformanceLevel = ConformanceLevel.Fragment;
			settings.DtdProcessing = DtdProcessing.Prohibit;
			using (XmlReader reader = XmlReader.Create(new StringReader(xml), settings))
			{
				string field = null, fieldId = null, runText = null;
				bool inRun = false, inText = false;
				while (reader.Read())
				{
					if (reader.NodeType == XmlNodeType.Element)
					{
						switch (reader.LocalName)
						{
							case "r":
							case "fld":
								inRun = true;
								runText = String.Empty;
								field = reader.LocalName == "fld" ? reader.GetAttribute("type") : null;
								fieldId = reader.LocalName == "fld" ? reader.GetAttribute("id") : null;
								if (reader.IsEmptyElement) runs.Add(RunOf(runText, field, fieldId));
								break;
							case "br":
								runs.Add(new TDrawingTextRun("\n", TDrawingTextProperties.Empty));
								break;
							case "t":
								inText = inRun && !reader.IsEmptyElement;
								break;
						}
					}
					else if (inText && (reader.NodeType == XmlNodeType.Text || reader.NodeType == XmlNodeType.SignificantWhitespace || reader.NodeType == XmlNodeType.Whitespace || reader.NodeType == XmlNodeType.CDATA))
					{
						runText += reader.Value;
					}
					else if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == "t")
					{
						inText = false;
					}
					else if (reader.NodeType == XmlNodeType.EndElement && inRun && (reader.LocalName == "r" || reader.LocalName == "fld"))
					{
						runs.Add(RunOf(runText, field, fieldId));
						inRun = false;
					}
				}
			}
			return new TDrawingTextParagraph(runs.ToArray(), TDrawingParagraphProperties.Empty, TDrawingTextProperties.Empty, xml);
		}

		private static TDrawingTextRun RunOf(string text, string field, string fieldId)
		{
			if (field != null) return TDrawingTextRun.CreateField(field, fieldId, text, TDrawingTextProperties.Empty);
			return new TDrawingTextRun(text, TDrawingTextProperties.Empty);
		}
		#endregion
	}
}
