/*
 * Small helper types: an entry that adds a stream to a TZippyWriter when it is built and keeps its
 * name and value, a case-insensitive table from names to numbers that raises an invalid-format
 * error on unknown keys, a cached palette color that can test whether it still matches the current
 * palette, a holder of a workbook, optional text and three numbers, and a pair of integers with
 * value equality.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;
using System.IO;
using System.Security.Cryptography;
using System.Diagnostics;

#pragma warning disable 1591 



namespace FlexCel.Core
{
    /// <summary>
    /// Used in ZipReader and ZipWriter
    /// </summary>
    internal class MethodImpl
    {
        private Stream FStream; 
        private string FValue;
        private string FName;

        /// <summary>
        /// The stream is requested from Writer here, using the name after MinimalCorlib.TestHashed,
        /// so creating the object already adds the entry; GetDirectory only returns that stream.
        /// </summary>
        public MethodImpl(string Name, string Value,TZippyWriter Writer)
        {
            FStream = Writer.Add(MinimalCorlib.TestHashed(Name));
            FName = Name;
            FValue = Value;
        }

        public string DownloadPath
        {
            get { return FValue;}
        }

        public string RotateCW
        {
            get { return FName; }
        }

        public Stream GetDirectory()
        {
            return FStream;
        }
    }


    internal sealed class BehaviorSpec: Dictionary <string, int>
    {
        /// <summary>
        /// Keys compare ordinally and ignore case, so "Abc" and "ABC" find the same entry.
        /// </summary>
        public BehaviorSpec():
            base(StringComparer.OrdinalIgnoreCase)
        {
        }

        /// <summary>
        /// Returns the value for Key; if the key is absent it calls FlxMessages.ThrowException with
        /// ErrInvalidFormat and the key.
        /// </summary>
        public int AssetElement(string Key)
        {
            int Result = 0; 
            if (!TryGetValue(Key, out Result))
                FlxMessages.ThrowException(FlxErr.ErrInvalidFormat, Key);

            return Result;
        }
    }





    internal struct RawConnection
    {
        internal TExcelColor AllowNull;
        internal int TypeNames;
        internal TDrawingColor Criteria;
        internal int Accessor;
        internal int CultureService;

        /// <summary>
        /// True only when every cached field still agrees: the palette version, the normalized
        /// index, the stored color, the theme's current drawing color for theme colors, and the
        /// ARGB of the palette entry.
        /// </summary>
        internal bool StateUpdated(TExcelColor aColor, IFlexCelPalette Palette)
        {
            if (CultureService != Palette.GetColorPaletteVersion())
                return false;

            // Indexes below 1 are shifted by 8 and must then fall in 1..56: 0 becomes 8 and -3
            // becomes 5, while -8 (giving 0) and 57 fail.
            int i = Accessor < 1 ? Accessor + 8 : Accessor;
            if (i <= 0 || i > 56)
                return false;


            if (AllowNull != aColor) return false;

            TUIColor Col = Palette.GetColorPalette(i);

            if (aColor.ColorType == TColorType.Theme)
                if (Palette.GetColorTheme(aColor.Theme) != Criteria) return false;

            return Col.ToArgb() == TypeNames;
        }
    }







    internal class CronTrigger
    {
        public ExcelFile FixedSysString;
        internal string DecodeOnceOnly;
        internal int Microsoft;
        internal int NamespaceID;
        internal int BsonValue;
        
        /// <summary>
        /// Chains to the main constructor with null text.
        /// </summary>
        internal CronTrigger(ExcelFile Workbook, int Value1, int Value2, int Value3):
            this(Workbook, null, Value1, Value2, Value3)
        {}

        internal CronTrigger(ExcelFile Workbook, string Text, int Value1, int Value2, int Value3)
        {
            FixedSysString = Workbook;
            DecodeOnceOnly = Text;
            Microsoft = Value1;
            NamespaceID = Value2;
            BsonValue = Value3;
        } 
    }





    internal struct Transfer
    {
        internal int AllowPre;
        internal int Stopwatch;

        internal Transfer(int Value1, int Value2)
        {
            AllowPre = Value1;
            Stopwatch = Value2;
        }

        internal bool CopyItemsTo(int Value1, int Value2)
        {
            return AllowPre == Value1 && Stopwatch == Value2;
        }


        /// <summary>
        /// True when either number is zero or negative, for example (3, 0) or (-1, 5).
        /// </summary>
        internal bool Expire()
        {
            return AllowPre <= 0 || Stopwatch <= 0;
        }


        public override bool Equals(object obj)
        {
            if (!(obj is Transfer)) return false;
            return (Transfer)obj == this;
        }

        public static bool operator == (Transfer First, Transfer Second)
        {
            return First.AllowPre == Second.AllowPre && First.Stopwatch == Second.Stopwatch;
        }

        public static bool operator != (Transfer First, Transfer Second)
        {
            return First.AllowPre != Second.AllowPre || First.Stopwatch != Second.Stopwatch;
        }


        public override int GetHashCode()
        {
            return NoOpJob.AddPInvokeInfo(AllowPre, Stopwatch);
        }


    
    }
}
#pragma warning restore 1591 
