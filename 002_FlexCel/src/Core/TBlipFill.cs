using System;

namespace FlexCel.Core
{
	/// <summary>
	/// A fill with a picture, stretched or tiled. This class is immutable.
	/// </summary>
	public class TBlipFill : TFillStyle
	{
		private readonly int FDpi;
		private readonly bool FRotateWithShape;
		private readonly TBlip FBlip;
		private readonly TDrawingRelativeRect? FSourceRect;
		private readonly TBlipFillMode FFillMode;

		/// <summary>
		/// Creates a picture fill.
		/// </summary>
		/// <param name="aDpi">Resolution of the picture, or 0 to use the one of the picture.</param>
		/// <param name="aRotateWithShape">Whether the picture turns when the shape turns.</param>
		/// <param name="aBlip">The picture.</param>
		/// <param name="aSourceRect">Part of the picture that is used, as fractions cut from each side; null for the whole picture.</param>
		/// <param name="aFillMode">Whether the picture is stretched or tiled; null when not set.</param>
		public TBlipFill(int aDpi, bool aRotateWithShape, TBlip aBlip, TDrawingRelativeRect? aSourceRect, TBlipFillMode aFillMode)
		{
			FDpi = aDpi;
			FRotateWithShape = aRotateWithShape;
			FBlip = aBlip;
			FSourceRect = aSourceRect;
			FFillMode = aFillMode;
		}

		/// <summary>Resolution of the picture, or 0 to use the one of the picture.</summary>
		public int Dpi => FDpi;

		/// <summary>Whether the picture turns when the shape turns.</summary>
		public bool RotateWithShape => FRotateWithShape;

		/// <summary>The picture.</summary>
		public TBlip Blip => FBlip;

		/// <summary>Part of the picture that is used, as fractions cut from each side; null for the whole picture.</summary>
		public TDrawingRelativeRect? SourceRect => FSourceRect;

		/// <summary>Whether the picture is stretched or tiled; null when not set.</summary>
		public TBlipFillMode FillMode => FFillMode;

		/// <inheritdoc />
		public override TFillStyleType FillStyleType => TFillStyleType.Blip;

		/// <summary>Two picture fills are equal when all their properties are.</summary>
		public override bool Equals(object obj)
		{
			TBlipFill o = obj as TBlipFill;
			return o != null && FDpi == o.FDpi && FRotateWithShape == o.FRotateWithShape && Equals(FBlip, o.FBlip)
				&& Equals(FSourceRect, o.FSourceRect) && Equals(FFillMode, o.FFillMode);
		}

		/// <summary>Hash code of the fill.</summary>
		public override int GetHashCode()
		{
			return HashCode.Combine(FDpi, FRotateWithShape, FBlip, FSourceRect, FFillMode);
		}
	}
}
