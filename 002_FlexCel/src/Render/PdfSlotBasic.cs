/*
 * Holds the state and lookup tables one export uses. TextUtilities gathers the tables.
 * TableOperators maps a cell to its entries and can return a block of them at once. StatusCode and
 * JpegFormat index hyperlinks and named ranges by top-left cell within a range, and Program
 * compares cell formats only by fill, font, alignment and wrap.
 */
using System;

using System.Drawing;
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.Render
{
    internal class TextUtilities
    {
        internal TableOperators ScrollViewport;
        internal HslColor LabelWidget;
		internal MongoDBRef PendingEvents;
        internal StatusCode DefaultMod;
        internal ChildModel Delimiter;
        internal MSBuildHost GetModules;
        internal TCssInformation OauthVersion;
        internal TSheetSelector SavedCulture;
        internal IHtmlFontEvent Feature;
        internal TUIColor Vruler;

        /// <summary>
        /// Left null by the constructor, unlike the tables above.
        /// </summary>
        internal HelpHost RequestFormat;
        internal JpegFormat PointerRole;

        public TextUtilities(TCssInformation SalePrice, TSheetSelector Values5, IHtmlFontEvent IsInMemberBody, TUIColor Touched)
        {
            SavedCulture = Values5;

            ScrollViewport = new TableOperators();
            LabelWidget = new HslColor();
            PendingEvents = new MongoDBRef();
            DefaultMod = new StatusCode();
            Delimiter = new ChildModel();

            Feature = IsInMemberBody;

            // A null argument is replaced by a TCssInformation built from nulls; GetModules is
            // taken from whichever instance is kept.
            if (SalePrice == null)
                OauthVersion = new TCssInformation(null, null);
            else
                OauthVersion = SalePrice;

            GetModules = OauthVersion.InPattern;
            Vruler = Touched;
        }
    }

    internal class MyThing
    {
        internal int Prepares3;
        internal int Inaccessible;
        internal int NormalSched;
        internal int LerpAlphas;
        internal string GridFSSettings;
        internal bool CallSetter;

        internal bool CatchHandler;
        internal int ConstantIdsVar;

        internal TUISize CurrentLine;
        internal TUIRectangle Ldexception;

        internal TPointF DisableCaches;
        internal string Detach;

        internal string HashEquivKey;
        internal int AsyncMoveNext;

        internal THtmlImageFormat AwaitRole;

        internal string StatsSelector;

        internal MyThing(int ContextFactory, int EmailValidator, int ExpiredMessage, int DbProvider, string RemovePrefix, bool ListBox, bool ValueString, int ExplicitHeight, TUISize PrivateData, TPointF DefaultLocator, TUIRectangle Install, string IsUnhandled, string IsAggregate, int UseExplict, THtmlImageFormat AccessCode, string AccessTokenUrl)
        {
            Prepares3 = ContextFactory;
            Inaccessible = EmailValidator;
            NormalSched = ExpiredMessage;
            LerpAlphas = DbProvider;
            GridFSSettings = RemovePrefix;
            CallSetter = ListBox;
            CatchHandler = ValueString;
            ConstantIdsVar = ExplicitHeight;
            CurrentLine = PrivateData;
            Ldexception = Install;
            DisableCaches = DefaultLocator;
            Detach = IsUnhandled;
            HashEquivKey = IsAggregate;
            AsyncMoveNext = UseExplict;
            AwaitRole = AccessCode;
            StatsSelector = AccessTokenUrl;
        }

    }


    /// <summary>
    /// Keys combine two indexes through DbiSecCon.PerformCopy, as StatusCode does for row and
    /// column; each key holds every entry added for it, in order.
    /// </summary>
    internal class TableOperators: Dictionary<Int64, MyThing[]>
    {
        public void SetParameter(int AllEvents1, int Bootstrapper, MyThing ConsumerId)
        {
            long key = DbiSecCon.PerformCopy(AllEvents1, Bootstrapper);

            MyThing[] existing;
            if (TryGetValue(key, out existing))
            {
                // The array is copied into one a slot longer, not changed in place, so an array
                // handed out earlier keeps its old contents.
                MyThing[] old = new MyThing[existing.Length + 1];
                Array.Copy(existing, 0, old, 0, existing.Length);
                old[existing.Length] = ConsumerId;
                existing = old;
            }
            else
            {
                existing = new MyThing[1];
                existing[0] = ConsumerId;
            }
             this[key] = existing;
        }

        /// <summary>
        /// Scans the MinCount by YadisLocation block whose first cell is (KeepConnection,
        /// CommandMode); 2 by 3 from (5, 1) checks (5, 1) through (6, 3), six lookups. The result
        /// is allocated at the first hit, so it stays null and false is returned when nothing is
        /// found or either count is zero or less.
        /// </summary>
        public bool Macroexpand(int KeepConnection, int CommandMode, int MinCount, int YadisLocation, out MyThing[,][] PresetValues)
        {
            PresetValues = null;
            for (int r = 0; r < MinCount; r++)
                for (int c = 0; c < YadisLocation; c++)
                {
                    MyThing[] cf;
                    if (TryGetValue(DbiSecCon.PerformCopy(KeepConnection + r, CommandMode + c), out cf))
                    {
                        if (PresetValues == null) PresetValues = new MyThing [MinCount, YadisLocation][];
                        PresetValues[r, c] = cf;
                    }
                }
            return PresetValues != null;
        }

    }

    internal class CanvasRenderer
    {
        internal THeaderAndFooterPos ThunkFields;
        internal string ConcatString;

        internal string FAddrTaken;
        internal bool ColumnExpires;

        internal THtmlImageFormat UsingAliases;

        internal CanvasRenderer(THeaderAndFooterPos CharacterClass, string NamingStyle, bool Containers, THtmlImageFormat RunningSince, string StringA)
        {
            ThunkFields = CharacterClass;
            ConcatString = NamingStyle;

            ColumnExpires = Containers;

            UsingAliases = RunningSince;

            FAddrTaken = StringA;
        }
    }


    internal class MongoDBRef: List<CanvasRenderer>
    {
        
    }

  
    /// <summary>
    /// Maps a hyperlink's top-left cell to its index; only that cell has to lie inside the range.
    /// </summary>
    internal class StatusCode : Dictionary<Int64, int>
    {
        internal void TestDistinctDZ(ExcelFile IsAtSafePoint, TXlsCellRange VimTextBuffer)
        {
            // Walks from the last hyperlink down, so when two share a top-left cell the lower
            // index is written last and kept.
            for (int i = IsAtSafePoint.HyperLinkCount; i > 0; i--)
            {
                TXlsCellRange r = IsAtSafePoint.GetHyperLinkCellRange(i);
                if (r.Top >= VimTextBuffer.Top && r.Top <= VimTextBuffer.Bottom && r.Left >= VimTextBuffer.Left && r.Left <= VimTextBuffer.Right)
                {
                    this[DbiSecCon.PerformCopy(r.Top, r.Left)] = i;
                }
            }
        }
    }





    internal class JpegFormat : Dictionary<Action1, TXlsNamedRange>
    {
        /// <summary>
        /// Same scheme for named ranges, limited to names on the active sheet that are not built
        /// in; on a shared top-left cell the lower index is kept.
        /// </summary>
        internal void RemoveAllLinks(ExcelFile IsCharSetAnsi, TXlsCellRange WriteRole)
        {
            for (int i = IsCharSetAnsi.NamedRangeCount; i > 0; i--)
            {
                TXlsNamedRange n = IsCharSetAnsi.GetNamedRange(i);
                if (n.SheetIndex == IsCharSetAnsi.ActiveSheet && !n.BuiltIn)
                    if (n.Top >= WriteRole.Top && n.Top <= WriteRole.Bottom && n.Left >= WriteRole.Left && n.Left <= WriteRole.Right)
                        this[new Action1(n.Top, n.Left)] = n;
            }
        }
    }


    /// <summary>
    /// Two solid fills match on foreground color. Two non-solid fills match when both or neither
    /// are None and their background colors agree, whatever the pattern. A solid fill never matches
    /// a non-solid one.
    /// </summary>
    internal class Program: IEqualityComparer<TFlxFormat>
    {
        public bool Equals(TFlxFormat Adress, TFlxFormat EndRegex)
        {
            if (Adress.FillPattern.Pattern == TFlxPatternStyle.Solid)
            {
                if (EndRegex.FillPattern.Pattern != TFlxPatternStyle.Solid) return false;
                if (Adress.FillPattern.FgColor != EndRegex.FillPattern.FgColor) return false;
            }
            else
            {
                if (EndRegex.FillPattern.Pattern == TFlxPatternStyle.Solid) return false;
                if ((Adress.FillPattern.Pattern == TFlxPatternStyle.None) != (EndRegex.FillPattern.Pattern == TFlxPatternStyle.None)) return false;
                if (Adress.FillPattern.BgColor != EndRegex.FillPattern.BgColor) return false;
            }
            if (Adress.Font.Color != EndRegex.Font.Color) return false;
            if (Adress.Font.Size20 != EndRegex.Font.Size20) return false;
            if (Adress.Font.Style != EndRegex.Font.Style) return false;
            if (Adress.Font.Name != EndRegex.Font.Name) return false;

            if (Adress.HAlignment != EndRegex.HAlignment) return false;
            if (Adress.VAlignment != EndRegex.VAlignment) return false;

            if (Adress.WillWrap != EndRegex.WillWrap) return false;

            return true;
        }

        /// <summary>
        /// Hashes the color Equals compares for that fill kind, plus the same font, alignment and
        /// wrap values, so formats Equals treats as equal always get equal hashes.
        /// </summary>
        public int GetHashCode(TFlxFormat RootUrl)
        {
            return PostalCode.GetSafeModel(new object[]{
                RootUrl.FillPattern.Pattern == TFlxPatternStyle.Solid? RootUrl.FillPattern.FgColor: RootUrl.FillPattern.BgColor,
                RootUrl.Font.Color,
                RootUrl.Font.Size20,
                (int)RootUrl.Font.Style,
                RootUrl.Font.Name,
                (int)RootUrl.HAlignment,
                (int)RootUrl.VAlignment,
                RootUrl.WillWrap});
        }
    }
}
