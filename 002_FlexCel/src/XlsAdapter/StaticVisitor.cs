/*
 * Holds constants for the workbook file format: OLE storage and stream names for the VBA project,
 * summary information and workbook streams, plus numeric limits. Three properties choose a limit
 * depending on whether FlxConsts.Clustered is TExcelVersion.v97_2003.
 */
using System.Drawing.Drawing2D;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal static class StaticVisitor
	{
        #region VB Constants

        /// <summary>
        /// The root entry name and the VBA stream name joined with NUL characters.
        /// </summary>
        internal static readonly string VariableRefB = "\x00Root Entry\x00" + "_VBA_PROJECT_CUR";
        internal static readonly string[] WrapAlways = new string[] { "_VBA_PROJECT_CUR", "_VBA_PROJECT" };
        /// <summary>
        /// The leading \x0005 character is part of these property-set stream names.
        /// </summary>
        internal static readonly string[] Plurals = new string[] { "\x0005" + "SummaryInformation", "\x0005" + "DocumentSummaryInformation" };
        internal static readonly string[] InvalidMarker = new string[] { "User Names", "Revision Log" };

		internal const string SenderFactory = "Workbook";
		internal const string LatestTasks = "Book";
		internal const string ServerInfo = "\x0005" + "DocumentSummaryInformation";
        internal const string Registered = "\x0005" + "SummaryInformation";
		internal const string MainBus = "PROJECT";
        internal const string MustInherit = "VelvetSweatshop";
        internal const int ChildTokens = 14;

        #endregion

        public const int FoldDataRaw = 4;
        internal const int PRIME1 = 1;
        internal const int TotalFileSize = 56;
        internal const int CompactKey = 1023;

        internal const int TimeSeconds = 1023;
        internal const int ResultMessage = 164;
        internal const int BodyRole = 382;

        /// <summary>
        /// int.MaxValue.
        /// </summary>
        public const int ArrayTarget = 2147483647;
		public const int SzArray = 4;
        public const int Postion = 65535;
        public const int WindowsRuntime = 4050;
        public const int BaseDir = 4112;
        public const int TheRequest = 65534;
        public const int CharSetAnsi = 8223;
        internal const int NeverVerify = 8220;
        /// <summary>
        /// 4 when targeting v97_2003, otherwise ArrayTarget.
        /// </summary>
        public static int RogueProperty { get { return FlxConsts.Clustered == TExcelVersion.v97_2003 ? 4 : ArrayTarget; } }
        /// <summary>
        /// Passes FlxConsts.MaxRowHeight through unchanged.
        /// </summary>
        public static int OtherGuid { get { return FlxConsts.MaxRowHeight; } }
        /// <summary>
        /// WindowsRuntime when targeting v97_2003, otherwise Postion.
        /// </summary>
        public static int UpVotes { get { return FlxConsts.Clustered == TExcelVersion.v97_2003 ? WindowsRuntime : Postion; } }
	}

}
