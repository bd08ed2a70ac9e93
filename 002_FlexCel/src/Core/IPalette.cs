/*
 * Helpers for drawing text properties, cached palette colors and a shared font cache. LiteralExpr
 * is a set of mutable fields that OldPassword seeds from TDrawingTextProperties.Empty and
 * GetFieldProps packs back into a TDrawingTextProperties. GuidUtil stores a color together with
 * the palette version, index, theme color and ARGB it was resolved from, and AssertGlobal checks
 * whether they still match. InsertsEntity is a reference-counted font cache keyed by size, name
 * and style.
 */
using System;
using FlexCel.Core;
using System.Drawing;
using System.Collections.Generic;

namespace FlexCel.Core
{
	internal struct LiteralExpr
	{
		public TFillStyle ResetUser;
		public TLineStyle KeyComparer;
		public TEffectProperties SerializeJson;
		public TDrawingColor? LineEnd;
		public TDrawingUnderline DwFlags;
		public TThemeTextFont? DbResult;
		public TThemeTextFont? WriteLog;
		public TThemeTextFont? TypeResolver;
		public TThemeTextFont? PriClassBase;
		public TDrawingHyperlink StateHasItems;
		public TDrawingHyperlink Password;
		public bool CursorIds;
		public TDrawingTextAttributes HeadRequest;

		public TDrawingTextProperties GetFieldProps()
		{
			return new TDrawingTextProperties(ResetUser, KeyComparer, SerializeJson, LineEnd, DwFlags, DbResult, WriteLog, TypeResolver, PriClassBase, StateHasItems, Password, CursorIds, HeadRequest);
		}

		static public LiteralExpr OldPassword
		{
			get
			{
				TDrawingTextProperties I = TDrawingTextProperties.Empty;
				return new LiteralExpr
				{ 
					ResetUser = I.Fill,
					KeyComparer = I.Line,
					SerializeJson = I.Effects,
					LineEnd = I.Highlight,
					DwFlags = I.Underline,
					DbResult = I.Latin,
					WriteLog = I.EastAsian,
					TypeResolver = I.ComplexScript,
					PriClassBase = I.Symbol,
					StateHasItems = I.HyperlinkClick,
					Password = I.HyperlinkMouseOver,
					CursorIds = I.RightToLeft,
					HeadRequest = I.Attributes
				};
			}
		}

	}

	internal struct GuidUtil
	{
		internal TExcelColor Culture;
		internal int RelatedFinder;
		internal TDrawingColor TheSecondChain;
		internal int TheDictionary;
		internal int ResizeCursorW;

		internal bool AssertGlobal(TExcelColor CloseInput, IFlexCelPalette Unmute)
		{
			if (ResizeCursorW != Unmute.GetColorPaletteVersion()) return false;
			// Indexes below 1 are shifted up by 8 before the range check. For example, 0 becomes 8
			// and -3 becomes 5, while -8 becomes 0 and is rejected.
			var I = TheDictionary < 1? TheDictionary + 8 : TheDictionary;
			if (I <= 0 || I > 56) return false;

			if (Culture != CloseInput) return false;

			TUIColor Color = Unmute.GetColorPalette(I);

			// The theme color is compared only for theme colors, so a theme change invalidates the
			// entry even when the palette version has not changed.
			if (CloseInput.ColorType == TColorType.Theme && Unmute.GetColorTheme(CloseInput.Theme) != TheSecondChain)
				return false;

			return Color.ToArgb() == RelatedFinder;
		}
	}

    internal sealed class SkipException : Dictionary<CustomMod, TParsedToken>
    {
        public SkipException()
        {
        }
    }

	internal class InsertsEntity : IDisposable
	{
        private readonly SkipException NoMessageBody;

		int OutputModel;

		const int StateLock = 20;

		#region Constructor\Destructor

		internal InsertsEntity()
		{
			NoMessageBody = new SkipException();
			OutputModel = 1;
		}

        internal void MaybeConvert()
		{
			foreach (TParsedToken I in NoMessageBody.Values)
			{
				I.Dispose();
			}
			NoMessageBody.Clear();
		}

		internal void ReadChar()
		{
            checked{OutputModel++;}
		}

		internal InsertsEntity ExecuteAsGet()
		{
			// The count starts at 1 in the constructor and never goes below zero. Whenever it ends
			// at zero, every cached font is disposed and null is returned, so callers should
			// replace their reference with the result.
			if (OutputModel > 0) checked{OutputModel--;}
			if (OutputModel == 0)
			{
                Dispose();
				return null;
			}
			return this;
		}

		#endregion

		internal TUIFont VisitNewLine(TFlxFont FlxFont, double Factor)
		{
			// Size20 is divided by 20 and then scaled. For example, 220 with Factor 1.5 gives
			// 16.5, and any result under 1 is raised to 1.
			double Size = Math.Max((FlxFont.Size20 / 20.0) * Factor, 1);

			TUIFontStyle Style = ExcelFont.ConvertFontStyle(FlxFont);
			CustomMod Key = new CustomMod(Size, FlxFont.Name, Style);

			TParsedToken Value = null;
			// A cache hit bumps the stored counter and returns the existing font. Only a miss
			// creates a font and stores it.
			if (NoMessageBody.TryGetValue(Key, out Value))
			{
				checked{Value.ThisAssembly++;}
				return Value.Negation;
			}
			TUIFont F = ExcelFont.CreateFont(FlxFont.Name, Size, Style);
			NoMessageBody[Key] = new TParsedToken(F);
			return F;
		}

		#region IDisposable Members

		public void Dispose()
		{
			MaybeConvert();
            GC.SuppressFinalize(this);
		}

		#endregion
	}

}
