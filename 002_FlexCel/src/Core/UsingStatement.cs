/*
 * Holds a palette of fixed, fully opaque TUIColor values, exposed as shared static fields. Several
 * names carry identical ARGB components, as grouped below. Each field is set on its own, so
 * changing one leaves the others with the same components as they had.
 */
using TColor = FlexCel.Core.TUIColor;

namespace FlexCel.Core
{
	internal static class UsingStatement
	{
		/// <summary>
		/// Opaque black; MaxLocal, Prefix, ChildObject, Tokens, IsAnonymous and AllTypes use the
		/// same components.
		/// </summary>
		public static TColor ClassSize = TColor.FromArgb(255, 0, 0, 0);
		/// <summary>
		/// Opaque white, also used by Decimal64, ArgExpr, ShowArguments, Address and RootVisual.
		/// </summary>
		public static TColor LastTag = TColor.FromArgb(255, 255, 255, 255);
		public static TColor MaxLocal = TColor.FromArgb(255, 0, 0, 0);
		public static TColor Decimal64 = TColor.FromArgb(255, 255, 255, 255);
		/// <summary>
		/// A medium gray, with red, green and blue all at 180.
		/// </summary>
		public static TColor Fingerprint = TColor.FromArgb(255, 180, 180, 180);
		public static TColor Median = TColor.FromArgb(255, 153, 180, 209);
		public static TColor Prefix = TColor.FromArgb(255, 0, 0, 0);
		public static TColor PurgeStorage = TColor.FromArgb(255, 171, 171, 171);
		/// <summary>
		/// Light gray at 240, repeated in AsLocalTime, IsNLogPresent and OAuthVersion.
		/// </summary>
		public static TColor SuperClassMap = TColor.FromArgb(255, 240, 240, 240);
		/// <summary>
		/// Gray at 160, the same as BytesReceived.
		/// </summary>
		public static TColor Layout = TColor.FromArgb(255, 160, 160, 160);
		public static TColor NumberOfYields = TColor.FromArgb(255, 105, 105, 105);
		public static TColor ObjectName = TColor.FromArgb(255, 227, 227, 227);
		public static TColor ArgExpr = TColor.FromArgb(255, 255, 255, 255);
		public static TColor ChildObject = TColor.FromArgb(255, 0, 0, 0);
		public static TColor Tokens = TColor.FromArgb(255, 0, 0, 0);
		public static TColor String1 = TColor.FromArgb(255, 109, 109, 109);
		/// <summary>
		/// A blue of 51, 153, 255, matched by RequiredArity.
		/// </summary>
		public static TColor IsEverAssigned = TColor.FromArgb(255, 51, 153, 255);
		public static TColor ShowArguments = TColor.FromArgb(255, 255, 255, 255);
		public static TColor RPRealmUri = TColor.FromArgb(255, 0, 102, 204);
		public static TColor DesiredXPos = TColor.FromArgb(255, 244, 247, 252);
		public static TColor CursorId = TColor.FromArgb(255, 191, 205, 219);
		public static TColor IsPreserveSig = TColor.FromArgb(255, 67, 78, 84);
		/// <summary>
		/// Full red and green with blue at 225, which gives a pale yellow.
		/// </summary>
		public static TColor IncludeNdc = TColor.FromArgb(255, 255, 255, 225);
		public static TColor IsAnonymous = TColor.FromArgb(255, 0, 0, 0);
		public static TColor AsLocalTime = TColor.FromArgb(255, 240, 240, 240);
		public static TColor AllTypes = TColor.FromArgb(255, 0, 0, 0);
		public static TColor HttpSession = TColor.FromArgb(255, 200, 200, 200);
		public static TColor Address = TColor.FromArgb(255, 255, 255, 255);
		public static TColor IsNLogPresent = TColor.FromArgb(255, 240, 240, 240);
		public static TColor RootVisual = TColor.FromArgb(255, 255, 255, 255);
		public static TColor BytesReceived = TColor.FromArgb(255, 160, 160, 160);
		public static TColor VirtualMember = TColor.FromArgb(255, 185, 209, 234);
		public static TColor InputBindings = TColor.FromArgb(255, 215, 228, 242);
		public static TColor OAuthVersion = TColor.FromArgb(255, 240, 240, 240);
		public static TColor RequiredArity = TColor.FromArgb(255, 51, 153, 255);
	}
}
