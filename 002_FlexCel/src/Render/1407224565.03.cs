/*
 * Provides helpers for writing rendered output. FeedPage is a value record with equality over its
 * four numbers and ordering by only the first. ParentClass opens the target file and passes the
 * stream to a subclass writer; MailTarget's writer is a callback. AddressType clamps stored start
 * and end positions to a count and measures the resulting spans, and SqlColumn orders cell ranges
 * by position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal struct FeedPage : IComparable
    {
        internal int CreatedMocks;

        internal int NoBuffering;
        internal int BindingMode;

        internal int Variables;





        public FeedPage(int _uselessNum, int _first, int _last, int _num)
        {
            this.CreatedMocks = _uselessNum;
            this.BindingMode = _first;

            this.NoBuffering = _last;
            this.Variables = _num;
        }

        /// <summary>
        /// Orders by CreatedMocks only, so two pages that differ in other fields compare as 0 while
        /// Equals returns false. Any non-FeedPage object makes this return -1.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (!(obj is FeedPage)) return -1;
            FeedPage p = (FeedPage)obj;
            return CreatedMocks.CompareTo(p.CreatedMocks);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is FeedPage)) return false;
            FeedPage p = (FeedPage)obj;
            return (CreatedMocks == p.CreatedMocks) && (NoBuffering == p.NoBuffering) && BindingMode == p.BindingMode && Variables == p.Variables;
        }

        public override int GetHashCode()
        {
            return AXUtilities.AddCandidate(new int[] { CreatedMocks, BindingMode, NoBuffering, Variables });
        }

        public static bool operator ==(FeedPage first, FeedPage second)
        {
            return first.Equals(second);
        }

        public static bool operator !=(FeedPage first, FeedPage second)
        {
            return !first.Equals(second);
        }

    }

    internal abstract class ParentClass
    {
        protected abstract void GetCtorArgs(Stream Pdu);

        /// <summary>
        /// Without _overwrite the file is opened with CreateNew, so an existing file raises an
        /// IOException instead of being replaced.
        /// </summary>
        internal void AsAttachment(bool _errorOn, bool _overwrite, string _filename)
        {
            bool error = false;
            try
            {
                FileMode fileMode = FileMode.CreateNew; //Throw error if file already exists.
                if (_overwrite) fileMode = FileMode.Create;
                using (FileStream stream = new FileStream(_filename, fileMode, FileAccess.Write, FileShare.None))
                {
                    // Set once the stream is open, so any IOException raised while writing is
                    // always rethrown.
                    error = true;
                    this.GetCtorArgs(stream);
                }
            }
            catch (IOException x)
            {
                // An open failure is swallowed only when _errorOn and _overwrite are both true,
                // ExportedType.TestName() is true, and ValidateCopier returns false. It is then
                // optionally traced, and nothing is written.
                if (!_errorOn || !_overwrite) throw;
                if (error) throw;
                if (!ExportedType.TestName()) throw;
                if (ValidateCopier(x)) throw; //it was not a sharing violation.

                #region 'Tracing
                if (FlexCelTrace.ImageSize)
                {
                    FlexCelTrace.AssertHelper(new THtmlSaveSharingViolationError(x.Message, _filename));
                }
                #endregion
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ValidateCopier(IOException ex)
        {
            int errorValue = 0;
            try
            {

                errorValue = Marshal.GetHRForException(ex);
            }
            catch (SecurityException)
            {
            }
            if (errorValue != unchecked((int)0x80070020)) return true; //error sharing violation.
            return false;
        }
    }

    /// <summary>
    /// Writes output by passing the open stream to the callback given at construction.
    /// </summary>
    internal class MailTarget : ParentClass
    {
        private Action<Stream> onSave;

        internal MailTarget(Action<Stream> _onSave)
        {
            this.onSave = _onSave;
        }

        protected override void GetCtorArgs(Stream Pdu)
        {
            this.onSave(Pdu);
        }
    }

    /// <summary>
    /// Two inclusive ranges, each with a start and an end, whose ends are clamped to a count.
    /// </summary>
    internal class AddressType
    {
        internal int TypeDefOrRef;
        internal int DeleteRoles;

        internal int WriteEncoding;
        internal int AllowableChars;





        internal AddressType(int _tokenStart, int _tokenEnd, int _tokenValue, int _token)
        {
            this.TypeDefOrRef = _tokenStart;
            this.DeleteRoles = _tokenEnd;

            this.WriteEncoding = _tokenValue;
            this.AllowableChars = _token;
        }

        internal int GetEventsImpl(int count)
        {
            // Clamps the end to the last valid position. For example, DeleteRoles 10 with count 6
            // gives 5.
            return Math.Min(this.DeleteRoles, count - 1);
        }

        internal int IsDefault(int count)
        {
            return Math.Min(this.AllowableChars, count - 1);
        }

        internal int GetCoClass(int count)
        {
            int z = this.GetEventsImpl(count);
            // Inclusive span length. For example, start 2 with clamped end 5 gives 4; with count 2
            // the end is 1, below the start, so the result is 0.
            if (z >= this.TypeDefOrRef) return z - this.TypeDefOrRef + 1;
            return 0;
        }

        /// <summary>
        /// Same span calculation for the second pair: clamped AllowableChars minus WriteEncoding
        /// plus 1, or 0 when empty.
        /// </summary>
        internal int AcceptJson(int count)
        {
            int z = this.IsDefault(count);
            if (z >= this.WriteEncoding) return z - this.WriteEncoding + 1;
            return 0;
        }
    }

    /// <summary>
    /// Orders ranges by their top-left cell; the flag chooses which coordinate leads.
    /// </summary>
    internal class SqlColumn : IComparer<TXlsCellRange>
    {
        private bool rows;

        public SqlColumn(bool byColumns)
        {
            this.rows = byColumns;
        }

        public int Compare(TXlsCellRange x, TXlsCellRange y)
        {
            // When true, Left leads and Top breaks ties; for example (row 5, col 1) sorts before
            // (row 1, col 2). When false, Top leads and Left breaks ties.
            if (rows)
            {
                int result = Comparer<int>.Default.Compare(x.Left, y.Left);
                if (result != 0) return result;
            }
            int res = Comparer<int>.Default.Compare(x.Top, y.Top);
            if (res != 0) return res;

            return Comparer<int>.Default.Compare(x.Left, y.Left);

        }

    }


}
