/*
 * Exposes the system UI colors of System.Drawing.SystemColors as TUIColor values, through 31
 * read-only static properties. Each property maps to exactly one SystemColors member and converts
 * it with an explicit cast. Nothing is cached: every getter reads SystemColors again when it is
 * called, so a change to the system color scheme shows up on the next read.
 */
#region usings

using System.Drawing;
using System.Drawing.Drawing2D;
using FlexCel.Render;

#endregion

namespace FlexCel.Core
{
    [RatioOps]
	internal static class DatabaseSchema
    {
        #region Accessors

        /// <summary>
        /// The property names do not tell which system color they return. When changing or adding a
        /// mapping, go by the SystemColors member on the right, not by the property name.
        /// </summary>
        static public TUIColor AllowDocking { get { return (TUIColor)SystemColors.ControlDarkDark; } }
        static public TUIColor CreateStream { get { return (TUIColor)SystemColors.ControlLight; } }
        static public TUIColor SendFailureIn { get { return (TUIColor)SystemColors.ActiveBorder; } }
        static public TUIColor Tenant { get { return (TUIColor)SystemColors.ActiveCaption; } }
        static public TUIColor ToAbsolute { get { return (TUIColor)SystemColors.AppWorkspace; } }
        /// <summary>
        /// Control, ControlDark (ThreadCount, at the end), ControlDarkDark, ControlLight and
        /// ControlLightLight are five different shades. Swapping two of them changes the drawn tone
        /// without any error.
        /// </summary>
        static public TUIColor Reject { get { return (TUIColor)SystemColors.Control; } }
        static public TUIColor Humidity { get { return (TUIColor)SystemColors.ButtonFace; } }
        static public TUIColor ScrollMode { get { return (TUIColor)SystemColors.ButtonHighlight; } }
        static public TUIColor LastPoint { get { return (TUIColor)SystemColors.ButtonShadow; } }
        static public TUIColor MemberType { get { return (TUIColor)SystemColors.ControlText; } }
        static public TUIColor SomeOtherValue { get { return (TUIColor)SystemColors.ActiveCaptionText; } }
        static public TUIColor IsPublic { get { return (TUIColor)SystemColors.GradientActiveCaption; } }
        static public TUIColor ResourceName { get { return (TUIColor)SystemColors.GradientInactiveCaption; } }
        static public TUIColor DerivedPerson { get { return (TUIColor)SystemColors.GrayText; } }
        /// <summary>
        /// Highlight is the background of selected items and HighlightText is the text drawn on it,
        /// so the two are meant to be used together.
        /// </summary>
        static public TUIColor RelyingParty { get { return (TUIColor)SystemColors.Highlight; } }
        static public TUIColor MaxStackSize { get { return (TUIColor)SystemColors.HighlightText; } }
        static public TUIColor ExecutablePath { get { return (TUIColor)SystemColors.ControlLightLight; } }
        static public TUIColor InputCount { get { return (TUIColor)SystemColors.InactiveBorder; } }
        static public TUIColor Compilation { get { return (TUIColor)SystemColors.InactiveCaption; } }
        static public TUIColor OffsetTable { get { return (TUIColor)SystemColors.InactiveCaptionText; } }
        static public TUIColor Recoverable { get { return (TUIColor)SystemColors.Info; } }
        static public TUIColor Finder { get { return (TUIColor)SystemColors.InfoText; } }
        /// <summary>
        /// Menu, MenuBar, MenuHighlight and MenuText are separate SystemColors members; MenuBar and
        /// MenuHighlight can differ from Menu and Highlight.
        /// </summary>
        static public TUIColor NullOne { get { return (TUIColor)SystemColors.Menu; } }
        static public TUIColor CanBeSet { get { return (TUIColor)SystemColors.MenuBar; } }
        static public TUIColor ErrorReason { get { return (TUIColor)SystemColors.MenuHighlight; } }
        static public TUIColor Mapping { get { return (TUIColor)SystemColors.MenuText; } }
        static public TUIColor HasClrType { get { return (TUIColor)SystemColors.ScrollBar; } }
        static public TUIColor Normalize { get { return (TUIColor)SystemColors.Window; } }
        static public TUIColor LastChild { get { return (TUIColor)SystemColors.WindowFrame; } }
        static public TUIColor KeepDragging { get { return (TUIColor)SystemColors.WindowText; } }
        static public TUIColor ThreadCount { get { return (TUIColor)SystemColors.ControlDark; } }

        #endregion
    }

}
