/*
 * Formats numbers, colors, rectangles, arrays and bytes as PDF text, using the invariant culture
 * throughout so the machine's locale cannot change decimal separators. It also holds small
 * dictionary types: a string map that returns null for missing keys, a map from names to fonts,
 * and CustomLanguage. CustomLanguage caches parsed font data and finds where the font file comes
 * from. The order it tries is the font's own tables, an event handler, then font folders, and it
 * throws when no data is found.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    static internal class Resizer
    {
        /// <summary>
        /// Bound used by SkipShouldSkip to clamp values in both directions.
        /// </summary>
        private const double MaxPdfReal = 4e6;

        /// <summary>
        /// Clamps to ±4e6 and prints at most four decimals with no trailing zeros. For example,
        /// 12.345678 gives "12.3457", 5e6 gives "4000000" and 2.0 gives "2".
        /// </summary>
        public static string SkipShouldSkip(double ThreadStack)
        {
            if (ThreadStack > MaxPdfReal)
                ThreadStack = MaxPdfReal;

            if (ThreadStack < -MaxPdfReal)
                ThreadStack = -MaxPdfReal;

            return ThreadStack.ToString("0.####", CultureInfo.InvariantCulture);
        }

       
		/// <summary>
		/// Same format as SkipShouldSkip but without clamping.
		/// </summary>
		public static string BitwiseOr(double ConnectTimeout)
		{
        return ConnectTimeout.ToString("0.####", CultureInfo.InvariantCulture);
		}

        
		public static string GetBytesLength(long CompareToValue)
		{
		return CompareToValue.ToString(CultureInfo.InvariantCulture);
		}

        /// <summary>
        /// Maps 0–255 channels to 0–1. For example, R=255, G=128, B=0 gives "1 0.502 0".
        /// </summary>
        public static string ScaleRectangle(TUIColor PeopleList)
        {
            return SkipShouldSkip((double)PeopleList.R / 255) + " " + SkipShouldSkip((double)PeopleList.G / 255) + " " + SkipShouldSkip((double)PeopleList.B / 255);
        }

        /// <summary>
        /// Writes Left Top Right Bottom, inside array brackets when OriginalAssets is true.
        /// </summary>
        public static string GetCref(TUIRectangle OrderBy, bool OriginalAssets)
        {
            StringBuilder sb = new StringBuilder();
            if (OriginalAssets) sb.Append(BarResolver.GetMethodInfo(TPdfToken.OpenArray));

            sb.Append(SkipShouldSkip(OrderBy.Left));
            sb.Append(" ");
            sb.Append(SkipShouldSkip(OrderBy.Top));
            sb.Append(" ");
            sb.Append(SkipShouldSkip(OrderBy.Right));
            sb.Append(" ");
            sb.Append(SkipShouldSkip(OrderBy.Bottom));

            if (OriginalAssets) sb.Append(BarResolver.GetMethodInfo(TPdfToken.CloseArray));
            return sb.ToString();
        }

        /// <summary>
        /// Same as GetCref, but the last two numbers are Width and Height instead of Right and
        /// Bottom.
        /// </summary>
        public static string NoColoringTest(TUIRectangle IsDouble, bool IsStaticCall)
        {
            StringBuilder sb = new StringBuilder();
            if (IsStaticCall) sb.Append(BarResolver.GetMethodInfo(TPdfToken.OpenArray));

            sb.Append(SkipShouldSkip(IsDouble.Left));
            sb.Append(" ");
            sb.Append(SkipShouldSkip(IsDouble.Top));
            sb.Append(" ");
            sb.Append(SkipShouldSkip(IsDouble.Width));
            sb.Append(" ");
            sb.Append(SkipShouldSkip(IsDouble.Height));

            if (IsStaticCall) sb.Append(BarResolver.GetMethodInfo(TPdfToken.CloseArray));
            return sb.ToString();
        }
       

        /// <summary>
        /// Joins values with single spaces and no trailing space. An empty array gives an empty
        /// string, or just the brackets.
        /// </summary>
        public static string IsSymbolFont(double[] BackingField, bool RotationY)
        {
            StringBuilder sb = new StringBuilder();
            if (RotationY) sb.Append(BarResolver.GetMethodInfo(TPdfToken.OpenArray));
            for (int i = 0; i < BackingField.Length; i++)
            {
                sb.Append(Resizer.SkipShouldSkip(BackingField[i]));
                if (i < BackingField.Length - 1)
                    sb.Append(" ");
            }
            if (RotationY) sb.Append(BarResolver.GetMethodInfo(TPdfToken.CloseArray));
            return sb.ToString();
        }

        /// <summary>
        /// Integer version of IsSymbolFont, with the same spacing and bracket rules.
        /// </summary>
        public static string SetHint(int[] DeletedSize, bool ConceptId)
        {
            StringBuilder sb = new StringBuilder();
            if (ConceptId) sb.Append(BarResolver.GetMethodInfo(TPdfToken.OpenArray));
            for (int i = 0; i < DeletedSize.Length; i++)
            {
                sb.Append(GetBytesLength(DeletedSize[i]));
                if (i < DeletedSize.Length - 1)
                    sb.Append(" ");
            }
            if (ConceptId) sb.Append(BarResolver.GetMethodInfo(TPdfToken.CloseArray));
            return sb.ToString();
        }

        /// <summary>
        /// Writes two uppercase hex digits per byte, optionally in angle brackets; {0x0A, 0xFF}
        /// gives "&lt;0AFF&gt;". The initial capacity covers the digits plus both brackets.
        /// </summary>
        public static string IsDbReference(byte[] FilteredItems, bool DoubleN)
        {
            StringBuilder sb = new StringBuilder(FilteredItems.Length * 2 + 4);
            if (DoubleN) sb.Append("<");
            for (int i = 0; i < FilteredItems.Length; i++)
            {
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0:X2}", FilteredItems[i]);
            }

            if (DoubleN) sb.Append(">");
            return sb.ToString();
        }
    }

    #region NoopPublisher
    /// <summary>
    /// Stores a list of dictionary entries, taking into account that the
    /// key could have case differences in string keys. (like the unit of measure
    /// "in"-"IN") 
    /// </summary>
    internal class NoopPublisher : Dictionary<string, string>
    {
        /// <summary>
        /// True selects case-insensitive ordinal keys, so "in" and "IN" hit one entry; false
        /// compares exactly.
        /// </summary>
        internal NoopPublisher(bool PropertyA)
            : base(PropertyA ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal)
        {
        }

        /// <summary>
        /// Hides the base indexer, so reading a missing key returns null instead of throwing. This
        /// applies only when the object is used through a NoopPublisher reference.
        /// </summary>
        internal new string this[string WriteLineImpl]
        {
            get
            {
                string FieldB;
                if (base.TryGetValue(WriteLineImpl, out FieldB)) return FieldB;
                return null;
            }
            set
            {

                base[WriteLineImpl] = value;
            }
        }
    }
    #endregion

    internal sealed class AdoAdapter 
        :
        Dictionary<string, ObservedChange>
    {
        /// <summary>
        /// Null until Inverse is called; each call replaces it with a new empty list.
        /// </summary>
        internal List<string> WithoutSource;

        public AdoAdapter()
        {
        }

        internal void Inverse()
        {
            WithoutSource = new List<string>();
        }
    }

    internal sealed class CustomLanguage : Dictionary<string, TPairValueRecordComparer>
    {
        /// <summary>
        /// Set after a SecurityException while reading the system font folder. It is static and
        /// never cleared here, so later lookups skip that folder.
        /// </summary>
        static bool ToTest;

        /// <summary>
        /// Loads the font data on every call and computes RestartMessage. Italic or Bold is added
        /// when the caller asks for it and the font's own flags lack it. Then it returns the cached
        /// entry for the key, or stores a new one.
        /// </summary>
        public TPairValueRecordComparer Ignore(TUIFont Quoting,
            OverrideIgnore BinaryValue, bool ElseBlock, TPdfType Asserted, out TUIFontStyle RestartMessage)
        {

            TPairValueRecordComparer FieldRoute;
            JobStoreCMT ler = new JobStoreCMT(new Example(OnAgeChanging(Quoting, BinaryValue)), Quoting.Name);
            RestartMessage = TUIFontStyle.Regular;
            TUIFontStyle MsgPoint = TSinglePosFormat2.ReOpenDb(ler.RemovalLength);
            if (Quoting.Italic && (MsgPoint & TUIFontStyle.Italic) == TUIFontStyle.Regular) RestartMessage |= TUIFontStyle.Italic;
            if (Quoting.Bold && (MsgPoint & TUIFontStyle.Bold) == TUIFontStyle.Regular) RestartMessage |= TUIFontStyle.Bold;

            // The "1" or "0" prefix keeps entries for the same font apart depending on ElseBlock.
            string FieldB = ler.Public;
            if (ElseBlock)
                FieldB = "1" + FieldB;
            else
                FieldB = "0" + FieldB;

            if (base.TryGetValue(FieldB, out FieldRoute)) return FieldRoute;
            
            FieldRoute = new TPairValueRecordComparer(ElseBlock, ler, Asserted);
            base[FieldB] = FieldRoute;
            return FieldRoute;
        }

        /// <summary>
        /// Tries the font's own TTF tables, then a GetFontData handler that sets Applied. Only then
        /// does it search a folder: the system fonts folder, the Android "fonts" assets, a folder
        /// from the GetFontFolder event, and last the Linux or assembly-relative folder.
        /// </summary>
        private static SeatUpdated OnAgeChanging(TUIFont PropertyB, OverrideIgnore Humidity)
        {
            if (PropertyB.SupportsTTFTables())
                return JobStoreCMT.SetGroups(delegate(uint Guilty) { return PropertyB.GetTTFTable(Guilty); }, PropertyB.Name);
            
            if (Humidity.LineDown1())
            {
                GetFontDataEventArgs FieldArgs = new GetFontDataEventArgs(PropertyB);
                Humidity.InstanceMethod(FieldArgs);
                if (FieldArgs.Applied) return new SeatUpdated(FieldArgs.FontData);
            }

            string ModeName;
            try
            {
                string NonSQLException = null;

                if (!ToTest)
                {
                    #pragma warning disable 618
                    NonSQLException = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
                    #pragma warning restore 618
                }

                if (NonSQLException != null && System.IO.Directory.Exists(NonSQLException)) ModeName = NonSQLException; else ModeName = null;
            }
            catch (System.Security.SecurityException)
            {
                //for this app we need to have permission to read from folders, if we don't
                //have it, it is better to load the font embedded in the assembly.
                ToTest = true;
                ModeName = null;
            }
            // When no system folder is usable, the Android asset "fonts" directory is used if it
            // lists any entries.
            if (ModeName == null || !System.IO.Directory.Exists(ModeName))
            {
                if (Android.App.Application.Context.Assets.List("fonts").Length > 0)
                    ModeName = BarResolver.GetMethodInfo(TPdfToken.AssetId) + "fonts";
            }

            if (Humidity.BlobSizeHeader())
            {
                GetFontFolderEventArgs FieldArgs = new GetFontFolderEventArgs(PropertyB, ModeName);
                Humidity.Constructor(FieldArgs);
                if (FieldArgs.Applied) ModeName = FieldArgs.FontPath;
            }

            // Last resorts are the Linux font folder if it exists, otherwise a font folder beside
            // the assembly.
            if (ModeName == null || ModeName.Length == 0)
            {
                if (System.IO.Directory.Exists(BarResolver.GetMethodInfo(TPdfToken.LinuxFontFolder)))
                    ModeName = BarResolver.GetMethodInfo(TPdfToken.LinuxFontFolder);
                else
                    ModeName = Path.Combine(Path.GetDirectoryName(ListAuto.RudeAbort().Location), BarResolver.GetMethodInfo(TPdfToken.FontFolder));
            }

            // Adds a trailing separator so a file name can be appended. Asset paths are left
            // unchanged.
            if (ModeName != null && ModeName.Length > 0 && !ModeName.StartsWith(BarResolver.GetMethodInfo(TPdfToken.AssetId), StringComparison.Ordinal) &&
                ModeName[ModeName.Length - 1] != Path.DirectorySeparatorChar)
                ModeName += Path.DirectorySeparatorChar.ToString();

            SeatUpdated Hmmm = AfterPipeline.ViewFactory(PropertyB, ModeName);
            // A MapFunction of 0 means the loader found no usable data, which raises a
            // font-not-found error.
            if (Hmmm.MapFunction == 0)
                PdfMessages.ThrowException(PdfErr.ErrFontNotFound, PropertyB.Name);

            return Hmmm;
        }
    }
}
