/*
 * Holds a scale value and a flag, and derives a set of fixed multiples of that scale as read-only
 * properties. A static helper shrinks a rectangle to a horizontally centered, top-aligned upper
 * half.
 */
using System.Linq;
using FlexCel.Core;

namespace FlexCel.Render;

internal struct GuidParser(double TileWidth, bool CountryRegion)
{

	private readonly double ProcessId = TileWidth;

	private readonly bool CachePosition = CountryRegion;

	public bool AnimalProperty => CachePosition;


	public double IsMandatory => 5 * ProcessId;

	public double Substitution => 11 * ProcessId;

	public double AdoUtil => 6 * ProcessId;

	public double IoTHubDeviceId => 6 * ProcessId;

	public double ObjectId => 5 * ProcessId;

	public double DeleteLayer => 4.3 * ProcessId;

	public double SubMissing => 11 * ProcessId;

	public double GenericType => 6.5 * ProcessId;

	public double RewriteHtml => 3 * ProcessId;

	public double MethodHandle => 6.5 * ProcessId;

	public double MarkerType => 1.5 * ProcessId;

	public double PublicKeyToken => 0 * ProcessId;

	public static double IsAmbiguous => 0.8;

	/// <summary>
	/// The helper keeps the rectangle's center. With Width 100 and DateType 0.8, the result starts
	/// at X+10, is 80 wide, and is half as tall as the input.
	/// </summary>
	public static TUIRectangle ReadTokenFrom(ref TUIRectangle OnFailure, double DateType)
	{
		double CurrentReferredLayer = OnFailure.Width * DateType;

		return new TUIRectangle(
			OnFailure.X + OnFailure.Width * (1 - DateType) / 2,
			OnFailure.Y, //Hack, always start from the very top. This makes sure lines accross cells always line up.
			CurrentReferredLayer,
			OnFailure.Height / 2); //Only the top part is included.
	}
}
