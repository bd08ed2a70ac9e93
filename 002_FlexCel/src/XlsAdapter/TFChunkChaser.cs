/*
 * Supplies shape data. Ldsfld is filled once, when the class is first initialized, from a
 * gzip-compressed resource read into a dictionary keyed by name. EmitMethods maps adj names to
 * TShapeOption values, while MozTransform and LineDown2 scale by 0.216 and pick per-shape
 * defaults.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.IO;
using FlexCel.Core;
using System.Globalization;


namespace FlexCel.XlsAdapter
{
    internal static class TFChunkChaser
    {
        static Dictionary<string, ComLogManager> LoadPresetShapes()
        {
            Dictionary<string, ComLogManager> dSerialized = new Dictionary<string, ComLogManager>();

            using (Stream stream = OpenPresetShapesStream())
            {
                using (NodeData df = NodeData.NewObjectId(stream, false))
                {
                    df.OldPosition = "";
                    df.AddKeyword();

                    string s = df.CtorBadXri();
                    // The second AddKeyword must succeed, or loading stops with an internal error.
                    if (!df.AddKeyword())
                    {
                        FlxMessages.ThrowException(FlxErr.ErrInternal);
                    }
                    SparkleGitBin xp = new SparkleGitBin(df);
                    while (!df.AddMembers(s))
                    {
                        // The indexer overwrites, so a repeated name keeps its last value instead
                        // of throwing.
                        string n = df.CreateLookupY(); dSerialized[n] = xp.StatusMessage5(n);
                    }
                }
            }
            return dSerialized;
        }


        private static Stream OpenPresetShapesStream()
        {
            Stream s;
            s = AssemblyHelper.GetFlexCelAssembly().GetManifestResourceStream("FlexCel.XlsAdapter.PresetShapes.xml.gz");
            // A missing resource throws before the GZipStream wraps it. Disposing the returned
            // stream also disposes the resource stream.
            if (s == null)
            {
                FlxMessages.ThrowException(FlxErr.ErrInternal);
            }
            s = new GZipStream(s, CompressionMode.Decompress);
            return s;
        }

        internal static bool EmitMethods(string HasUsers, out TShapeOption CanonicalUrl)
        {
            CanonicalUrl = TShapeOption.None;
            if (!HasUsers.StartsWith("adj", StringComparison.OrdinalIgnoreCase)) return false;
            if (HasUsers.Length == 3)
            {
                CanonicalUrl = TShapeOption.adjustValue;
                return true;
            }

            // NumberStyles.Integer allows surrounding spaces and a sign, but only values 1 to 10
            // pass the range check. adj2 gives 327 + 2 - 1 = 328, and adj10 gives 336.
            int i;
            if (!int.TryParse(HasUsers.Substring(3), NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) return false;
            if (i < 1 || i > 10) return false;
            CanonicalUrl = (TShapeOption)(327 + i - 1);
            return true;
        }

        internal static int MozTransform(int UsageTypes, string KeyFile)
        {
            // The divisor is a double, so the division is floating point, and Convert.ToInt32
            // rounds to nearest with halves going to even. For example, 216 gives 1000.
            return Convert.ToInt32((UsageTypes / 0.216));
        }

        internal static long LineDown2(TShapeOption NoWildcardUri, TShapeType ToplevelTypes, double GeneratedCss, out long QueueCount)
        {
            QueueCount = 10800L;
            // Math.Round sends halves to even, and 100000 gives 21600. Anything over 21600 is
            // clamped there unless FindBaseMember accepts the shape type and the option is
            // adjust2Value.
            long sweepAngle = Convert.ToInt64(Math.Round(GeneratedCss * 0.216));
            if (sweepAngle > 21600L)
            {
                if (!TailWriter.FindBaseMember(ToplevelTypes) || NoWildcardUri != TShapeOption.adjust2Value) sweepAngle = 21600L;
            }

            switch (ToplevelTypes)
            {
                case TShapeType.RoundRectangle: QueueCount = 3424L; break;
                case TShapeType.Parallelogram:
                case TShapeType.Trapezoid:
                case TShapeType.Hexagon:
                case TShapeType.Plus:
                case TShapeType.Can:
                case TShapeType.FlowChartMagneticDisk:
                case TShapeType.Trapezoid2007: QueueCount = 5400L; break;
                case TShapeType.FlowChartInputOutput:
                case TShapeType.FlowChartPreparation:
                case TShapeType.FlowChartManualOperation: QueueCount = 4320L; break;
                case TShapeType.Octagon: QueueCount = 6171L; break;
                // SmileyFace also adds 16515 to the result, and checked turns an overflow into an
                // exception.
                case TShapeType.SmileyFace: QueueCount = 17400L; sweepAngle = checked(sweepAngle + 16515L); break;
            }
            return sweepAngle;
        }

        internal static readonly Dictionary<string, ComLogManager> Ldsfld = LoadPresetShapes();
    }
}
