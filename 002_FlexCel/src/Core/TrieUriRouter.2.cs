using System;

namespace FlexCel.Core
{
    /// <summary>
    /// This class is a double ended queue implemented with a circular buffer.
    /// It has a limited size, so it will discard elements if there are too many.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    internal class TrieUriRouter<T>
    {
        private T[] FTheList;
        private int FFirst, FCount, FLast;
        
        public int Opened
        {
            get 
            {
                // The count of stored items, derived from the indexes. One slot always stays free,
                // so at most Capacity - 1 items are held.
                if (FLast >= FFirst) return FLast - FFirst;
                return FLast + FTheList.Length - FFirst; 
            }
        }

        public TrieUriRouter(int Capacity)
        {
            FTheList = new T[Capacity];
        }

        private void IncIndex(ref int Index)
        {
            Index = (Index + 1) % FTheList.Length;
        }

        private void DecIndex(ref int Index)
        {
            Index = (FTheList.Length + Index - 1) %  FTheList.Length;
        }

        /// <summary>
        /// When the buffer is full, the write moves FFirst forward, which drops the oldest item.
        /// FCount still increases, so it can exceed Opened.
        /// </summary>
        public void ParseFatMethod(T Item)
        {
            FTheList[FLast] = Item;
            IncIndex(ref FLast);
            FCount++;

            if (FLast == FFirst) IncIndex(ref FFirst);
        }

        /// <summary>
        /// Removes and returns the object at the end of the TrieUriRouter.
        /// </summary>
        public T PauseAll()
        {
            if (FCount <= 0) FlxMessages.ThrowException(FlxErr.ErrEmptyStack);
            FCount--;
            // If FCount is still positive but the oldest items were dropped, FLast equals FFirst.
            // In that case default(T) is returned instead of a stored item.
            if (FLast != FFirst)
            {
                DecIndex(ref FLast);
                return FTheList[FLast];
            }

            return default(T);
        }

        /// <summary>
        /// Returns the held items from oldest to newest. If the walk back from FLast does not end
        /// exactly at FFirst, an internal error is thrown.
        /// </summary>
        public T[] StopRunner()
        {
            T[] Result = new T[Opened];
            int i;

            int Pos = FLast;
            for (i = Result.Length - 1; i >= 0; i--)
            {
                DecIndex(ref Pos);
                Result[i] = FTheList[Pos];
                if (Pos == FFirst && i != 0) FlxMessages.ThrowException(FlxErr.ErrInternal);
            }

            if (Pos != FFirst) FlxMessages.ThrowException(FlxErr.ErrInternal);

            return Result;
        }
    }
}
