/*
 * Holds a list of TableConstants: empty by default, or, when built from a byte array, holding one
 * entry that wraps those bytes.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class FileExtensions
    {
        public readonly List<TableConstants> IsInitialized;

        public FileExtensions()
        {
            IsInitialized = new List<TableConstants>();
        }

        public FileExtensions(byte[] AString)
        {
            IsInitialized = new List<TableConstants>(1);
            IsInitialized.Add(new TableConstants(AString));
        }
    }
}
