using System;
using System.Globalization;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal partial class TDrawingMLWriter
	{
		#region Shape geometry
		/// <summary>
		/// Writes a shape geometry as the children of a custom geometry (avLst, gdLst, ahLst, cxnLst, rect and pathLst,
		/// in the "a" namespace), the mirror of the geometry reader TShapeGeometryReader: guides as name and "operator arguments"
		/// formula, each argument a number or the name of a guide. A null geometry writes nothing.
		/// </summary>
		internal void WordBoundary1(TShapeGeometry geometry)
		{
			if (geometry == null) return;

			string oldNs = FWriter.Distribution;
			FWriter.Distribution = "a";
			try
			{
				WriteGuides("avLst", geometry.AnalyzedEvent);
				WriteGuides("gdLst", geometry.FloorTypeName);
				WriteHandles(geometry.Fwdref);
				WriteConnectionSites(geometry.UMINUS);
				WriteTextRect(geometry.LayoutDvorak);
				WritePaths(geometry.Serialized);
			}
			finally
			{
				FWriter.Distribution = oldNs;
			}
		}

		private void WriteGuides(string name, BundleObject guides)
		{
			if (guides == null || guides.Count == 0) return;
			FWriter.FindNextTool(name, false);
			foreach (TFChunkManager guide in guides)
			{
				FWriter.FindNextTool("gd", false);
				FWriter.LoadBindings("name", guide.MinSpin);
				FWriter.LoadBindings("fmla", GuideFormula(guide.HashLock));
				FWriter.BothWays();
			}
			FWriter.BothWays();
		}

		/// <summary>
		/// The formula of a guide: its operator and arguments; text that was no known formula is written as it was read.
		/// </summary>
		private static string GuideFormula(Launchpad2 formula)
		{
			if (formula == null) return null;
			if (formula is WeeklyCalendar) return formula.TryParse();
			return formula.BeforeTestRun();
		}

		/// <summary>
		/// A guide used as a value: its name when it has one, else its number.
		/// </summary>
		private static string GuideValue(TFChunkManager value)
		{
			if (value == null) return null;
			return value.OnInlineBranch();
		}

		private void WriteHandles(SpecialOpCode handles)
		{
			if (handles == null || handles.Count == 0) return;
			FWriter.FindNextTool("ahLst", false);
			foreach (MvxWpfColor h in handles)
			{
				Int32JsonToken handle = h as Int32JsonToken;
				if (handle == null) continue;
				FWriter.FindNextTool("ahXY", false);
				FWriter.LoadBindings("gdRefX", GuideValue(handle.Registries));
				FWriter.LoadBindings("minX", GuideValue(handle.NullableOfT));
				FWriter.LoadBindings("maxX", GuideValue(handle.ConfigMember));
				FWriter.LoadBindings("gdRefY", GuideValue(handle.OpenSocial));
				FWriter.LoadBindings("minY", GuideValue(handle.InOptions));
				FWriter.LoadBindings("maxY", GuideValue(handle.FirstPrimitive));
				WritePoint("pos", handle.FRAMEDATA);
				FWriter.BothWays();
			}
			FWriter.BothWays();
		}

		private void WriteConnectionSites(RefValueExpr sites)
		{
			if (sites == null || sites.Count == 0) return;
			FWriter.FindNextTool("cxnLst", false);
			foreach (ServiceHelper site in sites)
			{
				FWriter.FindNextTool("cxn", false);
				FWriter.LoadBindings("ang", GuideValue(site.Handler2Mock));
				WritePoint("pos", site.WriteObjectID);
				FWriter.BothWays();
			}
			FWriter.BothWays();
		}

		private void WriteTextRect(NameModel rect)
		{
			if (rect == null) return;
			FWriter.FindNextTool("rect", false);
			FWriter.LoadBindings("l", GuideValue(rect.ContextMock2));
			FWriter.LoadBindings("t", GuideValue(rect.Constrained));
			FWriter.LoadBindings("r", GuideValue(rect.ChunkIndex));
			FWriter.LoadBindings("b", GuideValue(rect.GroupWatermark));
			FWriter.BothWays();
		}

		private void WritePoint(string name, KeywordEntry point)
		{
			if (point == null) return;
			FWriter.FindNextTool(name, false);
			FWriter.LoadBindings("x", GuideValue(point.TheCache));
			FWriter.LoadBindings("y", GuideValue(point.Exited));
			FWriter.BothWays();
		}

		/// <summary>
		/// The path list is written even when empty: a custom geometry must have one.
		/// </summary>
		private void WritePaths(NilExpr paths)
		{
			FWriter.FindNextTool("pathLst", false);
			if (paths != null)
			{
				foreach (Sorted path in paths)
				{
					WritePath(path);
				}
			}
			FWriter.BothWays();
		}

		private void WritePath(Sorted path)
		{
			FWriter.FindNextTool("path", false);
			if (path.LockedToETag != 0) FWriter.LoadBindings("w", path.LockedToETag.ToString(CultureInfo.InvariantCulture));
			if (path.NeverVerify != 0) FWriter.LoadBindings("h", path.NeverVerify.ToString(CultureInfo.InvariantCulture));
			FWriter.LoadBindings("fill", PathFillName(path.AstNamespaces));
			if (!path.RemoveBraces) FWriter.LoadBindings("stroke", "0");

			foreach (FromUnixTime command in path.EnclosingClass)
			{
				WritePathCommand(command);
			}
			FWriter.BothWays();
		}

		/// <summary>
		/// The fill attribute of a path; null for the default (norm), which is not written.
		/// </summary>
		private static string PathFillName(FlexCel.Core.CodeReader fill)
		{
			switch (fill)
			{
				case FlexCel.Core.CodeReader.TypeForwarders: return "none";
				case FlexCel.Core.CodeReader.NumRefires: return "lighten";
				case FlexCel.Core.CodeReader.NearestWeekday: return "lightenLess";
				case FlexCel.Core.CodeReader.DeletejobField: return "darken";
				case FlexCel.Core.CodeReader.NameField: return "darkenLess";
				default: return null;
			}
		}

		private void WritePathCommand(FromUnixTime command)
		{
			switch (command.AllFactories)
			{
				case WagePerson.RetryOperation:
					FWriter.FindNextTool("close", false);
					FWriter.BothWays();
					break;

				case WagePerson.ContactName:
					FWriter.FindNextTool("moveTo", false);
					WritePoint("pt", ((RegexConverter)command).DefaultCharSet);
					FWriter.BothWays();
					break;

				case WagePerson.TokenSource:
					FWriter.FindNextTool("lnTo", false);
					WritePoint("pt", ((ReaderChain)command).FlagStatic);
					FWriter.BothWays();
					break;

				case WagePerson.LoopLocals:
				{
					LeafManaged arc = (LeafManaged)command;
					FWriter.FindNextTool("arcTo", false);
					FWriter.LoadBindings("wR", GuideValue(arc.CachePath));
					FWriter.LoadBindings("hR", GuideValue(arc.ReadShort));
					FWriter.LoadBindings("stAng", GuideValue(arc.PostButton));
					FWriter.LoadBindings("swAng", GuideValue(arc.DELETE));
					FWriter.BothWays();
					break;
				}

				case WagePerson.ServerInfo:
					WriteBezier("cubicBezTo", (FlexCel.Core.Scanbeam)command);
					break;

				case WagePerson.DefaultContent:
					WriteBezier("quadBezTo", (FlexCel.Core.Scanbeam)command);
					break;
			}
		}

		private void WriteBezier(string name, FlexCel.Core.Scanbeam curve)
		{
			FWriter.FindNextTool(name, false);
			if (curve.AclMetaRead != null)
			{
				foreach (KeywordEntry point in curve.AclMetaRead)
				{
					WritePoint("pt", point);
				}
			}
			FWriter.BothWays();
		}
		#endregion
	}
}
