using System.Collections.Generic;

namespace FlexCel.Core
{
	public partial class TObjectProperties
	{
		#region Text
		/// <summary>How the text of the object is laid out, or null for the default layout.</summary>
		public TObjectTextProperties FTextProperties { get; set; }
		#endregion

		#region Names a sheet's drawing uses
		/// <summary>The fill of the object (<see cref="TObjectProperties.ShapeFill"/>), under the name the drawing gives it.</summary>
		internal TShapeFill FnDo15 { get { return ShapeFill; } set { ShapeFill = value; } }
		/// <summary>The outline of the object (<see cref="TObjectProperties.ShapeBorder"/>), under the name the drawing gives it.</summary>
		internal TShapeLine LayoutHeight { get { return ShapeBorder; } set { ShapeBorder = value; } }
		/// <summary>The fill of negative values (<see cref="TObjectProperties.InvertedFill"/>), under the name the chart series gives it.</summary>
		internal TShapeFill AnalyzedMethod { get { return InvertedFill; } set { InvertedFill = value; } }
		#endregion

		#region Text overflow
		/// <summary>
		/// What happens to text that does not fit the width of the object, or null to keep what the
		/// shape has.
		/// </summary>
		internal TTextHorzOverflow? YRepeat { get; set; }

		/// <summary>
		/// What happens to text that does not fit the height of the object, or null to keep what the
		/// shape has.
		/// </summary>
		internal TTextVertOverflow? SpinOrbitals { get; set; }
		#endregion

		#region Drawing
		/// <summary>The hyperlink of the object (shape option pihlShape), or null.</summary>
		internal TDrawingHyperlink SourceStep { get; set; }

		/// <summary>The hyperlink the object shows when the mouse is over it, or null.</summary>
		internal TDrawingHyperlink NullResult { get; set; }

		/// <summary>The effects of the object (shadows, glows), or null for none.</summary>
		internal TShapeEffects AllowedSchemes { get; set; }

		/// <summary>The theme effect style the object refers to, or null.</summary>
		internal TEffectStyle TwitterReaders { get; set; }

		/// <summary>The text margins of the object are worked out automatically (inset mode "auto").</summary>
		internal bool GacEntries { get; set; }

		/// <summary>
		/// The id the file gives the object, as "\0s" followed by its number, or null. When set it names the
		/// object before <see cref="TObjectProperties.StaticFields"/>.
		/// </summary>
		internal string JsClustered { get; set; }

		/// <summary>A further text of the object that the drawing keeps with its object record, or null.</summary>
		internal string Invariant { get; set; }

		/// <summary>Where the object starts inside the group that holds it, in the group's units.</summary>
		internal TDrawingPoint LeafRoutes { get; set; }

		/// <summary>The size of the object inside the group that holds it, in the group's units.</summary>
		internal TUISize Opassign { get; set; }

		/// <summary>The objects inside this one when it is a group, in order, or null.</summary>
		internal List<TObjectProperties> Received { get; set; }
		#endregion

		#region Names the readers give the definition of the object
		/// <summary>The definition of the object (<see cref="TImageProperties.LpszClass"/>), under the name a reader gives it.</summary>
		internal TShapeProperties TypeReference { get { return LpszClass; } set { LpszClass = value; } }
		/// <summary>The definition of the object (<see cref="TImageProperties.LpszClass"/>), under the name a reader gives it.</summary>
		internal TShapeProperties SetterMethod { get { return LpszClass; } set { LpszClass = value; } }
		/// <summary>The definition of the object (<see cref="TImageProperties.LpszClass"/>), under the name a reader gives it.</summary>
		internal TShapeProperties BindingMap { get { return LpszClass; } set { LpszClass = value; } }
		/// <summary>The definition of the object (<see cref="TImageProperties.LpszClass"/>), under the name a reader gives it.</summary>
		internal TShapeProperties RightRole { get { return LpszClass; } set { LpszClass = value; } }
		/// <summary>The definition of the object (<see cref="TImageProperties.LpszClass"/>), under the name a reader gives it.</summary>
		internal TShapeProperties TcpPortJson { get { return LpszClass; } set { LpszClass = value; } }
		/// <summary>The definition of the object (<see cref="TImageProperties.LpszClass"/>), under the name a reader gives it.</summary>
		internal TShapeProperties StepComplete { get { return LpszClass; } set { LpszClass = value; } }
		/// <summary>The definition of the object (<see cref="TImageProperties.LpszClass"/>), under the name a reader gives it.</summary>
		internal TShapeProperties NotInScriipt { get { return LpszClass; } set { LpszClass = value; } }
		/// <summary>The definition of the object (<see cref="TImageProperties.LpszClass"/>), under the name a reader gives it.</summary>
		internal TShapeProperties LastFileName { get { return LpszClass; } set { LpszClass = value; } }
		/// <summary>The definition of the object (<see cref="TImageProperties.LpszClass"/>), under the name a reader gives it.</summary>
		internal TShapeProperties CbOldLines { get { return LpszClass; } set { LpszClass = value; } }
		#endregion

