using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Properties of an object to add to a sheet (a shape, a control or an image): its definition and the
	/// options of controls.
	/// </summary>
	public partial class TObjectProperties : TImageProperties, ICloneable
	{
		/// <summary>
		/// Creates properties of an object with no position that prints.
		/// </summary>
		public TObjectProperties()
		{
			Print = true;
		}

		/// <summary>
		/// Creates properties of an object at anchor.
		/// </summary>
		public TObjectProperties(TClientAnchor anchor, string shapeName)
			: base(anchor, string.Empty, shapeName)
		{
			Print = true;
		}


		/// <summary>
		/// Creates properties of an object with every setting given, as the readers of xlsx drawings start a
		/// shape before they read it: the image settings of <see cref="TImageProperties"/>, the macro, the
		/// linked cell, the further text the object keeps, the checkbox state, the text layout, whether it is
		/// hidden, its title and alternative text, whether it sizes to its text, keeps its aspect ratio, is
		/// drawn in 3-D and is a camera picture, and what happens to text that does not fit it.
		/// </summary>
		internal TObjectProperties(TClientAnchor anchor, string fileName, string shapeName, TCropArea cropArea, long transparentColor,
			int brightness, int contrast, int gamma, bool locked, bool print, bool published, bool disabled, bool defaultSize,
			bool autoFill, bool autoLine, bool autoPictureSize, string macro, string linkedFmla, string objectText, bool isChecked,
			TObjectTextProperties textProperties, bool hidden, string title, string altText, bool autoSize, bool lockAspectRatio,
			bool is3D, bool isCameraObject, TTextHorzOverflow horzOverflow, TTextVertOverflow vertOverflow)
			: base(anchor, fileName, shapeName, cropArea, transparentColor, brightness, contrast, gamma, locked, print, published,
				disabled, defaultSize, autoFill, autoLine, autoPictureSize, title, altText, macro, false, lockAspectRatio, false, false,
				true, isCameraObject)
		{
			FLinkedFmla = linkedFmla;
			Invariant = objectText;
			FCheckboxState = isChecked ? TCheckboxState.Checked : TCheckboxState.Unchecked;
			FTextProperties = textProperties;
			FHidden = hidden;
			FAutoSize = autoSize;
			FIs3D = is3D;
			YRepeat = horzOverflow;
			SpinOrbitals = vertOverflow;
		}

		/// <summary>Fill of the object.</summary>
		public TShapeFill ShapeFill { get; set; }

		/// <summary>Outline of the object.</summary>
		public TShapeLine ShapeBorder { get; set; }

		/// <summary>
		/// Fill of the negative values when the object is the frame of a chart series that inverts them
		/// (the series' invertSolidFillFmt extension), or null.
		/// </summary>
		internal TShapeFill InvertedFill { get; set; }

		/// <summary>Values of spin controls and scroll bars.</summary>
		public TSpinProperties IconRect { get; set; }

		/// <summary>The object is hidden.</summary>
		public bool FHidden { get; set; }

		/// <summary>The text box sizes to its text.</summary>
		public bool FAutoSize { get; set; }

		/// <summary>
		/// The number of the object, which names it when it has no name of its own (a chart numbered 7 is "Chart 7").
		/// </summary>
		public int StaticFields { get; set; }

		/// <summary>Cell linked to the value of the control, as a formula.</summary>
		public string FLinkedFmla { get; set; }

		/// <summary>State of a checkbox or option button.</summary>
		public TCheckboxState FCheckboxState { get; set; }

		/// <summary>
		/// Returns a copy of these properties; the anchor, fill, spin values, hyperlinks, effects and the objects of a group are copied too.
		/// </summary>
		public object Clone()
		{
			TObjectProperties result = (TObjectProperties)MemberwiseClone();
			if (Anchor != null) result.Anchor = (TClientAnchor)Anchor.Clone();
			if (CropArea != null) result.CropArea = (TCropArea)CropArea.Clone();
			if (ShapeFill != null) result.ShapeFill = ShapeFill.Clone();
			if (ShapeBorder != null) result.ShapeBorder = ShapeBorder.Clone();
			if (InvertedFill != null) result.InvertedFill = InvertedFill.Clone();
			if (IconRect != null)
			{
				TSpinProperties sp = IconRect;
				result.IconRect = new TSpinProperties { Min = sp.Min, Max = sp.Max, Incr = sp.Incr, Page = sp.Page, Dx = sp.Dx, IsHorizontal = sp.IsHorizontal };
			}
			CloneLists(result);
			CloneText(result);
			result.SourceStep = TDrawingHyperlink.CloneLink(SourceStep);
			result.NullResult = TDrawingHyperlink.CloneLink(NullResult);
			if (AllowedSchemes != null) result.AllowedSchemes = (TShapeEffects)AllowedSchemes.Clone();
			if (TwitterReaders != null) result.TwitterReaders = (TEffectStyle)TwitterReaders.Clone();
			if (Received != null)
			{
				result.Received = new System.Collections.Generic.List<TObjectProperties>(Received.Count);
				foreach (TObjectProperties child in Received) result.Received.Add(child == null ? null : (TObjectProperties)child.Clone());
			}
			return result;
		}

		/// <summary>Copies the list settings of a combo or list box into result (TObjectProperties.ListsAndGroups.cs).</summary>
		partial void CloneLists(TObjectProperties result);

		/// <summary>Copies the text body into result, so the copy doesn't share its body properties (TObjectProperties.TextBody.cs).</summary>
		partial void CloneText(TObjectProperties result);
	}
}
