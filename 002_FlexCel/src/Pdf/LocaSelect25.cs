/*
 * ETagDto adds selected offsets to one element's DatabaseHelper record. UpdateCommand rewrites the
 * record of element 0 from another element's record. StringMapper applies an ETagDto at element 0
 * after a Previous test. WithView hands back struct copies, so changes take effect only through
 * Command2.
 */
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Pdf
{
internal struct DatabaseHelper
        {
            internal double TheResource;
            internal double OutputModel;
            internal double AccessResult;
            internal double VaryBys;

            /// <summary>
            /// True when either of the first two values is nonzero; LBracketToken does the same for
            /// the last two.
            /// </summary>
            public bool TextWrapping => TheResource != 0 || OutputModel != 0;
            public bool LBracketToken => AccessResult != 0 || VaryBys != 0;
                    }
internal struct ETagDto
            {
                #region Variables
                internal MockSocket TypeDef;

                internal short FnDo2;
                internal short Typename;
                internal short ThreadExecutor;
                internal short TheHarness;
                #endregion

                #region Properties
                public bool Services => (TypeDef & MockSocket.ValidUsername) != 0;

                public bool PreferTable => (TypeDef & MockSocket.SetMemberCall) != 0;

                public bool Partitions => (TypeDef & MockSocket.SetQuota) != 0;

                public bool AllowOverflow => (TypeDef & MockSocket.PublicKeyWrite) != 0;
                #endregion

                #region Utils
                /// <summary>
                /// Counts the set flags among the low eight bits and doubles the count: bits 0 and
                /// 2 set give 4.
                /// </summary>
                internal static int CreateStream(MockSocket IsBsonSymbol)
                {
                    int count = 0;
                    uint mask = 1;
                    for (int i = 0; i < 8; i++)
                    {
                        if ((IsBsonSymbol & (MockSocket)mask) != 0) count += 2;
                        mask <<= 1;
                    }
                    return count;
                }
                #endregion

                internal void Semicolon(MailService JobFiles, int TheImage)
                {
                    DatabaseHelper s = JobFiles.WithView(TheImage);
                    // MyDelegate means no adjustment, so nothing is written back; otherwise each
                    // set flag adds its short to the matching field.
                    if (TypeDef == MockSocket.MyDelegate) return;
                    if (Services) s.TheResource += FnDo2;
                    if (PreferTable) s.OutputModel += Typename;
                    if (Partitions) s.AccessResult += ThreadExecutor;
                    if (AllowOverflow) s.VaryBys += TheHarness;

                    JobFiles.Command2(TheImage, s);
                }
            }

internal struct UpdateCommand
    {
        #region Statics
        public static UpdateCommand EventFilter = new UpdateCommand();
        #endregion

        #region Variables
        public BlendConstant Impersonation;
        public short CurrentOS;
        public short DataReplay;
        public ushort Instance;
        #endregion

        /// <summary>
        /// Maps the kind to 0, 6, 8 or 10; any other kind raises an internal error.
        /// </summary>
        internal int AwaitAwait()
        {
            switch (Impersonation)
            {
                case BlendConstant.Lexeme:
                    return 0;
                case BlendConstant.Optype:
                    return 6;
                case BlendConstant.IdMaxLengh:
                    return 8;
                case BlendConstant.Launched:
                    return 10;
                default:
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                    return -1; //never reached.
            }
        }

        /// <summary>
        /// Does nothing when either command is Lexeme. Otherwise element 0 takes its first two
        /// values from element AllAfter minus an offset. For example, TheResource 500,
        /// InterfaceName 300, CurrentOS 10 and OldProxy.CurrentOS 4 give 500 - (300 - 10 + 4) =
        /// 206. The AccessResult and VaryBys of element 0 are kept.
        /// </summary>
        internal void ReadMapping(UpdateCommand OldProxy, MailService ViewModel, double InterfaceName, double ExpiredMessage, int AllAfter)
        {
            if (Impersonation == BlendConstant.Lexeme || OldProxy.Impersonation == BlendConstant.Lexeme)
                return;

            DatabaseHelper dw = ViewModel.WithView(AllAfter);
            DatabaseHelper dwHeader = ViewModel.WithView(0);
            dwHeader.TheResource = dw.TheResource - (InterfaceName - CurrentOS + OldProxy.CurrentOS);
            dwHeader.OutputModel = dw.OutputModel - (ExpiredMessage - DataReplay + OldProxy.DataReplay);
            ViewModel.Command2(0, dwHeader);
        }

    }
internal class StringMapper : OutRec
    {
        public ETagDto Rankdir;

        /// <summary>
        /// Only GetJsonText is overridden, so this rule always declines through AfterStart; a match
        /// always adjusts element 0.
        /// </summary>
        public override bool GetJsonText(MailService Created, OneExtension BaseCodec, int RegexType, int[] EditMode, int ContainerName, CloudsEffect AppDomainID, ushort NumberScanned)
        {
            if (Previous.EchoEntry(Created.GetIndexer(0)) < 0) return false;
            Rankdir.Semicolon(Created, 0);
            return true;
        }
            }
}
