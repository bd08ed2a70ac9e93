using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Reads a DrawingML shape geometry (the children of a preset shape definition: avLst, gdLst, ahLst,
	/// cxnLst, rect and pathLst) into a <see cref="FlexCel.Core.TShapeGeometry"/>. Guide formulas are read as
	/// "operator arguments"; an argument is a number or the name of a guide read before it, of an adjust
	/// value, or of a built-in guide such as w, h, ss or 3cd4 (see Wrapper2).
	/// </summary>
	internal class TShapeGeometryReader
	{
		private readonly TOpenXmlReader Reader;

		internal TShapeGeometryReader(TOpenXmlReader reader)
		{
			Reader = reader;
		}

		/// <summary>
		/// Reads the geometry of the element the reader is on (its start tag), which is called
		/// <paramref name="name"/>, and leaves the reader after its end tag.
		/// </summary>
		internal FlexCel.Core.TShapeGeometry AttachEvents(string name)
		{
			FlexCel.Core.TShapeGeometry result = new FlexCel.Core.TShapeGeometry(name);
			ForEachChild(child =>
			{
				switch (child)
				{
					case "avLst":
						ForEachChild(gd => ReadGuide(gd, result, result.AnalyzedEvent));
						break;
					case "gdLst":
						ForEachChild(gd => ReadGuide(gd, result, result.FloorTypeName));
						break;
					case "ahLst":
						ForEachChild(ah => ReadHandle(ah, result));
						break;
					case "cxnLst":
						ForEachChild(cxn => ReadConnectionSite(cxn, result));
						break;
					case "rect":
						ReadTextRect(result);
						break;
					case "pathLst":
						ForEachChild(path => ReadPath(path, result));
						break;
					default:
						Skip();
						break;
				}
			});
			return result;
		}

		#region Reader
		/// <summary>
		/// Calls <paramref name="readChild"/> with the local name of each child element of the element the reader is on;
		/// each call must leave the reader after that child. The reader ends after the element's end tag.
		/// </summary>
		private void ForEachChild(Action<string> readChild)
		{
			if (Reader.IsEmptyElement)
			{
				Reader.CreateFrom();
				return;
			}
			string endTag = Reader.PopToken();
			if (!Reader.CreateFrom()) return;
			while (!Reader.UpdateTab(endTag))
			{
				readChild(Reader.ReadEntryPoint());
			}
		}

		/// <summary>
		/// Moves the reader after the element it is on.
		/// </summary>
		private void Skip()
		{
			if (Reader.IsEmptyElement) Reader.CreateFrom();
			else Reader.XmlAndJson();
		}
		#endregion

		#region Guides
		private void ReadGuide(string element, FlexCel.Core.TShapeGeometry node, FlexCel.Core.BundleObject list)
		{
			if (element == "gd")
			{
				string guideName = Reader.GetAttribute("name");
				string fmla = Reader.GetAttribute("fmla");
				if (fmla != null) list.CreateModel(new FlexCel.Core.TFChunkManager(guideName, ParseFormula(fmla, node)));
			}
			Skip();
		}

		/// <summary>
		/// A guide formula: an operator and its arguments, separated by spaces.
		/// </summary>
		private static FlexCel.Core.Launchpad2 ParseFormula(string fmla, FlexCel.Core.TShapeGeometry node)
		{
			string[] parts = fmla.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0) return new FlexCel.Core.WeeklyCalendar(fmla);

			switch (parts[0])
			{
				case "*/": return new FlexCel.Core.ConsoleSpinner(Arg(parts, 1, node), Arg(parts, 2, node), Arg(parts, 3, node));
				case "+-": return new FlexCel.Core.BlockCaret(Arg(parts, 1, node), Arg(parts, 2, node), Arg(parts, 3, node));
				case "+/": return new FlexCel.Core.SecondClass(Arg(parts, 1, node), Arg(parts, 2, node), Arg(parts, 3, node));
				case "?:": return new FlexCel.Core.OuterDest(Arg(parts, 1, node), Arg(parts, 2, node), Arg(parts, 3, node));
				case "abs": return new FlexCel.Core.QueueEntry(Arg(parts, 1, node));
				case "at2": return new FlexCel.Core.GroupMatcher(Arg(parts, 1, node), Arg(parts, 2, node));
				case "cat2": return new FlexCel.Core.SanityCheck2(Arg(parts, 1, node), Arg(parts, 2, node), Arg(parts, 3, node));
				case "cos": return new FlexCel.Core.AfterPipeline(Arg(parts, 1, node), Arg(parts, 2, node));
				case "max": return new FlexCel.Core.FakeContext(Arg(parts, 1, node), Arg(parts, 2, node));
				case "min": return new FlexCel.Core.AnnotationList(Arg(parts, 1, node), Arg(parts, 2, node));
				case "mod": return new FlexCel.Core.DistinctClause(Arg(parts, 1, node), Arg(parts, 2, node), Arg(parts, 3, node));
				case "pin": return new FlexCel.Core.JoinCondition(Arg(parts, 1, node), Arg(parts, 2, node), Arg(parts, 3, node));
				case "sat2": return new FlexCel.Core.PageRange(Arg(parts, 1, node), Arg(parts, 2, node), Arg(parts, 3, node));
				case "sin": return new FlexCel.Core.SZARRAY(Arg(parts, 1, node), Arg(parts, 2, node));
				case "sqrt": return new FlexCel.Core.FamilyDetails(Arg(parts, 1, node));
				case "tan": return new FlexCel.Core.UriIdentifier(Arg(parts, 1, node), Arg(parts, 2, node));
				case "val":
				{
					double value;
					if (parts.Length > 1 && TryNumber(parts[1], out value)) return new FlexCel.Core.Unwrap(value);
					// The value of another guide: x * 1 / 1.
					FlexCel.Core.TFChunkManager one = new FlexCel.Core.TFChunkManager(null, new FlexCel.Core.Unwrap(1));
					return new FlexCel.Core.ConsoleSpinner(Arg(parts, 1, node), one, one);
				}
			}
			return new FlexCel.Core.WeeklyCalendar(fmla);
		}

		private static FlexCel.Core.TFChunkManager Arg(string[] parts, int index, FlexCel.Core.TShapeGeometry node)
		{
			return Value(index < parts.Length ? parts[index] : null, node);
		}

		/// <summary>
		/// A number, or the guide of that name (read before, an adjust value or a built-in one). A name that is
		/// none of them is kept as its text, which evaluates to 0.
		/// </summary>
		private static FlexCel.Core.TFChunkManager Value(string s, FlexCel.Core.TShapeGeometry node)
		{
			if (string.IsNullOrEmpty(s)) return new FlexCel.Core.TFChunkManager(null, new FlexCel.Core.Unwrap(0));
			double value;
			if (TryNumber(s, out value)) return new FlexCel.Core.TFChunkManager(null, new FlexCel.Core.Unwrap(value));

			FlexCel.Core.TFChunkManager guide;
			if (node.PushObject(s, true, out guide)) return guide;
			return new FlexCel.Core.TFChunkManager(s, new FlexCel.Core.WeeklyCalendar(s));
		}

		private static bool TryNumber(string s, out double value)
		{
			return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
		}
		#endregion

		#region Handles, connection sites and text box
		private void ReadHandle(string element, FlexCel.Core.TShapeGeometry node)
		{
			if (element != "ahXY")
			{
				// Polar handles have no class of their own here; they only move adjust values when a shape
				// is edited, and are not needed to draw it.
				Skip();
				return;
			}

			FlexCel.Core.Int32JsonToken handle = new FlexCel.Core.Int32JsonToken();
			handle.Registries = OptionalValue("gdRefX", node);
			handle.NullableOfT = OptionalValue("minX", node);
			handle.ConfigMember = OptionalValue("maxX", node);
			handle.OpenSocial = OptionalValue("gdRefY", node);
			handle.InOptions = OptionalValue("minY", node);
			handle.FirstPrimitive = OptionalValue("maxY", node);
			handle.FRAMEDATA = ReadPosition(node);
			node.Fwdref.Add(handle);
		}

		private void ReadConnectionSite(string element, FlexCel.Core.TShapeGeometry node)
		{
			if (element != "cxn")
			{
				Skip();
				return;
			}
			FlexCel.Core.ServiceHelper site = new FlexCel.Core.ServiceHelper();
			site.Handler2Mock = OptionalValue("ang", node);
			site.WriteObjectID = ReadPosition(node);
			node.UMINUS.Add(site);
		}

		private void ReadTextRect(FlexCel.Core.TShapeGeometry node)
		{
			FlexCel.Core.NameModel rect = new FlexCel.Core.NameModel();
			rect.ContextMock2 = OptionalValue("l", node);
			rect.Constrained = OptionalValue("t", node);
			rect.ChunkIndex = OptionalValue("r", node);
			rect.GroupWatermark = OptionalValue("b", node);
			node.LayoutDvorak = rect;
			Skip();
		}

		private FlexCel.Core.TFChunkManager OptionalValue(string attribute, FlexCel.Core.TShapeGeometry node)
		{
			string s = Reader.GetAttribute(attribute);
			if (s == null) return null;
			return Value(s, node);
		}

		/// <summary>
		/// The point in the pos child of the element the reader is on; the reader ends after the element.
		/// </summary>
		private FlexCel.Core.KeywordEntry ReadPosition(FlexCel.Core.TShapeGeometry node)
		{
			FlexCel.Core.KeywordEntry result = null;
			ForEachChild(child =>
			{
				if (child == "pos" || child == "pt") result = ReadPoint(node);
				else Skip();
			});
			if (result == null) result = new FlexCel.Core.KeywordEntry(Value(null, node), Value(null, node));
			return result;
		}

		/// <summary>
		/// The point the reader is on (attributes x and y); the reader ends after it.
		/// </summary>
		private FlexCel.Core.KeywordEntry ReadPoint(FlexCel.Core.TShapeGeometry node)
		{
			FlexCel.Core.KeywordEntry result = new FlexCel.Core.KeywordEntry(Value(Reader.GetAttribute("x"), node), Value(Reader.GetAttribute("y"), node));
			Skip();
			return result;
		}
		#endregion

		#region Paths
		private void ReadPath(string element, FlexCel.Core.TShapeGeometry node)
		{
			if (element != "path")
			{
				Skip();
				return;
			}

			FlexCel.Core.Sorted path = new FlexCel.Core.Sorted(LongAttribute("w"), LongAttribute("h"), FillMode(Reader.GetAttribute("fill")), Reader.GetAttribute("stroke") != "0" && Reader.GetAttribute("stroke") != "false");
			ForEachChild(command =>
			{
				FlexCel.Core.FromUnixTime c = ReadCommand(command, node);
				if (c != null) path.EnclosingClass.Add(c);
			});
			node.Serialized.Add(path);
		}

		private long LongAttribute(string attribute)
		{
			string s = Reader.GetAttribute(attribute);
			long result;
			if (s == null || !long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out result)) return 0;
			return result;
		}

		/// <summary>
		/// The fill of a path (norm when not given); none leaves it unfilled.
		/// </summary>
		private static FlexCel.Core.CodeReader FillMode(string fill)
		{
			switch (fill)
			{
				case "none": return FlexCel.Core.CodeReader.TypeForwarders;
				case "lighten": return FlexCel.Core.CodeReader.NumRefires;
				case "lightenLess": return FlexCel.Core.CodeReader.NearestWeekday;
				case "darken": return FlexCel.Core.CodeReader.DeletejobField;
				case "darkenLess": return FlexCel.Core.CodeReader.NameField;
				default: return FlexCel.Core.CodeReader.InputVariables;
			}
		}

		private FlexCel.Core.FromUnixTime ReadCommand(string command, FlexCel.Core.TShapeGeometry node)
		{
			switch (command)
			{
				case "close":
					Skip();
					return new FlexCel.Core.InputNode();
				case "moveTo":
					return new FlexCel.Core.RegexConverter(ReadPosition(node));
				case "lnTo":
					return new FlexCel.Core.ReaderChain(ReadPosition(node));
				case "arcTo":
				{
					FlexCel.Core.LeafManaged arc = new FlexCel.Core.LeafManaged();
					arc.CachePath = OptionalValue("wR", node) ?? Value(null, node);
					arc.ReadShort = OptionalValue("hR", node) ?? Value(null, node);
					arc.PostButton = OptionalValue("stAng", node) ?? Value(null, node);
					arc.DELETE = OptionalValue("swAng", node) ?? Value(null, node);
					Skip();
					return arc;
				}
				case "quadBezTo":
					return new FlexCel.Core.ServiceAdded(ReadPoints(node));
				case "cubicBezTo":
					return new FlexCel.Core.PushNegation(ReadPoints(node));
			}
			Skip();
			return null;
		}

		private FlexCel.Core.KeywordEntry[] ReadPoints(FlexCel.Core.TShapeGeometry node)
		{
			List<FlexCel.Core.KeywordEntry> points = new List<FlexCel.Core.KeywordEntry>();
			ForEachChild(child =>
			{
				if (child == "pt") points.Add(ReadPoint(node));
				else Skip();
			});
			return points.ToArray();
		}
		#endregion
	}
}
