/*
 * Wraps chart data records as small typed views, each exposing integer values taken from fixed
 * offsets in the record. Every class hands its line, byte data and continue record unchanged to
 * the TChartDataRecord base, which does all reading and writing. Getters read through GenericEnum
 * or CalculateSizes at an offset and cast the result to int. Setters send the same offset and the
 * new value to IsTable, so each property's read and write address the same place.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class CommonUtils : TChartDataRecord
    {
        internal CommonUtils(int Line, byte[] Data, TContinueRecord ec)
            :	base(Line, Data, ec)
        {}

        /// <summary>
        /// The three flags test the value at offset 0 against 0, 1 and 2, so at most one is true at
        /// a time; any other value leaves all three false.
        /// </summary>
        internal bool IsDiagonal
        {
            get
            {
                return GenericEnum(0) == 0;
            }
        }
        internal bool IsWithin
        {
            get
            {
                return GenericEnum(0) == 1;
            }
        }
        internal bool IsNotWithin
        {
            get
            {
                return GenericEnum(0) == 2;
            }
        }
    }
    /// <summary>
    /// Adds no members of its own; it only forwards construction to the base and serves as the
    /// shared parent of the classes below.
    /// </summary>
    internal class SourceClass : TChartDataRecord
    {
        internal SourceClass(int Line, byte[] Data, TContinueRecord ec)
            :	base(Line, Data, ec)
        {}
    }
    internal class UserController : SourceClass
    {
        internal UserController(int Line, byte[] Data, TContinueRecord ec)
            :	base(Line, Data, ec)
        {}

        /// <summary>
        /// The getter reads offset 0 and the setter writes offset 0, so writing a value and then
        /// reading it goes through the same field.
        /// </summary>
        internal int RetrieveResult
        {
            get
            {
                return (int)GenericEnum(0);
            }
            set
            {
                IsTable(0, value);
            }
        }
    }
    internal class FailFastLogger : SourceClass
    {
        internal FailFastLogger(int Line, byte[] Data, TContinueRecord ec)
            :	base(Line, Data, ec)
        {}

        /// <summary>
        /// Offsets 0 and 2 are read with CalculateSizes rather than GenericEnum, while the setters
        /// still go through IsTable at the same offsets.
        /// </summary>
        internal int AssemblyIdentitySrc
        {
            get
            {
                return (int)CalculateSizes(0);
            }
            set
            {
                IsTable(0, value);
            }
        }
        internal int AssemblyIdentityImages
        {
            get
            {
                return (int)CalculateSizes(2);
            }
            set
            {
                IsTable(2, value);
            }
        }
        /// <summary>
        /// Unlike the two properties above, offset 4 is read with GenericEnum, so this class mixes
        /// both read paths.
        /// </summary>
        internal int BorderRange
        {
            get
            {
                return (int)GenericEnum(4);
            }
            set
            {
                IsTable(4, value);
            }
        }
    }
    internal class DockLayout : SourceClass
    {
        internal DockLayout(int Line, byte[] Data, TContinueRecord ec)
            :	base(Line, Data, ec)
        {}

        internal int UserData
        {
            get
            {
                return (int)GenericEnum(0);
            }
            set
            {
                IsTable(0, value);
            }
        }
    }
    internal class RenderStatus : SourceClass
    {
        internal RenderStatus(int Line, byte[] Data, TContinueRecord ec)
            :	base(Line, Data, ec)
        {}

        /// <summary>
        /// Exposes three fields at offsets 0, 2 and 4, each read with GenericEnum and written with
        /// IsTable at the same offset.
        /// </summary>
        internal int PathData
        {
            get
            {
                return (int)GenericEnum(0);
            }
            set
            {
                IsTable(0, value);
            }
        }
        internal int PatternSrc
        {
            get
            {
                return (int)GenericEnum(2);
            }
            set
            {
                IsTable(2, value);
            }
        }
        internal int ValueX1
        {
            get
            {
                return (int)GenericEnum(4);
            }
            set
            {
                IsTable(4, value);
            }
        }
    }
    /// <summary>
    /// Like SparkleRepo, it declares only a constructor and adds no accessors.
    /// </summary>
    internal class TableItem : SourceClass
    {
        internal TableItem(int Line, byte[] Data, TContinueRecord ec)
            :	base(Line, Data, ec)
        {}
    }
    internal class JsonTextReader : SourceClass
    {
        internal JsonTextReader(int Line, byte[] Data, TContinueRecord ec)
            :	base(Line, Data, ec)
        {}

        /// <summary>
        /// Its three properties use offsets 0, 2 and 4, the same layout as RenderStatus.
        /// </summary>
        internal int TokenPosition
        {
            get
            {
                return (int)GenericEnum(0);
            }
            set
            {
                IsTable(0, value);
            }
        }
        internal int Bytes
        {
            get
            {
                return (int)GenericEnum(2);
            }
            set
            {
                IsTable(2, value);
            }
        }
        internal int Data
        {
            get
            {
                return (int)GenericEnum(4);
            }
            set
            {
                IsTable(4, value);
            }
        }
    }
    internal class SparkleRepo : SourceClass
    {
        internal SparkleRepo(int Line, byte[] Data, TContinueRecord ec)
            :	base(Line, Data, ec)
        {}
    }
    internal class TypeConvertKey : TChartDataRecord
    {
        internal TypeConvertKey(int Line, byte[] Data, TContinueRecord ec)
            :	base(Line, Data, ec)
        {}

        /// <summary>
        /// A read-only method rather than a property: it returns the value at offset 0 cast to int
        /// and has no matching setter.
        /// </summary>
        internal int MapField()
        {
            return (int)GenericEnum(0);
        }
    }

}
