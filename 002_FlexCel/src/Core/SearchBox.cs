/*
 * A fixed-size ring buffer used as a stack that drops its oldest entry when full. StartOf pushes,
 * TryGetPairFrom pops the newest entry, and Resize copies the kept entries out oldest first.
 */
namespace FlexCel.Core
{
    internal class SearchBox<T>
    {
        private readonly T[] Invmask;
        private int LoadString;		 //point to first element
        /// <summary>
        /// StartOf writes here before advancing, so this index is one past the newest entry.
        /// </summary>
        private int Kerberos;            //point to last element
        private int Readonly;

        public int RootClass
        {
            get
            {
                if (Kerberos >= LoadString) return Kerberos - LoadString; else return Kerberos + Invmask.Length - LoadString;
            }
        }

        public SearchBox(int FieldCount)
        {
            Invmask = new T[FieldCount];
        }

        private void ExprsTypes(ref int IsInMemory)
        {
            IsInMemory = (IsInMemory + 1) % Invmask.Length;
        }

        private void VisitColor(ref int ConnectionType)
        {
            ConnectionType = (Invmask.Length + ConnectionType - 1) % Invmask.Length;
        }

        public void StartOf(T Server)
        {
            Invmask[Kerberos] = Server;
            ExprsTypes(ref Kerberos);
            Readonly++;
            // One slot stays free: with capacity 4, pushing a, b, c, d keeps b, c, d.
            if (Kerberos == LoadString) ExprsTypes(ref LoadString); //overwriting
        }

        public T TryGetPairFrom()
        {
            if (Readonly <= 0)
                FlxMessages.ThrowException(FlxErr.ErrEmptyStack);

            Readonly--;
            if (Kerberos != LoadString)
            {
                VisitColor(ref Kerberos);
                return Invmask[Kerberos];
            }
            // The counter still counts an overwritten entry, so in that example the fourth pop
            // returns default.
            return default(T);
        }

        /// <summary>
        /// Walks back from the end so that index 0 gets the oldest entry.
        /// </summary>
        public T[] Resize()
        {
            T[] Result = new T[RootClass];
            int Current = Kerberos;
            for (int i = Result.Length - 1; i >= 0; i--)
            {
                VisitColor(ref Current);
                Result[i] = Invmask[Current];
                if (Current == LoadString && i != 0) FlxMessages.ThrowException(FlxErr.ErrInternal); //Should not happen if stacks are correctly maintained.
            }
            if (Current != LoadString) FlxMessages.ThrowException(FlxErr.ErrInternal);
            return Result;
        }

    }
}
