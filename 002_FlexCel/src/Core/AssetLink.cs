/*
 * Plain holder for four drawing coordinates, a vertical alignment, flags, a language, an optional
 * number and a string key. Equals and GetHashCode both look only at Dialogs, so instances that
 * differ in every other field still compare equal and hash alike. SetTimeToLive builds a new
 * instance with the same twelve field values. InitCount folds the alignment and GrowAsNeeded into
 * one small index.
 */
using FlexCel.Core;

using System.Runtime.ExceptionServices;

namespace FlexCel.Core
{
	/// <summary>
	/// This final class is not part of the public API. It can change or be removed without notice.
	/// </summary>
    internal class AssetLink
    {
        internal TDrawingCoordinate IsStatic;
        internal TDrawingCoordinate XmlOpenTag;
        internal TDrawingCoordinate TheData;
        internal TDrawingCoordinate HasXOffset;

        internal TVFlxAlignment AuthorityUrl;
        internal bool GrowAsNeeded;
        internal bool Rejected;
        internal Languages AclWrite;
        internal double? CurrentResults;
        internal string Dialogs;


        public bool RightButton;
        public bool Pushr8;

        internal AssetLink() { }

        internal AssetLink(TDrawingCoordinate MaxRedirects, TDrawingCoordinate ProxyFormat, TDrawingCoordinate SecondItem, TDrawingCoordinate ApiVersion, TVFlxAlignment StartCalled, bool CommandScript, bool RedirectUrl, Languages IsRetryable, double? HttpServer, string WTimeout, bool Anchor, bool Jobgroup)
        {
            IsStatic = MaxRedirects;
            XmlOpenTag = ProxyFormat;
            TheData = SecondItem;
            HasXOffset = ApiVersion;
            AuthorityUrl = StartCalled;
            GrowAsNeeded = CommandScript;
            Rejected = RedirectUrl;
            AclWrite = IsRetryable;
            CurrentResults = HttpServer;
            Dialogs = WTimeout;
            RightButton = Anchor;
            Pushr8 = Jobgroup;
        }
        /// <summary>
        /// Any object that is not an AssetLink, including null, is unequal; otherwise only Dialogs
        /// decides, by string value.
        /// </summary>
        public override bool Equals(object Configs)
        {
            AssetLink a = Configs as AssetLink;
            if (a == null) return false;

            return a.Dialogs == Dialogs;
        }

        public override int GetHashCode()
        {
            // A null key hashes to 0, which keeps two instances with null Dialogs (equal under
            // Equals) hashing alike.
            if (Dialogs == null) return 0;
            return Dialogs.GetHashCode();
        }

        internal AssetLink SetTimeToLive()
        {
            return new AssetLink(IsStatic, XmlOpenTag, TheData, HasXOffset, AuthorityUrl, GrowAsNeeded, Rejected, AclWrite, CurrentResults, Dialogs, RightButton, Pushr8);
        }

        /// <summary>
        /// Index in the range 0 to 5: the alignment gives 0, 1 or 2 and GrowAsNeeded adds 3; for
        /// example bottom with GrowAsNeeded gives 2 + 3 = 5.
        /// </summary>
        public int InitCount
        {
            get
            {
                int i = MatchCase;
                if (GrowAsNeeded) i += 3;
                return i;
            }
        }

        private int MatchCase
        {
            get
            {
                switch (AuthorityUrl)
                {
                    case TVFlxAlignment.top: return 0;
                    case TVFlxAlignment.center: return 1;
                    case TVFlxAlignment.bottom: return 2;

                    // Distributed, and any other alignment value, share slot 0 with top.
                    case TVFlxAlignment.distributed:
                    default:
                        return 0;
                }
            }
        }
        
    }
}
