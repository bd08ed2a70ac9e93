using System.Drawing;
using System.Security;
using System.Runtime.ConstrainedExecution;

#if(WPF)
using FlexCel.Render;
using FlexCel.Pdf;
#if(DRAWING)
using FlexCel.Core;
#else
using SkiaSharp;
#endif
#else
#if (MONOMAC)
	using FlexCel.Render;
	using SD = System.Drawing;
	using CG = System.Drawing;
	using ST = System.Text;
	using SC = System.ComponentModel;

#else
	#if(DRAWING || MONOTOUCH || MONODROID || WPFDOC || MONOIOS)
		using FlexCel.Render;
		using FlexCel.Pdf;
		#if(DRAWING || MONOTOUCH || MONODROID || MONOIOS)
			using FlexCel.Core;
		#endif

		
	#else
	#endif
#endif
#endif
namespace FlexCel.Core
{
    /// <summary>
    /// Structure with properties about data bars.
    /// </summary>
    public struct TDrawingConditionalFormatDataBar

    {
        private readonly bool fHasDataBar;
        private readonly bool fHideValues;
        private readonly TUIRectangle fRectangle;
        private readonly TUIColor fFillColor;
        private readonly TUIColor fBorderColor;
        private readonly TUIColor fAxisColor;
        private readonly bool fIsgradient;
        private readonly bool fIsRightToLeft;

        /// <summary>
        /// Creates a new instance of TDrawingConditionalFormatDataBar structure.
        /// </summary>
        public TDrawingConditionalFormatDataBar(bool aHasDataBar, bool aHideValues, TUIRectangle aRectangle,  TUIColor aFillColor,  TUIColor aBorderColor, TUIColor aAxisColor,  bool aIsGradient, bool aIsRightToLeft)
        {
            fHasDataBar = aHasDataBar;
            fHideValues = aHideValues;
            fRectangle = aRectangle;
            fFillColor = aFillColor;
            fBorderColor = aBorderColor;
            fAxisColor = aAxisColor;
            fIsgradient = aIsGradient;
            fIsRightToLeft = aIsRightToLeft;
        }

        /// <summary>
        /// Flag that indicates if this structure has a data bar or not.
        /// </summary>
        public bool HasDataBar
        {
            get
            {
                return fHasDataBar;
            }
        }

        /// <summary>
        /// Flag that indicates whether the values being displayed by the Data Bar are also being displayed in the cell.
        /// </summary>
        public bool HideValues
        {
            get
            {
                return fHideValues;
            }
        }

        /// <summary>
        /// Size and logical position of the data bar relative to the top left corner of the cell.
        /// </summary>
        public TUIRectangle Rectangle
        {
            get
            {
                return fRectangle;
            }
        }

        /// <summary>
        /// Fill color of the data bar.
        /// </summary>
        public TUIColor FillColor
        {
            get
            {
                return fFillColor;
            }
        }

        /// <summary>
        /// Border color of the data bar.
        /// </summary>
        public TUIColor BorderColor
        {
            get
            {
                return fBorderColor;
            }
        }

        /// <summary>
        /// Color of the axis line that is drawn at the value of 0 to divide the data bar into the negative and positive regions.
        /// </summary>
        public TUIColor AxisColor
        {
            get
            {
                return fAxisColor;
            }
        }

        /// <summary>
        /// A flag that indicates if a gradient fill color was applied to the data bar.
        /// </summary>
        public bool IsGradient
        {
            get
            {
                return fIsgradient;
            }
        }

        /// <summary>
        /// A flag that indicates whether the data bar is drawn with a right-to-left orientation.
        /// </summary>
        public bool IsRightToLeft
        {
            get
            {
                return fIsRightToLeft;
            }
        }
    }

    /// <summary>
    /// Structure with properties about an Icon Set.
    /// </summary>
    public struct TDrawingConditionalFormatIconSet
    {
        private readonly bool fHasIcon;
        private readonly bool fHideValues;
        private readonly TConditionalFormatCustomIconDef fIcon;

        /// <summary>
        /// Creates a new instance of TDrawingConditionalFormatIconSet structure.
        /// </summary>
        public TDrawingConditionalFormatIconSet(bool aHasIcon, TConditionalFormatCustomIconDef aIcon, bool aHideValues)
        {
            fHasIcon = aHasIcon;
            if (!aHasIcon)
                fIcon = new TConditionalFormatCustomIconDef(TCondFmtIconSet.None, 0);
            else
                fIcon = aIcon;
            
            fHideValues = aHideValues;
        }

        /// <summary>
        /// Flag that indicates if this structure has an Icon set.
        /// </summary>
        public bool HasIcon
        {
            get
            {
                return fHasIcon;
            }
        }

        /// <summary>
        /// Flag that indicates whether the values being displayed by the Icon Set are also being displayed in the cell.
        /// </summary>
        public bool HideValues
        {
            get
            {
                return fHideValues;
            }
        }

        /// <summary>
        /// Icon that should be drawn
        /// </summary>
        public TConditionalFormatCustomIconDef Icon
        {
            get
            {
                return fIcon;
            }
        }
    }

}
