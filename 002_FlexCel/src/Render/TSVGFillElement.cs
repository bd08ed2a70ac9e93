/*
 * Gives an SVG fill element value equality: two elements are equal when their names match and
 * their attribute arrays have the same length and equal entries in the same order. Hashing
 * combines the name's hash with the attributes.
 */
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Render;
internal struct TSVGFillElement
{
    public string Name;
    public TSVGFillAttribute[] Attributes;

    public static bool operator ==(TSVGFillElement left, TSVGFillElement right)
    {
        if (left.Name != right.Name)
        {
            return false;
        }

        // Lengths are checked first so the loop below can index both arrays without going out of
        // range.
        if (left.Attributes.Length != right.Attributes.Length)
        {
            return false;
        }

        for (int i = 0; i < left.Attributes.Length; i = checked(i + 1))
        {
            // Attributes are compared by position, so the same attributes in a different order
            // make the elements unequal.
            if (left.Attributes[i] != right.Attributes[i])
            {
                return false;
            }
        }

        return true;
    }

    public static bool operator !=(TSVGFillElement left, TSVGFillElement right)
    {
        return !(left == right);
    }

    public override bool Equals(object other)
    {
        bool result;
        // Null or any other type gives false.
        if (!(other is TSVGFillElement))
        {
            result = false;
        }
        else
        {
            ref TSVGFillElement reference = ref this;
            object obj = other;
            result = (TSVGFillElement)obj == reference;
        }

        return result;
    }

    public override int GetHashCode()
    {
        // The attributes are boxed into an object array before they are passed to HashCombiner.
        object[] fills = new object[Attributes.Length];
        System.Array.Copy(Attributes, fills, Attributes.Length);
        return HashCombiner.FromStream(Name.GetHashCode(), HashCombiner.ValidateFloat(fills));
    }
}
