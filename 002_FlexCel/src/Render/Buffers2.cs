/*
 * Helpers for rendering and saving. HelpHost records rectangular blocks in a per-key table of
 * DebugFieldInfo entries and later reports which block covers a position; AddBefore lets each
 * touched entry revise a block until it stops changing. DoNext wraps an image together with an
 * ownership flag. OtherDest opens the output file and hands the stream to a subclass, and Prepared
 * is the subclass that writes an image in the requested format.
 */
using System;
using System.IO;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
    /// <summary>
    /// Keys are the indexes walked in AddBefore; an entry is created the first time a block reaches
    /// its key.
    /// </summary>
    internal class HelpHost
    {
        internal Dictionary<int, DebugFieldInfo> LogsEnv;

        internal HelpHost()
        {
            LogsEnv = new Dictionary<int, DebugFieldInfo>();
        }

        /// <summary>
        /// Ignores reversed ranges and single-cell blocks; for example (3, 2, 3, 2) returns at the
        /// second check, while (3, 2, 5, 2) is recorded.
        /// </summary>
        internal void MakeReference(int OutputCount, int OffLabel, int StartDate, int MoveLayerDown)
        {
            if (StartDate < OutputCount || MoveLayerDown < OffLabel) return;
            if (OutputCount == StartDate && OffLabel == MoveLayerDown) return;

            ServiceElement Positions = new ServiceElement(OutputCount, OffLabel, StartDate, MoveLayerDown);
            AddBefore(Positions);
        }

        private bool GetCoordinates(int CanAdd, out DebugFieldInfo CausesDirty)
        {
            return LogsEnv.TryGetValue(CanAdd, out CausesDirty);
        }

        /// <summary>
        /// The sweep repeats because StateUpdated may replace Positions by ref, which can change
        /// the index span; it stops once a whole pass leaves Positions as it was, so every key in
        /// the final span has seen the final value.
        /// </summary>
        private void AddBefore(ServiceElement Positions)
        {
            ServiceElement old;
            do
            {
                old = Positions;
                for (int i = Positions.HostServer; i <= Positions.Oldval; i++)
                {
                    DebugFieldInfo r;
                    if (!GetCoordinates(i, out r))
                    {
                        r = new DebugFieldInfo();
                        LogsEnv.Add(i, r);
                    }
                    r.StateUpdated(ref Positions);
                }
            } while (old != Positions);
        }


        /// <summary>
        /// Looks up by the second argument only; a key with no entry yields a single-cell range at
        /// the given position.
        /// </summary>
        internal TXlsCellRange AssertType(int ImageLoader, int IsPassive)
        {
            DebugFieldInfo r;
            if (!GetCoordinates(IsPassive, out r)) return new TXlsCellRange(ImageLoader, IsPassive, ImageLoader, IsPassive);
            return r.EnqueueTask(ImageLoader, IsPassive);
        }
    }

    internal class Document
    {
        internal OPWrapper1 Parms;
        internal THtmlImageFormat Change;

        internal Document(OPWrapper1 Tagger, THtmlImageFormat AssignToken)
        {
            Parms = Tagger;
            Change = AssignToken;
        }
    }

    /// <summary>
    /// Active is disposed only when QuoteChar was true; either way the field is cleared, so a
    /// second Dispose does nothing.
    /// </summary>
    internal class DoNext: IDisposable
    {
        private bool IgnoredField;

        internal FlexCel.Core.TUIImage Active;

        internal DoNext(FlexCel.Core.TUIImage IsApproved, bool QuoteChar)
        {
            Active = IsApproved;
            IgnoredField = QuoteChar;
        }

        #region IDisposable Members

        public void Dispose()
        {
            if (IgnoredField && Active != null) Active.Dispose();
            Active = null;
            GC.SuppressFinalize(this);
        }

        #endregion

    }

    internal abstract class OtherDest
    {
        internal void WrapperRefTest(bool ProcessedItems, bool GlobalSettings, string CompareTo)
        {
            bool ret = false;
            try
            {
                System.IO.FileMode mode = System.IO.FileMode.CreateNew;
                if (GlobalSettings) mode = System.IO.FileMode.Create;
               
                using (FileStream stream = new FileStream(CompareTo, mode, FileAccess.Write, FileShare.None))
                {
                    // Set once the stream is open, so an IOException raised while CreateBehavior
                    // writes is always rethrown.
                    ret = true;
                    CreateBehavior(stream);
                } //using
            }
            catch (System.IO.IOException ex)
            {
                // The exception is swallowed only when both flags are true, the file never opened,
                // RegistryImport.PopLocalMinima returns true and ValidState returns false; it is
                // then passed to FlexCelTrace as a sharing-violation error if FlexCelTrace.Offset
                // is set.
                if (!ProcessedItems || !GlobalSettings) throw;
                if (ret) throw;
                if (!RegistryImport.PopLocalMinima()) throw;
                //do not silently fail if the file is locked by other process.
                if (ValidState(ex)) throw;
                if (FlexCelTrace.Offset) FlexCelTrace.SetMaxSize(new THtmlSaveSharingViolationError(ex.Message, CompareTo));
            } //this is a problem if there is one process saving the file over and over and another process trying to open it.
        }

        /// <summary>
        /// Returns false only when the exception's HRESULT equals the single value tested; if
        /// reading it throws SecurityException, hr stays 0, the result is true and the caller
        /// rethrows.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool ValidState(System.IO.IOException OpenId)
        {
            int hr = 0;
            try
            {
                hr = System.Runtime.InteropServices.Marshal.GetHRForException(OpenId);
            }
            catch (System.Security.SecurityException) { }
            if (hr != -2147024864) return true;
            return false;
        }


        protected abstract void CreateBehavior(System.IO.Stream MarginSize);


    }

    internal class Prepared: OtherDest
    {
        private FlexCel.Core.TUIImage Rethrow;
        private THtmlImageFormat MethodDecl;

        internal Prepared(FlexCel.Core.TUIImage IListProperty, THtmlImageFormat AddComments)
        {
            Rethrow = IListProperty;
            MethodDecl = AddComments;
        }


        protected override void CreateBehavior(System.IO.Stream IsExplicit)
        {
            Rethrow.Save(IsExplicit, LeafMethod.ToPercent(MethodDecl));
        }
    }
}
