/*
 * Converts between FlexCel core drawing types and System.Drawing: point arrays, matrix elements,
 * color arrays and gradient color blends, each copied element by element into a new array of the
 * same length. ComRelease, ExceptionTest3 and SelectMedia return an empty array for null input,
 * while FormatLong can return null to tell AnyPattern callers to skip drawing.
 */
namespace FlexCel.Draw
{
	internal static class Entity3
	{
		/// <summary>
		/// Each point first goes through MonoSymbolFile.PlusTest, which may adjust it in place in
		/// the caller's array. Null comes back when PlusTest returns true for every point,
		/// including an empty array; one false result keeps the converted points.
		/// </summary>
		public static System.Drawing.PointF[] FormatLong(FlexCel.Core.TPointF[] InnerScheduler)
		{
			bool exists = true;
			System.Drawing.PointF[] pts = new System.Drawing.PointF[InnerScheduler.Length];
			for (int i = 0; i < InnerScheduler.Length; i++)
			{
				if (!FlexCel.Core.MonoSymbolFile.PlusTest(ref InnerScheduler[i])) exists = false;
				pts[i] = new System.Drawing.PointF((float)InnerScheduler[i].X, (float)InnerScheduler[i].Y);
			}

			if (exists) return null;

			return pts;
		}

		/// <summary>
		/// Float matrix elements widened to doubles.
		/// </summary>
		internal static double[] ComRelease(float[] ExitToken)
		{
			if (ExitToken == null) return new double[0];
			
			double[] de = new double[ExitToken.Length];
			for (int i = 0; i < ExitToken.Length; i++)
			{
				de[i] = (double)ExitToken[i];
			}
			return de;
		}

		internal static System.Drawing.Color[] ExceptionTest3(FlexCel.Core.TUIColor[] TextEffects)
		{
			if (TextEffects == null) return new System.Drawing.Color[0];

			System.Drawing.Color[] res = new System.Drawing.Color[TextEffects.Length];
			for (int i = 0; i < TextEffects.Length; i++) res[i] = (System.Drawing.Color)TextEffects[i];
			return res;
		}

		internal static FlexCel.Core.TUIColor[] SelectMedia(System.Drawing.Color[] OffLabel)
		{
			if (OffLabel == null) return new FlexCel.Core.TUIColor[0];

			FlexCel.Core.TUIColor[] ds = new FlexCel.Core.TUIColor[OffLabel.Length];
			for (int i = 0; i < OffLabel.Length; i++) ds[i] = (FlexCel.Core.TUIColor)OffLabel[i];
			return ds;
		}

		/// <summary>
		/// ColorBlend(Count) allocates Positions and Colors of that length, which are then filled
		/// stop by stop.
		/// </summary>
		internal static System.Drawing.Drawing2D.ColorBlend IsCharacter(FlexCel.Core.TUIColorBlend IsNestedPublic)
		{
			System.Drawing.Drawing2D.ColorBlend gp = new System.Drawing.Drawing2D.ColorBlend(IsNestedPublic.Count);
			for (int i = 0; i < IsNestedPublic.Count; i++)
			{
				gp.Positions[i] = (float)IsNestedPublic[i].Position;
				gp.Colors[i] = (System.Drawing.Color)IsNestedPublic[i].Color;
			}
			return gp;
		}

		/// <summary>
		/// The stop count is taken from Positions, so Colors must be at least as long.
		/// </summary>
		internal static FlexCel.Core.TUIColorBlend TestCleanup(System.Drawing.Drawing2D.ColorBlend ReadBufferFull)
		{
			FlexCel.Core.TUIColorBlend ds = new FlexCel.Core.TUIColorBlend(ReadBufferFull.Positions.Length);
			for (int i = 0; i < ReadBufferFull.Positions.Length; i++) ds[i] = new FlexCel.Core.TUIGradientStop(ReadBufferFull.Positions[i], (FlexCel.Core.TUIColor)ReadBufferFull.Colors[i]);
			return ds;
		}
	}
}
