/*
 * Creates InputTypeModel instances: Tilde1 accepts only the exact name "MD5" and throws
 * NotSupportedException for any other, while Multiplication always returns a new one.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;

namespace FlexCel.Core
{
    internal static class SearchScope
    {
        internal static InputTypeModel Tilde1(string algorithmName)
        {
            if (algorithmName == "MD5") return new InputTypeModel();
            throw new NotSupportedException();
        }

        internal static InputTypeModel Multiplication()
        {
            return new InputTypeModel();
        }
    }
}
