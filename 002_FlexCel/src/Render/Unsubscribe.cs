/*
 * Caches one MemberGetter per double key and per distinct-looking format, resolves each font's
 * family name once, and gives entries that share a YyFinal string the same number. TestMerge must
 * run for a format and key before the indexer or AddBeforeStart reads them, since those index the
 * dictionaries directly. Lookups use MyModel, so formats that differ only in fields it ignores
 * share one entry.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.Render
{
	internal class Unsubscribe
	{
		/// <summary>
		/// Outer key is the double passed to TestMerge; inner dictionaries compare formats with
		/// MyModel.
		/// </summary>
		Dictionary<double, Dictionary<TFlxFormat, MemberGetter>> OriginalAsset;
		/// <summary>
		/// Family name per font, as left by the font event handler.
		/// </summary>
		Dictionary<TFlxFont, string> GreenLevels;
		/// <summary>
		/// Maps each YyFinal string to the number of the entry that first registered it.
		/// </summary>
		Dictionary<string, int> IsOriginalFile;

		internal Unsubscribe()
		{
			OriginalAsset = new Dictionary<double, Dictionary<TFlxFormat, MemberGetter>>();
			GreenLevels = new Dictionary<TFlxFont, string>();
			IsOriginalFile = new Dictionary<string, int>();
		}

		public void TestMerge(ExcelFile InPath, IHtmlFontEvent InstanceCache, TFlxFormat Fingerprint, TUIColor ImageId, double ShowWarnings)
		{
			Dictionary<TFlxFormat, MemberGetter> Classes;
			if (!OriginalAsset.TryGetValue(ShowWarnings, out Classes)) 
			{Classes = new Dictionary<TFlxFormat, MemberGetter>(new MyModel()); OriginalAsset.Add(ShowWarnings, Classes);}

			if (Classes.ContainsKey(Fingerprint)) return;

			string Value;
			TFlxFormat NewFormat = Fingerprint;
			if (!GreenLevels.TryGetValue(Fingerprint.Font, out Value))
			{
				string OldVal = Fingerprint.Font.Name;
				string NewVal = OldVal;
				// A name containing a space is quoted before the handler sees it, so A B becomes
				// 'A B'.
				if (OldVal != null && OldVal.IndexOf(' ') >= 0) 
				{
					NewVal = "'" + OldVal + "'";
				}
				// The clone is made only when the font is first seen; formats whose font is
				// already cached pass their own instance.
				NewFormat = (TFlxFormat)Fingerprint.Clone();
				HtmlFontEventArgs NameWord = new HtmlFontEventArgs(InPath, NewFormat.Font, NewVal);
				if (InstanceCache != null) InstanceCache.DoHtmlFont(NameWord);
				Value = NameWord.FontFamily;
				GreenLevels.Add(Fingerprint.Font, Value); 
			}
			// The current count of registered strings is passed as the candidate number; if
			// YyFinal is already known, the stored number replaces it.
			MemberGetter Father = new MemberGetter(InPath, NewFormat, IsOriginalFile.Count, Value, ImageId, ShowWarnings);
 
			int FFile;
			if (IsOriginalFile.TryGetValue(Father.YyFinal, out FFile))
			{
				Father.TheServices = FFile;
			}
			else
			{
				IsOriginalFile.Add(Father.YyFinal, Father.TheServices);
			}
			Classes.Add(Fingerprint, Father);
		}

		/// <summary>
		/// Throws KeyNotFoundException for a pair TestMerge never added; SetCairoColor is the
		/// non-throwing form.
		/// </summary>
		public MemberGetter this[TFlxFormat LocationImage, double BuiltInClient]
		{
			get 
			{
				return OriginalAsset[BuiltInClient][LocationImage];
			}
		}

		internal bool SetCairoColor(TFlxFormat TextSnapshot, double Param2, out MemberGetter HasChildren)
		{
			Dictionary<TFlxFormat, MemberGetter> Classes;
			if (!OriginalAsset.TryGetValue(Param2, out Classes)) 
			{
				HasChildren = default(MemberGetter);
				return false;
			}
			return Classes.TryGetValue(TextSnapshot, out HasChildren);
		}

		internal int LanguageVendor
		{
			get {return IsOriginalFile.Count;}
		}

		public IEnumerable<string> TheCookie
		{
			get {return IsOriginalFile.Keys;}
		}

		/// <summary>
		/// Throws KeyNotFoundException for a string no entry registered.
		/// </summary>
		internal int AddBeforeStart(string OpenFileImpl)
		{
			return IsOriginalFile[OpenFileImpl];
		}
	}

	internal class MyModel: IEqualityComparer<TFlxFormat>
	{
		#region IEqualityComparer<TFlxFormat> Members

		/// <summary>
		/// Solid fills match on foreground color; other fills match on background color and on both
		/// being None or not, so differing non-None patterns with one background are equal. Font
		/// color, size, style, name, both alignments and wrapping must match too.
		/// </summary>
		public bool Equals(TFlxFormat SourceVersion, TFlxFormat Extrainfo)
		{
			if (SourceVersion.FillPattern.Pattern == TFlxPatternStyle.Solid)
			{
				if (Extrainfo.FillPattern.Pattern != TFlxPatternStyle.Solid) return false;
				if (SourceVersion.FillPattern.FgColor != Extrainfo.FillPattern.FgColor) return false;
			}
			else
			{
				if (Extrainfo.FillPattern.Pattern == TFlxPatternStyle.Solid) return false;
				if ((SourceVersion.FillPattern.Pattern == TFlxPatternStyle.None) != (Extrainfo.FillPattern.Pattern == TFlxPatternStyle.None)) return false;
				if (SourceVersion.FillPattern.BgColor != Extrainfo.FillPattern.BgColor) return false;
			}
			if (SourceVersion.Font.Color != Extrainfo.Font.Color) return false;
			if (SourceVersion.Font.Size20 != Extrainfo.Font.Size20) return false;
			if (SourceVersion.Font.Style != Extrainfo.Font.Style) return false;
			if (SourceVersion.Font.Name != Extrainfo.Font.Name) return false;
			if (SourceVersion.HAlignment != Extrainfo.HAlignment) return false;
			if (SourceVersion.VAlignment != Extrainfo.VAlignment) return false;
			if (SourceVersion.WillWrap != Extrainfo.WillWrap) return false;

			return true;
		}

		/// <summary>
		/// Chooses the fill color as Equals does, so formats Equals treats as equal get the same
		/// hash inputs.
		/// </summary>
		public int GetHashCode(TFlxFormat JoinIdentifier)
		{
			return Sorted.SetUserAgent(
				JoinIdentifier.FillPattern.Pattern == TFlxPatternStyle.Solid ? JoinIdentifier.FillPattern.FgColor : JoinIdentifier.FillPattern.BgColor,
				JoinIdentifier.Font.Color,
				JoinIdentifier.Font.Size20,
				(int)JoinIdentifier.Font.Style,
				JoinIdentifier.Font.Name,
				(int)JoinIdentifier.HAlignment,
				(int)JoinIdentifier.VAlignment,
				JoinIdentifier.WillWrap);
		}
		#endregion
	}
}
