/*
 * Holds preset values that GetByte writes onto a TObjectProperties. It first fills in a missing
 * object type, IconRect and FTextProperties, then calls SessionEnded. After that it copies guarded
 * values only when they are set and writes the rest unconditionally.
 */
namespace FlexCel.Core
{
    internal class MyOwnUrlMaker 
    {
        /// <summary>
        /// A value of -1 means unset, and GetByte copies each of the six -1 fields only when it is
        /// zero or more.
        /// </summary>
        internal int LoadStore = -1;
        internal int AlwaysShowUi = -1;
        internal int Position2 = -1;
        /// <summary>
        /// Starts at 1 and is always written to IconRect.Incr, unlike the -1 fields.
        /// </summary>
        internal int Reconnecting = 1;
        internal int EnvVar2Value = -1;
        internal int RemoteProxy = -1;
        internal int DependsOn = -1;
        internal bool OriginalChain;
        internal bool EventsJson;
        internal int ChunkEndNumber ;
        internal int InnerContext;
        internal bool[] LanguageRow;
        internal bool IntoAttribute;
        internal string PerfServer;
        internal string MessagePrompt;
        /// <summary>
        /// Used only when the target's object type is still Undefined, so leaving it at Undefined
        /// changes nothing.
        /// </summary>
        internal TObjectType GetterBuilder = TObjectType.Undefined;
        internal TListBoxSelectionType CbLocals;

        public void GetByte(TObjectProperties props)
        {
            if (props.LpszClass.ObjectType == TObjectType.Undefined)
            {
                props.LpszClass.ObjectType = GetterBuilder;
            }

            if (props.IconRect == null)
            {
                props.IconRect = new TSpinProperties();
            }

            if (props.FTextProperties == null)
            {
                props.FTextProperties = new TObjectTextProperties();
            }

            // Runs before any copy, so the values assigned below override whatever it sets on
            // those fields.
            props.SessionEnded();
            if (LoadStore >= 0)
            {
                props.RetryContent.zae2c32864ec34f40844f0c1e90b6a15a = LoadStore;
            }
            if (AlwaysShowUi >= 0)
            {
                props.FCheckboxState = (TCheckboxState)AlwaysShowUi;
            }
            if (PerfServer != null)
            {
                props.FLinkedFmla = PerfServer;
            }
            if (props.RetryContent != null && MessagePrompt != null)
            {
                props.RetryContent.ic0e0cf40b81a458aba5a50e08d52bebd = MessagePrompt;
            }
            if (Position2 >= 0)
            {
                props.IconRect.Dx = Position2;
            }
            if (OriginalChain)
            {
                props.IconRect.IsHorizontal = true;
            }

            // These lines and CbLocals below are unguarded, so zero Min and Max or a null
            // LanguageRow overwrite the target's values.
            props.IconRect.Incr = Reconnecting;
            props.FTextProperties.LockText = EventsJson;
            props.IconRect.Min = InnerContext;
            props.IconRect.Max = ChunkEndNumber;
            props.RetryContent.w08f2ce0423b24151bd6db031a2ca152c = LanguageRow;
            props.FIs3D = IntoAttribute;
            if (EnvVar2Value >= 0)
            {
                props.IconRect.Page = EnvVar2Value;
            }
            if (RemoteProxy >= 0)
            {
                props.RetryContent.kc876cf7374c34e07b6b85cb5cd3e04ae = RemoteProxy;
            }
            props.RetryContent.b493932bc42f8420b995e94fed225291b = CbLocals;

            // Applied last, so a set DependsOn wins over Position2: with Position2 at 3 and
            // DependsOn at 7, Dx ends at 7.
            if (DependsOn >= 0)
            {
                props.IconRect.Dx = DependsOn;
            }
        }
    }
}
