/*
 * Converts arrays of points, floats, colors and gradient stops between the library's own types and
 * System.Drawing types. Where a null input array is checked, it yields an empty result.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using FlexCel.Core;

namespace FlexCel.Draw
{
	internal static class XmlFoldStart
	{
        public static PointF[] ConsiderMethod(TPointF[] RemoteEndPoint)
		{
            // Stays true only while NameMatcher.LookupFile returns true for every point; an empty
            // array also leaves it true, so the method returns null in that case.
            bool allZeros = true;

            PointF[] ret = new PointF[RemoteEndPoint.Length];
            for (int i = 0; i < RemoteEndPoint.Length; i++)
            {
                // LookupFile takes the point by reference, so the coordinates are read only after
                // the call.
                if (!NameMatcher.LookupFile(ref RemoteEndPoint[i])) allZeros = false;
                ret[i] = new PointF((float)RemoteEndPoint[i].X, (float)RemoteEndPoint[i].Y);
            }
            if (allZeros) return null;
            return ret;
		}

        internal static double[] ConvertToChar(Single[] ScrolledWindow)
		{
            if (ScrolledWindow == null) return new double[0];

			double[] ret = new double[ScrolledWindow.Length];
            for (int i = 0; i < ScrolledWindow.Length; i++)
			{
                ret[i] = ScrolledWindow[i];
			}

            return ret;
		}

        internal static Color[] EndingDailyAt(TUIColor[] ItemId)
        {
            if (ItemId == null) return new Color[0];

            Color[] ret = new Color[ItemId.Length];
            for (int i = 0; i < ItemId.Length; i++)
            {
                // Each element goes through the implicit conversion between TUIColor and Color.
                ret[i] = ItemId[i];
            }

            return ret;
        }

        internal static TUIColor[] UpdateSize(Color[] AnyElement)
        {
            if (AnyElement == null) return new TUIColor[0];

            TUIColor[] ret = new TUIColor[AnyElement.Length];
            for (int i = 0; i < AnyElement.Length; i++)
            {
                ret[i] = AnyElement[i];
            }

            return ret;
        }

        internal static ColorBlend VarWrapsVar(TUIColorBlend Indexed)
        {
            ColorBlend ret = new ColorBlend(Indexed.Count);
            for (int i = 0; i < Indexed.Count; i++)
            {
                // Positions are narrowed from double to float for GDI+.
                ret.Positions[i] = (float)Indexed[i].Position;
                ret.Colors[i] = Indexed[i].Color;
            }
            return ret;
        }

        internal static TUIColorBlend GetTableOk(ColorBlend EntityType)
        {
            // Colors is read at each position index, so it must be at least as long as Positions.
            TUIColorBlend ret = new TUIColorBlend(EntityType.Positions.Length);
            for (int i = 0; i < EntityType.Positions.Length; i++)
            {
                ret[i] = new TUIGradientStop(EntityType.Positions[i], EntityType.Colors[i]);
            }
            return ret;
        }
	}
}
