/*
 * Loads a table of preset shapes once, from a gzip-compressed embedded resource. It also provides
 * helpers that map adjust-value names to shape options and scale adjustment numbers. BitwiseOrRole
 * is filled by DoReads during type initialization, so a failure there surfaces as a
 * TypeInitializationException on first use of the class.
 */
using System;
using System.Globalization;
using FlexCel.Core;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace FlexCel.XlsAdapter
{
	internal static class FontManager
	{
		private static Dictionary<string, _Source> DoReads()
		{
			Dictionary<string, _Source> ret = new Dictionary<string, _Source>();
			using (Stream stream = UpdateUser())
			using (TXlsxValueAxis datafile = TXlsxValueAxis.UnclosedTest(stream, false))
			{
				datafile.MaxCopyTime = "";
				datafile.MakeUrl();
				string ev = datafile.CreateLogEvent();

				// The first MakeUrl result is ignored; the second must succeed, or an internal
				// error is raised.
				if (!datafile.MakeUrl())
					FlxMessages.ThrowException(FlxErr.ErrInternal);

				ChromedEnpoint twReader = new ChromedEnpoint(datafile);

				while (!datafile.IsNumber(ev))
				{
					string fd = datafile.SetCapped();
					// Keys come from SetCapped, and a repeated key overwrites the earlier entry
					// instead of throwing.
					ret[fd] = twReader.PerformRight(fd);
				}
			}
			return ret;
		}

		private static Stream UpdateUser()
		{
			Stream stream = AssemblyHelper.GetFlexCelAssembly().GetManifestResourceStream("FlexCel.XlsAdapter.PresetShapes.xml.gz");
			if (stream == null) FlxMessages.ThrowException(FlxErr.ErrInternal);
			// leaveOpen is false, so disposing the returned stream also closes the resource
			// stream.
			return new GZipStream(stream, CompressionMode.Decompress, false);
		}

		internal static readonly Dictionary<string, _Source> BitwiseOrRole = DoReads();

		internal static bool IListClear(string name, out TShapeOption so)
		{
			so = TShapeOption.None;
			// "adj" in any case maps to adjustValue, and "adj1" to "adj10" map to adjustValue plus
			// the index minus 1, so "adj3" gives adjustValue+2. "adj0", "adj11" and "adjx" return
			// false with None, while NumberStyles.Integer also lets "adj+2" through.
			if (!name.StartsWith("adj", StringComparison.OrdinalIgnoreCase)) return false;
			if (name.Length == "adj".Length)
			{
				so = TShapeOption.adjustValue;
				return true;
			}

			int idx;
			if (!int.TryParse(name.Substring("adj".Length), NumberStyles.Integer, CultureInfo.InvariantCulture, out idx)) return false;
			if (idx < 1 || idx > 10) return false;
			
			so = TShapeOption.adjustValue + (idx - 1);
			return true; 
		}

		internal static int Quantize(int s, string s1)
		{
			// Example: s = 10800 gives 10800 / 0.216 = 50000.
			return Convert.ToInt32(s / 0.216);
		}

		internal static long CreatePartial(TShapeOption geom, TShapeType def, double adjustment, out long adj2)
		{
			adj2 = 10800;
			// Example: adjustment 50000 gives 10800, and 120000 gives 25920. That value is cut to
			// 21600 unless ExtensionTest1 accepts the shape and geom is adjust2Value. Math.Round
			// rounds halves to even.
			long maxVal = Convert.ToInt64(Math.Round( adjustment * 0.216));
			if (maxVal > 21600)
			{
				if (!DomRegion.ExtensionTest1(def) || geom != TShapeOption.adjust2Value)
					maxVal = 21600;
			}
			switch (def)
			{
				case TShapeType.RoundRectangle:
					adj2 = 3424;
					break;
				case TShapeType.Parallelogram:
					adj2 = 5400;
					break;
				case TShapeType.Trapezoid:
				case TShapeType.Hexagon:
				case TShapeType.Plus:
				case TShapeType.Can:
				case TShapeType.FlowChartMagneticDisk:
				case TShapeType.Trapezoid2007:
					adj2 = 5400;
					break;
				case TShapeType.FlowChartInputOutput:
				case TShapeType.FlowChartPreparation:
				case TShapeType.FlowChartManualOperation:
					adj2 = 4320;
					break;
				case TShapeType.Octagon:
					adj2 = 6171;
					break;
				case TShapeType.SmileyFace:
					adj2 = 17400;
					// This is added after the clamp, so the result can reach 21600 + 16515 =
					// 38115.
					maxVal += 16515;
					break;
			}

			return maxVal;
		}
	}

}
