using System;
using System.Collections;

namespace FlexCel.Core
{
    #region Stack (BlackBranchVal)
    /// <summary>
    /// A stack with a fixed capacity, implemented as a circular list. When it is full, the oldest element is overwritten.
    /// </summary>
    internal class BlackBranchVal<T>
    {
        #region Variables

        /// <summary>
        ///  All the values of the stack. This array does not grow or shrink.
        /// </summary>
        private T[] IsChecked;

        /// <summary>
        /// Points to the first element on the stack.
        /// </summary>
        private int PackageIds;

        /// <summary>
        /// Points to the position after the last element on the stack.
        /// </summary>
        private int EnvVar1Key;

        /// <summary>
        /// Count of items pushed minus items popped; unlike CallbackUrl it keeps growing when old
        /// entries are overwritten, so AddHint can return default(T) once the ring is drained.
        /// </summary>
        private int Prior;

        #endregion

        #region Properties
        /// <summary>
        /// Number of live entries in the ring. Example with capacity 5: start 3, end 1 gives 1 + 5
        /// - 3 = 3 entries.
        /// </summary>
        public int CallbackUrl
        {
            get
            {
                if (EnvVar1Key >= PackageIds)
                {
                    return EnvVar1Key - PackageIds;
                }
                else
                {
                    return EnvVar1Key + IsChecked.Length - PackageIds;
                }
            }

        }

        #endregion

        #region Constructors

        public BlackBranchVal(int Selector)
        {
            IsChecked = new T[Selector];
        }

        #endregion

        #region Methods

        /// <summary>
        /// Advances an index by one and wraps to zero at the end of the array.
        /// </summary>
        private void IncIndex(ref int getVideoProgress)
        {
            getVideoProgress = (getVideoProgress + 1) % IsChecked.Length;
        }

        /// <summary>
        /// Steps back by one, adding the length first so that 0 wraps to the last slot rather than
        /// to -1.
        /// </summary>
        private void DecIndex(ref int IsReusable)
        {
            IsReusable = (IsChecked.Length + IsReusable - 1) % IsChecked.Length;
        }

        public void IsMultiContent(T Progress)
        {
            IsChecked[EnvVar1Key] = Progress;
            IncIndex(ref EnvVar1Key);
            Prior++;
            // The end has caught up with the start, so the oldest entry is dropped. The ring
            // therefore holds at most capacity minus one items.
            if (EnvVar1Key == PackageIds)
            {
                IncIndex(ref PackageIds);
            }
        }

        public T AddHint()
        {
            if (Prior <= 0)
            {
                FlxMessages.ThrowException(FlxErr.ErrEmptyStack);
            }
            Prior--;
            // If older entries were overwritten, Prior can still be positive while the ring is
            // empty, and default(T) is returned instead.
            if (EnvVar1Key != PackageIds)
            {
                DecIndex(ref EnvVar1Key);
                return IsChecked[EnvVar1Key];
            }
            return default(T);
        }

        /// <summary>
        /// Copies the live entries from oldest to newest and checks that walking back from the end
        /// lands exactly on the start.
        /// </summary>
        public T[] CanDelete()
        {
            T[] Ret = new T[CallbackUrl];
            int Current = EnvVar1Key;
            for (int i = Ret.Length - 1; i >= 0; i--)
            {
                DecIndex(ref Current);
                Ret[i] = IsChecked[Current];
                if (Current == PackageIds && i != 0)
                {
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                }
            }
            if (Current != PackageIds)
            {
                FlxMessages.ThrowException(FlxErr.ErrInternal);
            }
            return Ret;
        }

        #endregion
    }
    #endregion
}