		#region Names the readers give the values of spin controls and scroll bars
		/// <summary>The values of a spin control or scroll bar (<see cref="TObjectProperties.IconRect"/>), under the name a reader gives them.</summary>
		internal TSpinProperties IdleWatch { get { return IconRect; } set { IconRect = value; } }
		/// <summary>The values of a spin control or scroll bar (<see cref="TObjectProperties.IconRect"/>), under the name a reader gives them.</summary>
		internal TSpinProperties SlowOperations { get { return IconRect; } set { IconRect = value; } }
		/// <summary>The values of a spin control or scroll bar (<see cref="TObjectProperties.IconRect"/>), under the name a reader gives them.</summary>
		internal TSpinProperties AddedReturns { get { return IconRect; } set { IconRect = value; } }
		/// <summary>The values of a spin control or scroll bar (<see cref="TObjectProperties.IconRect"/>), under the name a reader gives them.</summary>
		internal TSpinProperties StateInEquals { get { return IconRect; } set { IconRect = value; } }
		#endregion

		#region Names the readers give the fill of the object
		/// <summary>The fill of the object (<see cref="TObjectProperties.ShapeFill"/>), under the name a reader gives it.</summary>
		internal TShapeFill DelegateType { get { return ShapeFill; } set { ShapeFill = value; } }
		/// <summary>The fill of the object (<see cref="TObjectProperties.ShapeFill"/>), under the name a reader gives it.</summary>
		internal TShapeFill Readable { get { return ShapeFill; } set { ShapeFill = value; } }
		/// <summary>The fill of the object (<see cref="TObjectProperties.ShapeFill"/>), under the name a reader gives it.</summary>
		internal TShapeFill ActualPos { get { return ShapeFill; } set { ShapeFill = value; } }
		#endregion

		#region Names the readers give the outline of the object
		/// <summary>The outline of the object (<see cref="TObjectProperties.ShapeBorder"/>), under the name a reader gives it.</summary>
		internal TShapeLine PtMaxPosition { get { return ShapeBorder; } set { ShapeBorder = value; } }
		/// <summary>The outline of the object (<see cref="TObjectProperties.ShapeBorder"/>), under the name a reader gives it.</summary>
		internal TShapeLine HalfUp { get { return ShapeBorder; } set { ShapeBorder = value; } }
		/// <summary>The outline of the object (<see cref="TObjectProperties.ShapeBorder"/>), under the name a reader gives it.</summary>
		internal TShapeLine PrepareRecord { get { return ShapeBorder; } set { ShapeBorder = value; } }
		#endregion

		#region Names the readers give the effects of the object
		/// <summary>The effects of the object (<see cref="TObjectProperties.AllowedSchemes"/>), under the name a reader gives it.</summary>
		internal TShapeEffects Verified { get { return AllowedSchemes; } set { AllowedSchemes = value; } }
		/// <summary>The effects of the object (<see cref="TObjectProperties.AllowedSchemes"/>), under the name a reader gives it.</summary>
		internal TShapeEffects FileExists { get { return AllowedSchemes; } set { AllowedSchemes = value; } }
		#endregion

		#region Names the readers give the effect style of the object
		/// <summary>The effect style of the object (<see cref="TObjectProperties.TwitterReaders"/>), under the name a reader gives it.</summary>
		internal TEffectStyle IsLink { get { return TwitterReaders; } set { TwitterReaders = value; } }
		/// <summary>The effect style of the object (<see cref="TObjectProperties.TwitterReaders"/>), under the name a reader gives it.</summary>
		internal TEffectStyle AutoHideSize { get { return TwitterReaders; } set { TwitterReaders = value; } }
		/// <summary>The effect style of the object (<see cref="TObjectProperties.TwitterReaders"/>), under the name a reader gives it.</summary>
		internal TEffectStyle FirstOne { get { return TwitterReaders; } set { TwitterReaders = value; } }
		#endregion

		#region Names the readers give the id the file gives the object
		/// <summary>The id the file gives the object (<see cref="TObjectProperties.JsClustered"/>), under the name a reader gives it.</summary>
		internal string DefaultSchema { get { return JsClustered; } set { JsClustered = value; } }
		/// <summary>The id the file gives the object (<see cref="TObjectProperties.JsClustered"/>), under the name a reader gives it.</summary>
		internal string ExclusiveOr { get { return JsClustered; } set { JsClustered = value; } }
		/// <summary>The id the file gives the object (<see cref="TObjectProperties.JsClustered"/>), under the name a reader gives it.</summary>
		internal string TheLogs { get { return JsClustered; } set { JsClustered = value; } }
		/// <summary>The id the file gives the object (<see cref="TObjectProperties.JsClustered"/>), under the name a reader gives it.</summary>
		internal string RelativeUri { get { return JsClustered; } set { JsClustered = value; } }
		/// <summary>The id the file gives the object (<see cref="TObjectProperties.JsClustered"/>), under the name a reader gives it.</summary>
		internal string QueueNotFound { get { return JsClustered; } set { JsClustered = value; } }
		#endregion
	}
}
