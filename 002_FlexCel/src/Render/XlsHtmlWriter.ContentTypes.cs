/*
 * Caches one XmlDocRenderer per distinct format and per double key, and numbers the distinct
 * renderings so identical ones share a number. RenderControl must run for a format and key before
 * the indexer reads them, since the indexer throws KeyNotFoundException otherwise; LoadCljScript
 * is the lookup that does not throw. Font family names are resolved once per font, through the
 * optional HtmlFont event, and reused. Formats are compared with ThreeExtension, so only fill,
 * font, alignment and wrap tell them apart.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

#pragma warning disable 1591 //  Missing XML comment for publicly visible type or member
namespace FlexCel.Render
{
    #region ContentTypes
    internal class ContentTypes
    {
        /// <summary>
        /// The outer key is the double passed with each call; each inner map uses ThreeExtension
        /// equality.
        /// </summary>
        private Dictionary<double, Dictionary<TFlxFormat, XmlDocRenderer>> ExceptionRef;
        private Dictionary<TFlxFont, string> FleurCursor;
        /// <summary>
        /// Maps each renderer's RoundTrip string to the number it got when first seen; numbers run
        /// 0, 1, 2 in order of arrival.
        /// </summary>
        private Dictionary<string, int> FixedString;

        internal ContentTypes()
        {
            ExceptionRef = new Dictionary<double, Dictionary<TFlxFormat, XmlDocRenderer>>();
            FleurCursor = new Dictionary<TFlxFont, string>();
            FixedString = new Dictionary<string, int>();
        }

        public void RenderControl(ExcelFile Valuefff, IHtmlFontEvent TotalIndexSize, TFlxFormat FakeContainer, TUIColor MySyntaxErrors, double ProfileName)
        {
            Dictionary<TFlxFormat, XmlDocRenderer> cfStyles;
            if (!ExceptionRef.TryGetValue(ProfileName, out cfStyles))
            {
                cfStyles = new Dictionary<TFlxFormat, XmlDocRenderer>(new ThreeExtension());
                ExceptionRef.Add(ProfileName, cfStyles);
            }

            // A format equal under ThreeExtension to one already stored for this key is not added
            // again.
            if (cfStyles.ContainsKey(FakeContainer)) return;
            
            string FontFamily;
            TFlxFormat fmt = FakeContainer;
            // Font names holding a space are quoted, e.g. Times New Roman becomes 'Times New
            // Roman', before the HtmlFont event may replace the family.
            if (!FleurCursor.TryGetValue(FakeContainer.Font, out FontFamily))
            {
                string f = FakeContainer.Font.Name;
                string fName = f;
                if (f != null && f.IndexOf(' ') >= 0) fName = '\'' + f + '\'';

                // The format is cloned only when its font is seen the first time; later formats
                // with a cached font go to the renderer as given.
                fmt = (TFlxFormat)FakeContainer.Clone();
                HtmlFontEventArgs fea = new HtmlFontEventArgs(Valuefff, fmt.Font, fName);
                if (TotalIndexSize!=null) TotalIndexSize.DoHtmlFont(fea);
                FontFamily = fea.FontFamily;

                FleurCursor.Add(FakeContainer.Font, FontFamily);
            }

            // FixedString.Count is the number a new RoundTrip string gets; a known string reuses
            // its earlier number, so a third format that renders like the first gets 0 and the
            // count stays at 2.
            XmlDocRenderer tmp = new XmlDocRenderer(Valuefff, fmt, FixedString.Count, FontFamily, MySyntaxErrors, ProfileName);
            int res;
            
            if (FixedString.TryGetValue(tmp.RoundTrip, out res))
            {
                tmp.MaxCopyTime = res;
            }
            else
                FixedString.Add(tmp.RoundTrip, tmp.MaxCopyTime);
  
            cfStyles.Add(FakeContainer, tmp);
            return;
        }

        public XmlDocRenderer this[TFlxFormat ReflectionEx, double ResponseNonce]
        {get{return ExceptionRef[ResponseNonce][ReflectionEx];}}

       /// <summary>
       /// Outputs an empty XmlDocRenderer and false when nothing was added for the key; otherwise
       /// the inner lookup decides.
       /// </summary>
       internal bool LoadCljScript(TFlxFormat IsHoisted, double TypeInstance, out XmlDocRenderer MethodGroup)
        {
            Dictionary<TFlxFormat, XmlDocRenderer> cfStyles;
            if (!ExceptionRef.TryGetValue(TypeInstance, out cfStyles))
            {
                MethodGroup = new XmlDocRenderer();
                return false;
            }

            return cfStyles.TryGetValue(IsHoisted, out MethodGroup);
        }
    
        /// <summary>
        /// The count of distinct RoundTrip strings, which is also the next number to assign.
        /// </summary>
        internal int ItemLayouts
        {
            get 
            {
                return FixedString.Count;
            }
        }

        public IEnumerable<string> CompensateId
        { 
            get
            {
                return FixedString.Keys;
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for a string RenderControl never registered.
        /// </summary>
        internal int RunAndWait(string Basename)
        {
            return FixedString[Basename];
        }
    }

        #region ThreeExtension
        internal class ThreeExtension : IEqualityComparer<TFlxFormat>
        {
            #region IEqualityComparer<TFlxFormat> Members

            /// <summary>
            /// With a solid fill only the foreground color counts; otherwise the background color
            /// counts and both must agree on whether the pattern is none, so two different
            /// non-solid, non-empty patterns with one background are equal. Any property not
            /// checked here is ignored.
            /// </summary>
            public bool Equals(TFlxFormat RangeStop, TFlxFormat MethodCount)
            {
                if (RangeStop.FillPattern.Pattern == TFlxPatternStyle.Solid)
                {
                    if (MethodCount.FillPattern.Pattern != TFlxPatternStyle.Solid) return false;
                    if (RangeStop.FillPattern.FgColor != MethodCount.FillPattern.FgColor) return false; 
                }
                else
                {
                    if (MethodCount.FillPattern.Pattern == TFlxPatternStyle.Solid) return false;
                    if ((RangeStop.FillPattern.Pattern == TFlxPatternStyle.None) != (MethodCount.FillPattern.Pattern == TFlxPatternStyle.None)) return false;
                    if (RangeStop.FillPattern.BgColor != MethodCount.FillPattern.BgColor) return false;
                }

                if (RangeStop.Font.Color != MethodCount.Font.Color) return false;
                if (RangeStop.Font.Size20 != MethodCount.Font.Size20) return false;
                if (RangeStop.Font.Style != MethodCount.Font.Style) return false;
                if (RangeStop.Font.Name != MethodCount.Font.Name) return false;
                if (RangeStop.HAlignment != MethodCount.HAlignment) return false;
                if (RangeStop.VAlignment != MethodCount.VAlignment) return false;
                if (RangeStop.WillWrap != MethodCount.WillWrap) return false;

                return true;
            }

            /// <summary>
            /// Hashes the same fields Equals compares, taking the foreground color for solid fills
            /// and the background otherwise, so equal formats hash alike.
            /// </summary>
            public int GetHashCode(TFlxFormat IsShiftMasked)
            {
                return Reflection.CanExecute(new object[]{ IsShiftMasked.FillPattern.Pattern == TFlxPatternStyle.Solid ? IsShiftMasked.FillPattern.FgColor : IsShiftMasked.FillPattern.BgColor,
                            IsShiftMasked.Font.Color,
                            IsShiftMasked.Font.Size20,
                            (int)IsShiftMasked.Font.Style,
                            IsShiftMasked.Font.Name,
                            (int)IsShiftMasked.HAlignment,
                            (int)IsShiftMasked.VAlignment,
                            IsShiftMasked.WillWrap});
            }

            #endregion
        }
        #endregion
    #endregion
}
