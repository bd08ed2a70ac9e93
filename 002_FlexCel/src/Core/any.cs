/*
 * Declares internal, sealed attribute classes that act as markers inside the FlexCel.Core
 * namespace. Most carry no data, so applying one only tags its target. ValueBorrowerAttribute and
 * KeyBorrowerAttribute each hold an integer, read through Value, that their parameterless
 * constructor sets to 1. LambdaAliasAttribute stores the string passed to its constructor. None
 * declares AttributeUsage, so the default usage rules apply to all of them.
 */
using System;

namespace FlexCel.Core
{
    internal sealed class LambdaAliasAttribute : Attribute
    {
        public LambdaAliasAttribute(string aAlias)
        {
            FAlias = aAlias;
        }

        /// <summary>
        /// Set only by the constructor and readonly, so it stays fixed once the attribute is
        /// instantiated.
        /// </summary>
        private readonly string FAlias;
    }

    internal sealed class ShouldBeReadOnlyAttribute : Attribute
    {
        public ShouldBeReadOnlyAttribute()
        {
        }
    }

    internal sealed class BorrowerAttribute : Attribute
    {
        public BorrowerAttribute()
        {
        }
    }

    internal sealed class OwnerAttribute : Attribute
    {
        public OwnerAttribute()
        {
        }
    }

    internal sealed class SharedAttribute : Attribute
    {
        public SharedAttribute()
        {
        }
    }

    internal sealed class ValueBorrowerAttribute : Attribute
    {
        /// <summary>
        /// Writing [ValueBorrower] with no argument gives the same Value as [ValueBorrower(1)].
        /// </summary>
        public ValueBorrowerAttribute()
        {
            FValue = 1;
        }

        public ValueBorrowerAttribute(int aValue)
        {
            FValue = aValue;
        }

        public int Value
        {
            get { return FValue; }
        }

        private readonly int FValue;
    }

    internal sealed class KeyBorrowerAttribute : Attribute
    {
        /// <summary>
        /// Writing [KeyBorrower] with no argument gives the same Value as [KeyBorrower(1)].
        /// </summary>
        public KeyBorrowerAttribute()
        {
            FValue = 1;
        }

        public KeyBorrowerAttribute(int aValue)
        {
            FValue = aValue;
        }

        public int Value
        {
            get { return FValue; }
        }

        private readonly int FValue;
    }

    internal sealed class ConstMethodAttribute : Attribute
    {
        public ConstMethodAttribute()
        {
        }
    }

    internal sealed class ConstReturnAttribute : Attribute
    {
        public ConstReturnAttribute()
        {
        }
    }

    internal sealed class NoConstMethodAttribute : Attribute
    {
        public NoConstMethodAttribute()
        {
        }
    }

    internal sealed class byvalAttribute : Attribute
    {
        public byvalAttribute()
        {
        }
    }

    internal sealed class constexprAttribute : Attribute
    {
        public constexprAttribute()
        {
        }
    }

    internal sealed class ToStructAttribute : Attribute
    {
        public ToStructAttribute()
        {
        }
    }
}
