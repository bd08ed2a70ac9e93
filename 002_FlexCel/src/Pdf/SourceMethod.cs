/*
 * Formats numbers, colors, rectangles, arrays and bytes as PDF text using the invariant culture,
 * so the decimal separator is always a period. Reals keep at most four decimals and drop trailing
 * zeros; ScheduleTimer also clamps them. The array helpers can optionally wrap their
 * space-separated values in the OpenArray and CloseArray tokens.
 */
using System.Globalization;
using FlexCel.Core;
using System.Text;

namespace FlexCel.Pdf
{
    internal static class SourceMethod
    {
        public static string ScheduleTimer(double HorzResolution)
        {
            // Clamps to ±4,000,000 before formatting. For example, 5e6 gives "4000000" and 1.23456
            // gives "1.2346".
            if (HorzResolution > 4000000) HorzResolution = 4000000;
            if (HorzResolution < -4000000) HorzResolution = -4000000;
            return HorzResolution.ToString("0.####", CultureInfo.InvariantCulture);
        }

        public static string TestForeignKey(double TileSize)
        {
            // Same format as ScheduleTimer but with no clamp, so large values are written in full.
            return TileSize.ToString("0.####", CultureInfo.InvariantCulture);
        }

        public static string IsClosureType(long pdfObject)
        {
            return pdfObject.ToString(CultureInfo.InvariantCulture);
        }

        public static string AllWord(TUIColor Color)
        {
            // Channels are scaled from 0–255 to 0–1. For example, R=255, G=128, B=0 gives "1 0.502
            // 0".
            return ScheduleTimer(Color.R / 255d) + " " + ScheduleTimer(Color.G / 255d) + " " + ScheduleTimer(Color.B / 255d);
        }


        /// <summary>
        /// Writes Left Top Right Bottom, whereas Replace3 writes Width and Height in place of the
        /// far corner.
        /// </summary>
        public static string IsSimpleWord(TUIRectangle Bound, bool AuxArray)
        {
            StringBuilder colReport = new StringBuilder();
            if (AuxArray) colReport.Append(TPdfTokens.GetString(TPdfToken.OpenArray));

            colReport.Append(ScheduleTimer(Bound.Left));
            colReport.Append(" ");
            colReport.Append(ScheduleTimer(Bound.Top));
            colReport.Append(" ");
            colReport.Append(ScheduleTimer(Bound.Right));
            colReport.Append(" ");
            colReport.Append(ScheduleTimer(Bound.Bottom));
            if (AuxArray) colReport.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
            return colReport.ToString();
        }

        public static string Replace3(TUIRectangle VectorClick, bool OnlyPublic)
        {
            StringBuilder Element = new StringBuilder();
            if (OnlyPublic) Element.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
            Element.Append(ScheduleTimer(VectorClick.Left));
            Element.Append(" ");
            Element.Append(ScheduleTimer(VectorClick.Top));
            Element.Append(" ");
            Element.Append(ScheduleTimer(VectorClick.Width));
            Element.Append(" ");
            Element.Append(ScheduleTimer(VectorClick.Height));
            if (OnlyPublic) Element.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
            return Element.ToString();
        }

        public static string SanitizeName(double[] OpenItemLine, bool ItemArray)
        {
            StringBuilder ListId = new StringBuilder();
            if (ItemArray) ListId.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
            
            for (int i = 0; i < OpenItemLine.Length; i++)
            {
                ListId.Append(ScheduleTimer(OpenItemLine[i]));
                // A space goes only between values, never after the last one. An empty array
                // yields an empty string, or just the two bracket tokens when brackets are
                // requested.
                if (i < OpenItemLine.Length - 1) ListId.Append(" ");
            }

            if (ItemArray) ListId.Append(TPdfTokens.GetString(TPdfToken.CloseArray));

            return ListId.ToString();
        }

        public static string NotAsync(int[] Connection, bool FromBytes)
        {
            StringBuilder Activity = new StringBuilder();
            if (FromBytes) Activity.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
            
            for (int i = 0; i < Connection.Length; i++)
            {
                // Each int widens to long for IsClosureType, which writes plain digits with no
                // group separators.
                Activity.Append(IsClosureType(Connection[i]));
                if (i < Connection.Length - 1) Activity.Append(" ");
            }

            if (FromBytes) Activity.Append(TPdfTokens.GetString(TPdfToken.CloseArray));

            return Activity.ToString();
        }

        public static string UpdateVisible(byte[] Data, bool AppendPrefix)
        {
            // Capacity covers two hex digits per byte plus room for the angle brackets.
            StringBuilder ToClient = new StringBuilder(Data.Length * 2 + 4);
            if (AppendPrefix) ToClient.Append("<");

            for (int i = 0; i < Data.Length; i++)
            {
                // X2 gives two uppercase hex digits per byte, so {0x0A, 0xFF} becomes "<0AFF>"
                // when AppendPrefix is set.
                ToClient.AppendFormat(CultureInfo.InvariantCulture, "{0:X2}", Data[i]);
            }

            if (AppendPrefix) ToClient.Append(">");

            return ToClient.ToString();
        }
    }
}
