using System;

namespace FlexCel.Core
{
	/// <summary>
	/// The picture of a picture fill: its data, or the index of a picture stored in the file, with the changes applied to it.
	/// This class is immutable.
	/// </summary>
	public class TBlip
	{
		private readonly TBlipCompression FCompressionState;
		private readonly byte[] FPictureData;
		private readonly string FImageFileName;
		private readonly string FContentType;
		private readonly TBlipTransformList FTransforms;
		private readonly int FBlipIndex;
		private readonly ULongConstant FBgEffects;
		private readonly string[] FExtensions;
		private readonly TSVGBlip FSVGBlip;

		/// <summary>
		/// Creates a picture with no changes applied.
		/// </summary>
		/// <param name="aCompressionState">Use the picture was compressed for.</param>
		/// <param name="aPictureData">Bytes of the picture.</param>
		/// <param name="aImageFileName">Name of the file the picture came from, or null.</param>
		/// <param name="aContentType">Mime type of the picture.</param>
		public TBlip(TBlipCompression aCompressionState, byte[] aPictureData, string aImageFileName, string aContentType)
			: this(aCompressionState, aPictureData, aImageFileName, aContentType, null, -1, null, null, TSVGBlip.Empty)
		{
		}

		/// <summary>
		/// Creates a picture with the changes applied to it and its svg version.
		/// </summary>
		internal TBlip(TBlipCompression aCompressionState, byte[] aPictureData, string aImageFileName, string aContentType,
			TBlipTransformList aTransforms, ULongConstant aBgEffects, string[] aExtensions, TSVGBlip aSVGBlip)
			: this(aCompressionState, aPictureData, aImageFileName, aContentType, aTransforms, -1, aBgEffects, aExtensions, aSVGBlip)
		{
		}

		/// <summary>
		/// Creates a picture that can be a reference to a picture stored in the file.
		/// </summary>
		/// <param name="aBlipIndex">Index of the stored picture, or -1 if the picture is aPictureData.</param>
		internal TBlip(TBlipCompression aCompressionState, byte[] aPictureData, string aImageFileName, string aContentType,
			TBlipTransformList aTransforms, int aBlipIndex, ULongConstant aBgEffects, string[] aExtensions, TSVGBlip aSVGBlip)
		{
			FCompressionState = aCompressionState;
			FPictureData = aPictureData;
			FImageFileName = aImageFileName;
			FContentType = aContentType;
			FTransforms = aTransforms;
			FBlipIndex = aBlipIndex;
			FBgEffects = aBgEffects;
			FExtensions = aExtensions;
			FSVGBlip = aSVGBlip ?? TSVGBlip.Empty;
		}

		#region Properties
		/// <summary>Use the picture was compressed for.</summary>
		public TBlipCompression CompressionState => FCompressionState;

		/// <summary>Bytes of the picture. Null when the picture is one stored in the file (see <see cref="BlipIndex"/>).</summary>
		public byte[] PictureData => FPictureData;

		/// <summary>Name of the file the picture came from, or null.</summary>
		public string ImageFileName => FImageFileName;

		/// <summary>Mime type of the picture.</summary>
		public string ContentType => FContentType;

		/// <summary>Changes applied to the picture, or null for none.</summary>
		public TBlipTransformList Transforms => FTransforms;

		/// <summary>Index of the picture stored in the file, or -1 if the picture is <see cref="PictureData"/>.</summary>
		public int BlipIndex => FBlipIndex;

		/// <summary>Picture and changes of the background effects, or null.</summary>
		internal ULongConstant BgEffects => FBgEffects;

		/// <summary>Extensions of the picture as the file stores them, or null.</summary>
		public string[] Extensions => FExtensions;

		/// <summary>The svg version of the picture, or <see cref="TSVGBlip.Empty"/>.</summary>
		public TSVGBlip SVGBlip => FSVGBlip;
		#endregion

		#region Names the sheet's drawing uses
		/// <summary>The changes applied to the picture (<see cref="Transforms"/>).</summary>
		internal TBlipTransformList Rotation => FTransforms;

		/// <summary>The background effects of the picture (<see cref="BgEffects"/>).</summary>
		internal ULongConstant Transparency => FBgEffects;

		/// <summary>The extensions of the picture (<see cref="Extensions"/>).</summary>
		internal string[] AlphaModulateFixed => FExtensions;
		#endregion

		#region Equality
		private static bool SameBytes(byte[] a, byte[] b)
		{
			if (a == b) return true;
			if (a == null || b == null || a.Length != b.Length) return false;
			for (int i = 0; i < a.Length; i++)
			{
				if (a[i] != b[i]) return false;
			}
			return true;
		}

		private static bool SameStrings(string[] a, string[] b)
		{
			if (a == b) return true;
			if (a == null || b == null || a.Length != b.Length) return false;
			for (int i = 0; i < a.Length; i++)
			{
				if (a[i] != b[i]) return false;
			}
			return true;
		}

		/// <summary>
		/// Two pictures are equal when they have the same bytes, names, changes and svg version.
		/// </summary>
		public override bool Equals(object obj)
		{
			TBlip o = obj as TBlip;
			if (o == null) return false;
			return FCompressionState == o.FCompressionState && SameBytes(FPictureData, o.FPictureData) && FImageFileName == o.FImageFileName
				&& FContentType == o.FContentType && TBlipTransformList.Compare(FTransforms, o.FTransforms) == 0 && FBlipIndex == o.FBlipIndex
				&& FBgEffects == o.FBgEffects && SameStrings(FExtensions, o.FExtensions) && SameBytes(FSVGBlip.Data, o.FSVGBlip.Data);
		}

		/// <summary>
		/// Hash code of the picture.
		/// </summary>
		public override int GetHashCode()
		{
			return HashCode.Combine(FCompressionState, FPictureData == null ? 0 : FPictureData.Length, FImageFileName, FContentType, FBlipIndex);
		}
		#endregion
	}
}
