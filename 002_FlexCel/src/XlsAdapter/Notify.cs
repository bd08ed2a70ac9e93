/*
 * Loads preset shape definitions from a gzip-compressed XML resource into CcRecipient, keyed by
 * each child element's name. The load happens once, in the static initializer, when the class is
 * first used. The other methods convert adjustment handles: GetChunkName maps "adj" names to
 * TShapeOption values, and ListProcesses and ToClrType scale values by 0.216 in opposite
 * directions.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal static class Notify
	{
		#region Private Methods
		private static Dictionary<string, ActionToken> PerformCopy()
		{
			Dictionary<string, ActionToken> Shapes = new Dictionary<string, ActionToken>();
			using (Stream iStream = FromObjectGuid())
			{
				using (FileActions xrTable = FileActions.RunAnimateShow(iStream, false))
				{
                    xrTable.HexFloatUpper = string.Empty;
					xrTable.UpdateNonce();
					string Indent = xrTable.RoundingNeeded();

					// The root must have content; otherwise an internal error is thrown, and since
					// this runs in the static initializer it surfaces on first use of the class.
					if (!xrTable.UpdateNonce()) FlxMessages.ThrowException(FlxErr.ErrInternal);

					_LARGE_INTEGER Group = new _LARGE_INTEGER(xrTable);


					while (!xrTable.IsWhiteSpace(Indent))
					{
						string Name = xrTable.DefineType();
						// A repeated element name overwrites the earlier entry.
						Shapes[Name] = Group.AddChunk(Name);
					}
				}
			}

			return Shapes;
		}

		private static Stream FromObjectGuid()
		{
			return new GZipStream(ServiceFactory.OnSave().GetManifestResourceStream("FlexCel.XlsAdapter.PresetShapes.xml.gz"), CompressionMode.Decompress, false);
		}
		#endregion

		#region Internal Methods

		internal readonly static Dictionary<string, ActionToken> CcRecipient = PerformCopy();

		private const string AdjName = "adj";

		/// <summary>
		/// The comparison ignores case, so "adj" or "ADJ" gives adjustValue, and "adj1" to "adj10"
		/// give adjustValue through adjustValue+9. "adj0", "adj11" or "adjx" return false with
		/// None.
		/// </summary>
		internal static bool GetChunkName(string CurrentPath, out TShapeOption FooterView)
		{
			FooterView = TShapeOption.None;
			if (!CurrentPath.StartsWith(AdjName, StringComparison.OrdinalIgnoreCase)) return false;

			if (CurrentPath.Length == 3)
			{
				FooterView = TShapeOption.adjustValue;
				return true;
			}

			int Idx;
			if (!Int32.TryParse(CurrentPath.Substring(AdjName.Length), NumberStyles.Integer, CultureInfo.InvariantCulture, out Idx)) return false;
			if (Idx < 1 || Idx > 10) return false;
			FooterView = (TShapeOption)(TShapeOption.adjustValue + Idx - 1);
			return true;
		}

		internal static int ToClrType(int DockItem, string DeclaredKeys)
		{
			// Divides by 0.216 and rounds to the nearest integer, e.g. 10800 gives 50000.
			return Convert.ToInt32(DockItem / 0.216);
		}

		/// <summary>
		/// Multiplies by 0.216 and rounds, e.g. 50000 gives 10800. Results above 21600 are capped
		/// unless PixelOp.ReadInt8 is true for the shape and the option is adjust2Value.
		/// ClientUsername defaults to 10800 and is overridden per shape; for SmileyFace, 16515 is
		/// added after the cap.
		/// </summary>
		internal static long ListProcesses(TShapeOption IndentEnumBody, TShapeType EventEntryHTML, double InPath, out long ClientUsername)
		{
			ClientUsername = 60 * 180;
			long Start = Convert.ToInt64(Math.Round(InPath * 0.216));
			if (Start > 21600)
			{
				if (!(PixelOp.ReadInt8(EventEntryHTML) && IndentEnumBody == TShapeOption.adjust2Value))
				{
					Start = 21600;
				}
			}
			switch (EventEntryHTML)
			{
				case TShapeType.RoundRectangle:
					ClientUsername = 3424;
					break;

				case TShapeType.Parallelogram:
				case TShapeType.Trapezoid:
				case TShapeType.Hexagon:
				case TShapeType.Plus:
				case TShapeType.Can:
				case TShapeType.FlowChartMagneticDisk:
				case TShapeType.Trapezoid2007:
					ClientUsername = 5400;
					break;

				case TShapeType.FlowChartInputOutput:
				case TShapeType.FlowChartPreparation:
				case TShapeType.FlowChartManualOperation:
					ClientUsername = 4320;
					break;

				case TShapeType.Octagon:
					ClientUsername = 6171;
					break;

				case TShapeType.SmileyFace:
					ClientUsername = 17400;
					Start += 16515;
					break;

				default:
					break;
			}

			return Start;
			
		}

		#endregion
	}

}
