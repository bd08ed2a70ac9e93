// ReSharper disable InconsistentNaming


#nullable disable
using System;
using System.Resources;
using System.Security;
using FlexCel.Core;

namespace FlexCel.Core
{
    /// <summary>
    /// Value type that holds one matched bracket pair as two logical positions. Equality uses both
    /// positions, while ordering uses Opener alone.
    /// </summary>
    [Keep]
    internal struct BracketPair : IComparable, IComparable<BracketPair>
       {
           public readonly int Opener;  // Logical position of the opening bracket
           public readonly int Closer;  // Logical position of the closing bracket

           public BracketPair(int ichOpener, int ichCloser)
           {
               Opener = ichOpener;
               Closer = ichCloser;
           }

           #region Equality Methods
           public bool Equals(BracketPair other)
           {
               return Opener == other.Opener && Closer == other.Closer;
           }

           public static bool operator ==(BracketPair left, BracketPair right)
           {
               return left.Equals(right);
           }

           public static bool operator !=(BracketPair left, BracketPair right)
           {
               return !left.Equals(right);
           }

           public override bool Equals(Object obj)
           {
               // Unboxes only after the type test, so null or any other type gives false instead
               // of throwing.
               return obj is BracketPair && Equals((BracketPair)obj);
           }

           #endregion

           #region Comparison methods

          /// <summary>
          /// Compares only Opener, so (3,7) and (3,9) compare as 0 even though == reports them
          /// unequal. Sorting pairs therefore orders them by where each opening bracket sits.
          /// </summary>
          public int CompareTo(BracketPair otherPair)
           {
               if (Opener == otherPair.Opener) {return 0;}
               return Opener < otherPair.Opener ? -1 : 1;
           }

           public int CompareTo(Object obj)
           {
               // A null or non-BracketPair argument yields -1, so this pair sorts before it,
               // rather than throwing.
               return !(obj is BracketPair) ? -1 : CompareTo((BracketPair)obj);
           }

           /// <summary>
           /// Both &lt; and &gt; go through CompareTo, so they also look at Opener only.
           /// </summary>
           public static bool operator <(BracketPair left, BracketPair right)
           {
               return left.CompareTo(right) < 0;
           }

           public static bool operator >(BracketPair left, BracketPair right)
           {
               return left.CompareTo(right) > 0;
           }

           #endregion

           public override int GetHashCode()
           {
               // Multiplication binds tighter than XOR, so (2,5) hashes to (2 * 397) ^ 5 = 794 ^ 5
               // = 799.
               return Opener * 397 ^ Closer;
           }
   }
}
#nullable restore
