/*
 * Tracks an optional signature for a PDF. Given a signature, the constructor adds one RestClient
 * wrapping it to the CommandBinder and sets the flag value to 3; otherwise the flag stays 0.
 * InvokeToString takes an id from the logger once and caches it, so AtomHat3 writes under the same
 * id earlier callers got. AtomHat3 emits the Fields and SigFlags entries, then lets the binder
 * write its own output. Per-page calls act only on the page UpdateMetadata picks. When the
 * binder's IsRendering is not positive, no id is taken and nothing is written.
 */
using System;
using System.Diagnostics;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class FacebookIdName : QueryBlock
    {
        int UriHttps;
        readonly int RetryWith;
        readonly CommandBinder CtorReader;
        readonly TPdfSignature Logged;

        public FacebookIdName(TPdfSignature Counter3)
        {
            // -1 means no id has been taken yet; InvokeToString replaces it on first use.
            UriHttps = -1;
            RetryWith = 0;
            CtorReader = new CommandBinder();
            Logged = Counter3;
            if (Logged != null)
            {
                CtorReader.StepRange(new RestClient(Logged));
                RetryWith = 3;
            }
        }

        internal int InvokeToString(FailFastLogger AutoReload)
        {
            // Returns -1 without calling ColumnName16, so no id is requested while the binder
            // reports nothing.
            if (CtorReader.IsRendering <= 0)
                return -1;
            if (UriHttps < 0)
            {
                UriHttps = AutoReload.ColumnName16();
            }
            return UriHttps;
        }

        internal void AtomHat3(GoogleClient ParentControls, FailFastLogger TraceEventType, PopType Exclude)
        {
            if (CtorReader.IsRendering <= 0)
                return;
            // Makes sure UriHttps is set before it is written; if InvokeToString already ran, the
            // cached id is reused.
            InvokeToString(TraceEventType);

            PersonForXml.Base64Encode(TraceEventType, ParentControls, UriHttps);
            QueryBlock.KillCursor(ParentControls);
            QueryBlock.TestPullQuery(ParentControls, TPdfToken.FieldsName, CtorReader.DataConsumer(ParentControls, TraceEventType, false));
            QueryBlock.AddOnce(ParentControls, TPdfToken.SigFlagsName, RetryWith);
            QueryBlock.AddPart(ParentControls);
            PersonForXml.IsOverridden(ParentControls);
            CtorReader.FromExpression(ParentControls, TraceEventType, Exclude);
        }

        internal static int UpdateMetadata(TPdfSignature MaxHistory, int VaryBy)
        {
            int actualVarPage = 0;
            TPdfVisibleSignature vsig = MaxHistory as TPdfVisibleSignature;
            if (vsig != null)
            {
                // Page is 1-based, so page 1 maps to index 0; a signature that isn't visible keeps
                // index 0.
                actualVarPage = vsig.Page - 1;
            }

            // Any index out of range falls back to the last page. With VaryBy 3, Page 0 gives -1
            // and Page 5 gives 4, and both become 2; with VaryBy 0 the result is -1.
            if (actualVarPage < 0 || actualVarPage >= VaryBy) actualVarPage = VaryBy - 1;
            return actualVarPage;
        }

        internal string IsZero(GoogleClient FaultedReason, FailFastLogger HasNestedTypes, int CurrentName, int LocalFileName)
        {

            // Only the page chosen for the signature gets binder text; every other page gets an
            // empty string.
            if (UpdateMetadata(Logged, LocalFileName) != CurrentName) return String.Empty;

            return CtorReader.DataConsumer(FaultedReason, HasNestedTypes, true);
        }

        internal bool GenerateETag(int IsPreserveSig, int PathExample)
        {
            if (UpdateMetadata(Logged, PathExample) != IsPreserveSig) return false;

            return CtorReader.HasExtension();
        }

        internal int CloseAsync(GoogleClient UserState, FailFastLogger Responses)
        {
            return CtorReader.CreateBehavior(UserState, Responses);
        }

        internal void ResetMode(GoogleClient Function)
        {
            CtorReader.TryGetKeyInput(Function);
        }
    }
}
