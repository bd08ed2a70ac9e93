/*
 * Routes font-related callbacks through two handler sets, a per-instance one and a static one
 * shared by all instances, with the instance set taking precedence. Each query method reports
 * whether either set has that handler, and each dispatch method passes the stored sender object
 * and the event args to the instance handler first, then the shared one. The font-folder-not-found
 * action follows the same precedence.
 */
namespace FlexCel.Pdf
{
    internal class RareFields 
    {
        /// <summary>
        /// Shared by every instance, so handlers assigned here reach all instances unless an
        /// instance's own handler takes precedence.
        /// </summary>
        internal static readonly StoreResponses Recurse = new StoreResponses();

        [FlexCel.Core.WeakRef]
        private object Threading;
        internal StoreResponses Adorner;

        public RareFields(object RouteName)
        {
            Threading = RouteName;
            Adorner = new StoreResponses(); 
        }

        internal bool OnQueryCursor()
        {
            return Recurse.VisibleObjects != null || Adorner.VisibleObjects != null;
        }

        internal void AddJob(GetFontDataEventArgs SendCallbacks)
        {
            if (Adorner.VisibleObjects != null)
            {
                Adorner.VisibleObjects(Threading, SendCallbacks);
                // When the instance handler sets Applied, the shared handler is skipped; otherwise
                // both run, in this order.
                if (SendCallbacks.Applied) return;
            }
            if (Recurse.VisibleObjects != null)
            {
                Recurse.VisibleObjects(Threading, SendCallbacks);

                if (SendCallbacks.Applied) return;
            }
        }

        internal bool GetExpires()
        {
            return Recurse.AllocSize != null || Adorner.AllocSize != null;
        }

        internal void AddBoxing(GetFontFolderEventArgs StateMachine)
        {
            if (Adorner.AllocSize != null)
            {
                Adorner.AllocSize(Threading, StateMachine);
                if (StateMachine.Applied) return;
            }
            if (Recurse.AllocSize != null)
            {
                Recurse.AllocSize(Threading, StateMachine);

                if (StateMachine.Applied) return;
            }

        }

        internal bool ColorLiterals()
        {
            return Recurse.MasterColumn != null || Adorner.MasterColumn != null;
        }

        internal void TransformBlock(FontEmbedEventArgs LoggerOrdinal)
        {
            // Unlike the other two dispatchers, Applied is not checked: if an instance handler
            // exists, the shared one never runs.
            if (Adorner.MasterColumn != null)
            {
                Adorner.MasterColumn(Threading, LoggerOrdinal);
                return;
            }
            if (Recurse.MasterColumn != null)
            {
                Recurse.MasterColumn(Threading, LoggerOrdinal);
                return;
            }
        }
        

        /// <summary>
        /// DefaultBehavior counts as unset; for example, if the instance has DefaultBehavior and
        /// the shared set has another value, the shared value is returned, and if both are unset
        /// the result is Ignore.
        /// </summary>
        public TPdfFontFolderNotFoundAction MsgTypeId
        {
            get 
            {
                if (Adorner.Wildcard != TPdfFontFolderNotFoundAction.DefaultBehavior) return Adorner.Wildcard;
                if (Recurse.Wildcard != TPdfFontFolderNotFoundAction.DefaultBehavior) return Recurse.Wildcard;
                return TPdfFontFolderNotFoundAction.Ignore;
            }
        }

    }

    internal class StoreResponses
    {
        internal GetFontDataEventHandler VisibleObjects;
        internal GetFontFolderEventHandler AllocSize;
        internal FontEmbedEventHandler MasterColumn;
        internal TPdfFontFolderNotFoundAction Wildcard;
        internal StoreResponses()
        {
            VisibleObjects = null;
            AllocSize = null;
            MasterColumn = null;
            Wildcard = TPdfFontFolderNotFoundAction.DefaultBehavior;
        }
    }
}
