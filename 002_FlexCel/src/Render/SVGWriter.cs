/*
 * Value types for the SVG-style element trees built by FindByCommand, with equality and hashing
 * based on content so that equal trees collapse to one dictionary key. A LayoutParser is one
 * element, made of a name and an ordered attribute array. A NetworkUser is a root element plus its
 * ordered children. Two trees are equal only when names and arrays match element by element in the
 * same order.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    /// <summary>
    /// One fill definition: a root element plus its child elements.
    /// </summary>
    internal struct NetworkUser
    {
        public LayoutParser Ldtoken;
        public LayoutParser[] PrepareTimeout;

        /// <summary>
        /// Arrays of different length are unequal, and the children are compared in order.
        /// </summary>
        public static bool operator ==(NetworkUser left, NetworkUser right)
        {
            if (left.Ldtoken != right.Ldtoken) return false;
            if (left.PrepareTimeout.Length != right.PrepareTimeout.Length) return false;
            for (int i = 0; i < left.PrepareTimeout.Length; i++)
            {
                if (left.PrepareTimeout[i] != right.PrepareTimeout[i]) return false;
            }
            return true;
        }

        public static bool operator !=(NetworkUser left, NetworkUser right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is NetworkUser)) return false;

            return (((NetworkUser)obj) == this);
        }

        /// <summary>
        /// The children are copied into an object array before they are passed to
        /// Genders.UpdateValue.
        /// </summary>
        public override int GetHashCode()
        {
            object[] children = new object[PrepareTimeout.Length];
            System.Array.Copy(PrepareTimeout, children, PrepareTimeout.Length);
            return Genders.StaticMembers(
                Ldtoken.GetHashCode(),
                Genders.UpdateValue(children));
        }
    }

    /// <summary>
    /// One element: its name and its ordered attributes.
    /// </summary>
    internal struct LayoutParser
    {
        public string Output;
        public TSVGFillAttribute[] Linsiz;

        public static bool operator ==(LayoutParser left, LayoutParser right)
        {
            if (left.Output != right.Output) return false;
            if (left.Linsiz.Length != right.Linsiz.Length) return false;
            for (int i = 0; i < left.Linsiz.Length; i++)
            {
                if (left.Linsiz[i] != right.Linsiz[i]) return false;
            }
            return true;
        }

        public static bool operator !=(LayoutParser left, LayoutParser right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is LayoutParser)) return false;

            return (((LayoutParser)obj) == this);
        }

        /// <summary>
        /// The hash combines the name's hash with the hash of the attribute array, which is first
        /// copied into an object array.
        /// </summary>
        public override int GetHashCode()
        {
            object[] attributes = new object[Linsiz.Length];
            System.Array.Copy(Linsiz, attributes, Linsiz.Length);
            return Genders.StaticMembers(
                Output.GetHashCode(),
                Genders.UpdateValue(attributes));
        }
    }
}
