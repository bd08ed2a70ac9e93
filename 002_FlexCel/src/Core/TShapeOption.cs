using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Ids of the options (properties) of a shape in an xls drawing.
	/// </summary>
	public enum TShapeOption
	{
		/// <summary>
		/// No option.
		/// </summary>
		None = 0,

		/// <summary>
		/// Protection flags.
		/// </summary>
		fLockAgainstGrouping = 127,

		/// <summary>
		/// Rotation, in 1/65536 of a degree.
		/// </summary>
		Rotation = 4,

		lTxid = 128,

		dxTextLeft = 129,

		dyTextTop = 130,

		dxTextRight = 131,

		dyTextBottom = 132,

		WrapText = 133,

		anchorText = 135,

		txflTextFlow = 136,

		/// <summary>
		/// Text flags.
		/// </summary>
		fFitTextToShape = 191,

		gtextUNICODE = 192,

		gtextRTF = 193,

		gtextSize = 195,

		gtextFont = 197,

		/// <summary>
		/// WordArt flags.
		/// </summary>
		gtextFStrikethrough = 255,

		cropFromTop = 256,

		cropFromBottom = 257,

		cropFromLeft = 258,

		cropFromRight = 259,

		pib = 260,

		pibName = 261,

		pictureTransparent = 263,

		pictureContrast = 264,

		pictureBrightness = 265,

		pictureGamma = 266,

		/// <summary>
		/// Picture flags.
		/// </summary>
		pictureActive = 319,

		geoLeft = 320,

		geoTop = 321,

		geoRight = 322,

		geoBottom = 323,

		shapePath = 324,

		pVertices = 325,

		pSegmentInfo = 326,

		/// <summary>
		/// First adjust value; adjust2Value to adjust8Value follow it.
		/// </summary>
		adjustValue = 327,

		adjust2Value = 328,

		adjust3Value = 329,

		adjust4Value = 330,

		adjust5Value = 331,

		adjust6Value = 332,

		adjust7Value = 333,

		adjust8Value = 334,

		pConnectionSites = 337,

		pConnectionSitesDir = 338,

		xLimo = 339,

		yLimo = 340,

		pAdjustHandles = 341,

		pGuides = 342,

		pInscribe = 343,

		/// <summary>
		/// Geometry flags.
		/// </summary>
		fFillOK = 383,

		fillType = 384,

		fillColor = 385,

		fillOpacity = 386,

		fillBackColor = 387,

		fillBackOpacity = 388,

		fillBlip = 390,

		fillWidth = 393,

		fillHeight = 394,

		fillAngle = 395,

		fillFocus = 396,

		fillToLeft = 397,

		fillToTop = 398,

		fillToRight = 399,

		fillToBottom = 400,

		fillRectLeft = 401,

		fillRectTop = 402,

		fillRectRight = 403,

		fillRectBottom = 404,

		fillShadeColors = 407,

		/// <summary>
		/// Fill flags.
		/// </summary>
		fNoFillHitTest = 447,

		/// <summary>
		/// Same as fNoFillHitTest: the flag that says the shape is filled is one of its bits.
		/// </summary>
		fFilled = fNoFillHitTest,

		lineColor = 448,

		lineOpacity = 449,

		lineBackColor = 450,

		lineWidth = 459,

		lineMiterLimit = 460,

		lineStyle = 461,

		lineDashing = 462,

		lineDashStyle = 463,

		lineStartArrowhead = 464,

		lineEndArrowhead = 465,

		lineStartArrowWidth = 466,

		lineStartArrowLength = 467,

		lineEndArrowWidth = 468,

		lineEndArrowLength = 469,

		lineJoinStyle = 470,

		lineEndCapStyle = 471,

		/// <summary>
		/// Line flags.
		/// </summary>
		fNoLineDrawDash = 511,

		shadowType = 512,

		shadowColor = 513,

		/// <summary>
		/// Secondary color of the shadow.
		/// </summary>
		shadowHighlight = 514,

		shadowOpacity = 516,

		shadowOffsetX = 517,

		shadowOffsetY = 518,

		shadowSecondOffsetX = 519,

		shadowSecondOffsetY = 520,

		shadowScaleXToX = 521,

		shadowScaleYToY = 524,

		shadowOriginX = 528,

		shadowOriginY = 529,

		/// <summary>
		/// Shadow flags.
		/// </summary>
		fshadowObscured = 575,

		/// <summary>
		/// Same as shadowHighlight.
		/// </summary>
		shadowColor2 = shadowHighlight,

		/// <summary>
		/// Same as shadowHighlight.
		/// </summary>
		shadowColorExt = shadowHighlight,

		/// <summary>
		/// Same as shadowHighlight.
		/// </summary>
		shadow2Color = shadowHighlight,

		/// <summary>
		/// Same as shadowHighlight.
		/// </summary>
		shadowColorOld = shadowHighlight,

		/// <summary>
		/// Same as shadowHighlight.
		/// </summary>
		shadowSecondaryColor = shadowHighlight,

		/// <summary>
		/// Same as shadowHighlight.
		/// </summary>
		Secondaryshadow = shadowHighlight,

		c3DExtrusionColor = 647,

		bWMode = 772,

		/// <summary>
		/// Shape flags.
		/// </summary>
		fBackground = 831,

		wzName = 896,

		wzDescription = 897,

		pihlShape = 898,

		pWrapPolygonVertices = 899,

		/// <summary>
		/// Tooltip of the hyperlink of the shape.
		/// </summary>
		hyperlinkHint = 909,

		/// <summary>
		/// Group shape flags.
		/// </summary>
		fPrint = 959,

		tableRowProperties = 929,

		pRelationTbl = 1285,

		dgmConstrainBounds = 1289,

		lineLeftDashStyle = 1359,

		lineTopDashStyle = 1423,

		lineRightDashStyle = 1487,

		lineBottomDashStyle = 1551,

		/// <summary>
		/// The xlsx definition of a shape, kept when it is saved as xls.
		/// </summary>
		xlsxShapeDefinition = 16382
	}
}
