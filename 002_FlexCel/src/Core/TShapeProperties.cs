using System.Collections.Generic;

namespace FlexCel.Core
{
	/// <summary>
	/// An object of a sheet as its drawing describes it: type, position, options, text and the objects inside it
	/// when it is a group.
	/// </summary>
	public partial class TShapeProperties
	{
		private List<TShapeProperties> FChildren = new List<TShapeProperties>();

		/// <summary>
		/// Creates properties of a visible, printable shape with no options.
		/// </summary>
		public TShapeProperties()
		{
			Visible = true;
			Print = true;
		}

		#region Kind and place
		/// <summary>Kind of object.</summary>
		public TObjectType ObjectType { get; set; }

		/// <summary>Shape type of the drawing.</summary>
		public TShapeType ShapeType { get; set; }

		/// <summary>Id of the shape in its drawing.</summary>
		public long ShapeId { get; set; }

		/// <summary>Name of the shape.</summary>
		public string ShapeName { get; set; }

		/// <summary>Where the shape is, for shapes that are not inside a group.</summary>
		public TClientAnchor Anchor { get; set; }

		/// <summary>Anchor to use for the shape: its own, or that of the group at the top for shapes in a group.</summary>
		public TClientAnchor NestedAnchor { get { return FNestedAnchor ?? Anchor; } set { FNestedAnchor = value; } }
		private TClientAnchor FNestedAnchor;

		/// <summary>The shape is mirrored horizontally.</summary>
		public bool FlipH { get; set; }

		/// <summary>The shape is mirrored vertically.</summary>
		public bool FlipV { get; set; }

		/// <summary>The shape is a connector.</summary>
		public bool IsConnector { get; set; }

		/// <summary>Geometry of the shape, as DrawingML, for shapes that xls files can't describe.</summary>
		public string ShapeGeometry { get; set; }
		#endregion

		#region Paths
		/// <summary>
		/// Path of the shape from the sheet: "\" and the index of each group down to it.
		/// </summary>
		public string ObjectPathAbsolute { get; set; }

		/// <summary>
		/// Path of the shape below the top-level object that holds it, to go with that object's index: <see cref="ObjectPathAbsolute"/>
		/// without its first part ("2" for "\1\2", "2\3" for "\1\2\3"; empty for a top-level object).
		/// </summary>
		public string ObjectPath
		{
			get
			{
				if (string.IsNullOrEmpty(ObjectPathAbsolute)) return ObjectPathAbsolute;
				int i = ObjectPathAbsolute.IndexOf('\\', 1);
				return i < 0 ? string.Empty : ObjectPathAbsolute.Substring(i + 1);
			}
		}

		/// <summary>
		/// Path that names the shape by its id ("|" and the id), which stays valid when other shapes are added
		/// or removed. (A path that starts with "@" names a shape by its name.)
		/// </summary>
		public string ObjectPathShapeId
		{
			get { return "|" + ShapeId.ToString(System.Globalization.CultureInfo.InvariantCulture); }
		}
		#endregion

		#region State
		/// <summary>The shape shows.</summary>
		public bool Visible { get; set; }

		/// <summary>The shape prints.</summary>
		public bool Print { get; set; }

		/// <summary>The shape can't be changed when the sheet is protected.</summary>
		public bool IsLocked { get; set; }

		/// <summary>True when the shape prints: it is marked to print and it is not a hidden comment.</summary>
		public bool IsPrintable
		{
			get { return Print && (ObjectType != TObjectType.Comment || Visible); }
		}
		#endregion

		#region Options and formats
		/// <summary>Options of the shape, as its drawing keeps them.</summary>
		public TShapeOptionList ShapeOptions { get; set; }

		/// <summary>Options that apply to the shape taken from the groups that hold it, or the shape's own.</summary>
		public TShapeOptionList NestedOptions
		{
			get { return ShapeOptions; }
		}

		/// <summary>Fill of the shape, for shapes that have it given as DrawingML.</summary>
		public TShapeFill ShapeFill { get; set; }

		/// <summary>Outline of the shape, for shapes that have it given as DrawingML.</summary>
		public TShapeLine ShapeLine { get; set; }

		/// <summary>Font of the theme the text uses.</summary>
		public TShapeFont ShapeThemeFont { get; set; }

		/// <summary>
		/// True when the shape has a shadow (its shadow flags say it is on).
		/// </summary>
		public bool HasShadow()
		{
			if (ShapeOptions == null) return false;
			return ShapeOptions.AsBool(TShapeOption.fshadowObscured, false, 1);
		}

		/// <summary>
		/// The alternative text of the shape, or an empty string.
		/// </summary>
		public string GetAlternateText()
		{
			if (ShapeOptions == null) return string.Empty;
			return ShapeOptions.AsUnicodeString(TShapeOption.wzDescription, string.Empty);
		}
		#endregion


		#region Text layout
		/// <summary>Rotation of the text (0 none, 1 stacked, 2 up, 3 down).</summary>
		public int TextRotation { get; set; }

		/// <summary>Alignment flags of the text, as in the xls object.</summary>
		public int TextFlags { get; set; }

		/// <summary>The text rotates with the shape.</summary>
		public bool RotateTextWithShape { get; set; }
		#endregion

		#region Children
		/// <summary>Number of shapes inside this one (for groups).</summary>
		public int ChildrenCount
		{
			get { return FChildren.Count; }
		}

		/// <summary>
		/// A shape inside this group (1-based).
		/// </summary>
		public TShapeProperties Children(int index)
		{
			return FChildren[index - 1];
		}

		/// <summary>
		/// Adds a shape to this group.
		/// </summary>
		public void AddChild(TShapeProperties child)
		{
			FChildren.Add(child);
		}

		/// <summary>
		/// Copies into the copy what the other parts of the class hold that must not be shared with it.
		/// </summary>
		partial void CloneParts(TShapeProperties Result);

		/// <summary>
		/// A copy of these properties. The anchors, options, fill, line, theme font, effects and the shapes
		/// inside are copied too, so changing the copy does not change this one; the text is shared.
		/// </summary>
		public TShapeProperties Clone()
		{
			TShapeProperties Result = (TShapeProperties)MemberwiseClone();
			if (Anchor != null) Result.Anchor = (TClientAnchor)Anchor.Clone();
			if (FNestedAnchor != null) Result.FNestedAnchor = (TClientAnchor)FNestedAnchor.Clone();
			if (ShapeOptions != null) Result.ShapeOptions = (TShapeOptionList)ShapeOptions.Clone();
			if (ShapeFill != null) Result.ShapeFill = ShapeFill.Clone();
			if (ShapeLine != null) Result.ShapeLine = ShapeLine.Clone();
			if (ShapeThemeFont != null) Result.ShapeThemeFont = (TShapeFont)ShapeThemeFont.Clone();
			if (ShapeEffects != null) Result.ShapeEffects = (TEffectStyle)ShapeEffects.Clone();
			CloneParts(Result);

			Result.FChildren = new List<TShapeProperties>(FChildren.Count);
			foreach (TShapeProperties child in FChildren)
			{
				Result.FChildren.Add(child.Clone());
			}
			return Result;
		}
		#endregion
	}
}
