/*
 * Collects fixed limits and string names. MaxItems and MaxFormats choose between two limits on
 * every read according to FlxConsts.Definition, so their values follow that setting when it
 * changes.
 */
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.XlsAdapter
{
    internal static class InsertCommand
    {
        public const int FdAssembly = 4;
        public const int MaxItemsXlsx = int.MaxValue;
        /// <summary>
        /// Ties the v97_2003 item limit to FdAssembly, so changing FdAssembly also changes what
        /// MaxItems returns for that version.
        /// </summary>
        public const int MaxItemsXls = FdAssembly;
        public const int MaxFormatsXlsx = 0xffff;
        public const int MaxFormatsXls = 4050;
        public const int MaxFormatsXlsFile = 4112;
        public const int LastFormatXlsx = 65534;
        public const int NullType = 0x201f;
        /// <summary>
        /// Evaluates to 0x201f - 3 = 0x201c.
        /// </summary>
        internal const int NullTypeBase = NullType - 3;

        /// <summary>
        /// Two names separated by NUL characters, with a leading NUL as well.
        /// </summary>
        internal static readonly string CeqHasValue = "\0Root Entry\0_VBA_PROJECT_CUR";
        /// <summary>
        /// Only v97_2003 gets the limit of 4; every other version gets int.MaxValue.
        /// </summary>
        public static int MaxItems
        {
            get
            {
                if (FlxConsts.Definition == TExcelVersion.v97_2003)
                {
                    return MaxItemsXls;
                }
                else
                {
                    return MaxItemsXlsx;
                }
            }

        }

        public static int MaxRowHeight
        {
            get { return FlxConsts.MaxRowHeight; }
        }

        /// <summary>The same as MaxRowHeight, under the name the row records read.</summary>
        internal static int h54527d7100a04d64900566fe57c5e783 => MaxRowHeight;

        /// <summary>The same as MaxFormats, under the name the row records read.</summary>
        internal static int v6b4fbaefddbb4be58890cbc2a06a5c10 => MaxFormats;
        /// <summary>
        /// v97_2003 yields 4050 and any other version 0xffff. MaxFormatsXlsFile and LastFormatXlsx
        /// are not consulted here.
        /// </summary>
        public static int MaxFormats
        {
            get
            {
                if (FlxConsts.Definition == TExcelVersion.v97_2003)
                {
                    return MaxFormatsXls;
                }
                else
                {
                    return MaxFormatsXlsx;
                }
            }
        }
        internal const string LastdayOffset = "Workbook";
        internal static readonly string[] BlockIndex = ["_VBA_PROJECT_CUR", "_VBA_PROJECT"];
        /// <summary>
        /// Lists TypesEmitted before RunOnce. Both constants start with the character U+0005.
        /// </summary>
        internal static readonly string[] HmacSha512 = [TypesEmitted, RunOnce];
        internal static readonly string[] HtmlFallback = ["User Names", "Revision Log"];
        internal const string ShowNextPage = "Book";
        internal const string RunOnce = "\u0005" + $"DocumentSummaryInformation";
        internal const string TypesEmitted = "\u0005" + "SummaryInformation";
        internal const string AddMore = "PROJECT";
        internal const int PublicKeyAdmin = 1;
        internal const int AccessResult = 56;
        internal const int ModelParent = 1023;
        /// <summary>
        /// Aliases ModelParent, so both values stay at 1023 together.
        /// </summary>
        internal const int TheProperties = ModelParent;
        internal const int ReservedSize = 164;
        internal const int ReservedOffset = 382;
        internal const string StaticClass = "VelvetSweatshop";
        internal const int ShortLimit = 14;
        internal const int StandardScheme = 255;
    }
}
