using System;

namespace FlexCel.Core
{
	/// <summary>
	/// A length in a drawing, kept in EMUs (English Metric Units: 914400 an inch, 12700 a point).
	/// </summary>
	public struct TDrawingCoordinate : IComparable<TDrawingCoordinate>, IEquatable<TDrawingCoordinate>
	{
		/// <summary>EMUs in an inch.</summary>
		public const long EmuPerInch = 914400;
		/// <summary>EMUs in a point.</summary>
		public const long EmuPerPoint = 12700;
		/// <summary>EMUs in a pixel at 96 dpi.</summary>
		public const long EmuPerPixel = 9525;

		private readonly long FEmu;

		/// <summary>
		/// A length of emu EMUs.
		/// </summary>
		public TDrawingCoordinate(long emu)
		{
			FEmu = emu;
		}

		/// <summary>The length in EMUs.</summary>
		public long Emu { get { return FEmu; } }

		/// <summary>The length in points.</summary>
		public double Points { get { return FEmu / (double)EmuPerPoint; } }

		/// <summary>The length in inches.</summary>
		public double Inches { get { return FEmu / (double)EmuPerInch; } }

		/// <summary>The length in pixels at 96 dpi.</summary>
		public double Pixels { get { return FEmu / (double)EmuPerPixel; } }

		/// <summary>A length in points.</summary>
		public static TDrawingCoordinate FromPoints(double points) { return new TDrawingCoordinate((long)Math.Round(points * EmuPerPoint)); }

		/// <summary>A length in inches.</summary>
		public static TDrawingCoordinate FromInches(double inches) { return new TDrawingCoordinate((long)Math.Round(inches * EmuPerInch)); }

		/// <summary>A length in centimeters.</summary>
		public static TDrawingCoordinate FromCm(double cm) { return new TDrawingCoordinate((long)Math.Round(cm * 360000)); }

		/// <summary>A length in millimeters.</summary>
		public static TDrawingCoordinate FromMm(double mm) { return new TDrawingCoordinate((long)Math.Round(mm * 36000)); }

		/// <summary>A length in picas (12 points).</summary>
		public static TDrawingCoordinate FromPicas(double picas) { return FromPoints(picas * 12); }

		/// <summary>A length in pixels at 96 dpi.</summary>
		public static TDrawingCoordinate FromPixels(double pixels) { return new TDrawingCoordinate((long)Math.Round(pixels * EmuPerPixel)); }

		internal static TDrawingCoordinate GetMethodImpl(double picas) { return FromPicas(picas); }
		internal static TDrawingCoordinate ShouldSwitch(double picas) { return FromPicas(picas); }
		internal static TDrawingCoordinate OnFinish(double picas) { return FromPicas(picas); }
		internal static TDrawingCoordinate WaitAsync(double picas) { return FromPicas(picas); }
		internal static TDrawingCoordinate GetBitmap(double picas) { return FromPicas(picas); }
		internal static TDrawingCoordinate ReIndex(double picas) { return FromPicas(picas); }
		internal static TDrawingCoordinate CalendarExists(double picas) { return FromPicas(picas); }
		internal static TDrawingCoordinate BeginDelete(double picas) { return FromPicas(picas); }
		internal static TDrawingCoordinate TestQRTZNET152(double pixels) { return FromPixels(pixels); }
		internal static TDrawingCoordinate BatchAsync(double pixels) { return FromPixels(pixels); }
		internal static TDrawingCoordinate Substitute14(double pixels) { return FromPixels(pixels); }

		/// <summary>Compares two lengths.</summary>
		public int CompareTo(TDrawingCoordinate other) { return FEmu.CompareTo(other.FEmu); }

		/// <summary>True when both lengths are equal.</summary>
		public bool Equals(TDrawingCoordinate other) { return FEmu == other.FEmu; }

		/// <inheritdoc />
		public override bool Equals(object obj) { return obj is TDrawingCoordinate && Equals((TDrawingCoordinate)obj); }

		/// <inheritdoc />
		public override int GetHashCode() { return FEmu.GetHashCode(); }

		/// <summary>True when both lengths are equal.</summary>
		public static bool operator ==(TDrawingCoordinate a, TDrawingCoordinate b) { return a.FEmu == b.FEmu; }

		/// <summary>True when the lengths differ.</summary>
		public static bool operator !=(TDrawingCoordinate a, TDrawingCoordinate b) { return a.FEmu != b.FEmu; }
	}
}
