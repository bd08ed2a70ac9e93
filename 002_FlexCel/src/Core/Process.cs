using System.Drawing;

namespace FlexCel.Core
{
		/// <summary>
		/// Maps System.Drawing system colors to interface colors. The values follow the current
		/// desktop theme when read.
		/// </summary>
		internal static class Process
		{
			
			/// <summary>
			/// Gets the darkest shadow color of 3D controls.
			/// </summary>
			public static TUIColor OrderId { get { return (TUIColor)SystemColors.ControlDarkDark; } }
			
			/// <summary>
			/// Gets the light color of 3D controls.
			/// </summary>
			public static TUIColor LanguageParser { get { return (TUIColor)SystemColors.ControlLight; } }

			/// <summary>
			/// Gets the color of the border color of an active window.
			/// </summary>
			public static TUIColor OverflowAction { get { return (TUIColor)SystemColors.ActiveBorder; } }

			/// <summary>
			/// Gets the background color of the active window's title bar.
			/// </summary>
			public static TUIColor FloatRect { get { return (TUIColor)SystemColors.ActiveCaption; } }
			
			/// <summary>
			/// Gets the background color of the multiple-document interface workspace.
			/// </summary>
			public static TUIColor IsRuntime { get { return (TUIColor)SystemColors.AppWorkspace; } }
			
			/// <summary>
			/// Gets the face color of 3D controls.
			/// </summary>
			public static TUIColor MasterName { get { return (TUIColor)SystemColors.Control; } }
			
			/// <summary>
			/// Gets the backgronud color of controls in 3D view.
			/// </summary>
			public static TUIColor ServerVersion { get { return (TUIColor)SystemColors.ButtonFace; } }
			
			/// <summary>
			/// Gets the color to highlight to on 3d controls.
			/// </summary>
			public static TUIColor IsNestedPublic { get { return (TUIColor)SystemColors.ButtonHighlight; } }

			/// <summary>
			/// Gets the color on the shadow on 3d controls.
			/// </summary>
			public static TUIColor SegmentsCount { get { return (TUIColor)SystemColors.ButtonShadow; } }
			
			/// <summary>
			/// Gets the color of text in controls.
			/// </summary>
			public static TUIColor Matches { get { return (TUIColor)SystemColors.ControlText; } }
			
			/// <summary>
			/// Gets the text color of the active window's title bar.
			/// </summary>
			public static TUIColor HttpMethod { get { return (TUIColor)SystemColors.ActiveCaptionText; } }
			
			/// <summary>
			/// Gets the color of the right of the active window's title bar on a color gradient. 
			/// </summary>
			public static TUIColor IsExtracted { get { return (TUIColor)SystemColors.GradientActiveCaption; } }
			
			/// <summary>
			/// Gets the color of the right of an inactive window's title bar on a color gradient. 
			/// </summary>
			public static TUIColor Parameters { get { return (TUIColor)SystemColors.GradientInactiveCaption; } }
			
			/// <summary>
			/// Gets the color of disabled text.
			/// </summary>
			public static TUIColor Prototype { get { return (TUIColor)SystemColors.GrayText; } }
			
			/// <summary>
			/// Gets the color of the background of selected items.
			/// </summary>
			public static TUIColor FullLength { get { return (TUIColor)SystemColors.Highlight; } }
			
			/// <summary>
			/// Gets the color of the foregorund of selected items.
			/// </summary>
			public static TUIColor Tracking { get { return (TUIColor)SystemColors.HighlightText; } }
			
			/// <summary>
			/// Gets the highlight color of 3D controls.
			/// </summary>
			public static TUIColor CommandNames { get { return (TUIColor)SystemColors.ControlLightLight; } }
			
			/// <summary>
			/// Gets the color of the border color of an inactive window.
			/// </summary>
			public static TUIColor Active { get { return (TUIColor)SystemColors.InactiveBorder; } }
			
			/// <summary>
			/// Gets the color of the background of inactive windows capton titlebar.
			/// </summary>
			public static TUIColor PoolSize { get { return (TUIColor)SystemColors.InactiveCaption; } }
			
			/// <summary>
			/// Gets the color of the text of inactive windows caption titlebar.
			/// </summary>
			public static TUIColor ComboBox { get { return (TUIColor)SystemColors.InactiveCaptionText; } }
			
			/// <summary>
			/// Gets the color of the background of tooltips.
			/// </summary>
			public static TUIColor Param1 { get { return (TUIColor)SystemColors.Info; } }
			
			/// <summary>
			/// Gets the color of the text of tooltips.
			/// </summary>
			public static TUIColor StartLine { get { return (TUIColor)SystemColors.InfoText; } }
			
			/// <summary>
			/// Gets the background color of menus.
			/// </summary>
			public static TUIColor Property { get { return (TUIColor)SystemColors.Menu; } }
			
			/// <summary>
			/// Gets the background color of menu bars.
			/// </summary>
			public static TUIColor IsLiteral { get { return (TUIColor)SystemColors.MenuBar; } }
			
			/// <summary>
			/// Gets the color for highlighted selections in menus.
			/// </summary>
			public static TUIColor IfMatch { get { return (TUIColor)SystemColors.MenuHighlight; } }
			
			/// <summary>
			/// Gets the color of the text in a menu.
			/// </summary>
			public static TUIColor FalseBool { get { return (TUIColor)SystemColors.MenuText; } }
			
			/// <summary>
			/// Gets the color of the background of scrollbars.
			/// </summary>
			public static TUIColor Operator { get { return (TUIColor)SystemColors.ScrollBar; } }
			
			/// <summary>
			/// Gets the background color of the client area of windows.
			/// </summary>
			public static TUIColor ExpandedIcon { get { return (TUIColor)SystemColors.Window; } }
			
			/// <summary>
			/// Gets the color of window frames.
			/// </summary>
			public static TUIColor Envelope { get { return (TUIColor)SystemColors.WindowFrame; } }
			
			/// <summary>
			/// Gets the color of text in the client area of windows.
			/// </summary>
			public static TUIColor Delete { get { return (TUIColor)SystemColors.WindowText; } }
			
			/// <summary>
			/// Gets the shadow color of 3D controls.
			/// </summary>
			public static TUIColor OpenRecent { get { return (TUIColor)SystemColors.ControlDark; } }
		}
}
