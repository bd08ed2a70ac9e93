/*
 * Routes three font callbacks (font data, font folder, font embedding) through two slots: a
 * per-instance FieldDirection and a static one shared by every OverrideIgnore. The instance
 * handler runs first. For data and folder requests, the shared handler then runs only if no
 * instance handler is set or it left the event args' Applied flag false. LineDown1, BlobSizeHeader
 * and SkipAndTake return true when either slot holds the matching handler. Every handler receives
 * ControlCTrap, the object given to the constructor, as its sender.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class OverrideIgnore
    {
        [ChunkType]
        internal object ControlCTrap;
        internal FieldDirection GroupPopup;
        /// <summary>
        /// Static, so a handler assigned here is seen by all instances, including ones created
        /// earlier.
        /// </summary>
        internal static FieldDirection Lookups = new FieldDirection();

        public OverrideIgnore(object aisCool)
        {
			ControlCTrap = aisCool;
            GroupPopup = new FieldDirection();
        }
        
        internal bool LineDown1()
        {
            return (Lookups.LayoutWidth != null || GroupPopup.LayoutWidth != null);
        }

        internal void InstanceMethod(GetFontDataEventArgs CompletedTask)
        {
            if (GroupPopup.LayoutWidth != null)
            {
                GroupPopup.LayoutWidth(ControlCTrap, CompletedTask);

                // An instance handler that sets Applied stops the shared handler from being
                // called.
                if (CompletedTask.Applied) return;
            }
            // Reached when there is no instance handler, or when it left Applied false.
            if (Lookups.LayoutWidth != null)
            {
                Lookups.LayoutWidth(ControlCTrap, CompletedTask);
                if (CompletedTask.Applied)
                {
                    return;
                }
            }
        }

        internal bool BlobSizeHeader()
        {
            return (Lookups.Count != null || GroupPopup.Count != null);
        }

        internal void Constructor(GetFontFolderEventArgs TokenEndpoint)
        {
            if (GroupPopup.Count != null)
            {
                GroupPopup.Count(ControlCTrap, TokenEndpoint);

                if (TokenEndpoint.Applied) return;
            }
            if (Lookups.Count != null)
            {
                Lookups.Count(ControlCTrap, TokenEndpoint);
                if (TokenEndpoint.Applied)
                {
                    return;
                }
            }
        }

        internal bool SkipAndTake()
        {
            return (Lookups.ParseResponse != null || GroupPopup.ParseResponse != null);
        }

        internal void ForwardChar4(FontEmbedEventArgs InterfaceName)
        {
            // Unlike the other two dispatchers, this one returns after the instance handler
            // whatever it did, so the shared embed handler runs only when no instance handler is
            // set.
            if (GroupPopup.ParseResponse != null)
            {
                GroupPopup.ParseResponse(ControlCTrap, InterfaceName); return;
            }
            if (Lookups.ParseResponse != null)
            {
                Lookups.ParseResponse(ControlCTrap, InterfaceName); return;
            }
        }
    }

    /// <summary>
    /// Holds three delegate slots, all null until assigned; OverrideIgnore tests each slot for null
    /// before calling it.
    /// </summary>
    internal class FieldDirection
    {
        internal GetFontDataEventHandler LayoutWidth;
        internal GetFontFolderEventHandler Count;
        internal FontEmbedEventHandler ParseResponse;
        internal FieldDirection()
        {
            LayoutWidth = null;
            Count = null;
            ParseResponse = null;
        }
    }
}
