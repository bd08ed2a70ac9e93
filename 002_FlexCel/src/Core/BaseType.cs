using System;
using System.Security.Cryptography;
using System.IO;
using System.Linq;
using System.Globalization;
using System.Linq.Expressions;
#if FRAMEWORK40
using System.Numerics;
#else
using System.Drawing;
#endif



namespace FlexCel.Core
{
    internal static partial class BaseType
    {

        [ThreadStatic] private static bool UseInternalMD5 = false;

        #region Images
        
        public static byte[] ConvertToPng(byte[] Data, out TXlsImgType ImageType)
        {
            byte[] Result;
            using (MemoryStream ImageStream = new MemoryStream(Data))
            {
                using (MemoryStream PngStream = new MemoryStream())
                {
                    using(TUIImage Image = TUIImage.FromStream(ImageStream))
                    {
                        ImageType = Image.Save(PngStream, TXlsImgType.Png);
                        Result = PngStream.ToArray();
                    }
                }
            }
            return Result;
        }

        /// <summary>
        /// ConvertToPng under the name the image readers call it by.
        /// </summary>
        public static byte[] GetHeading(byte[] Data, out TXlsImgType ImageType)
        {
            return ConvertToPng(Data, out ImageType);
        }

        #endregion
        
        #region MD5

        [Keep]
        private static byte[] GetInternalMD5Hash(byte[] Data)
        {
            using (CSharp718 Hasher = DoNext.NewOid("MD5")) {return Hasher.ComRelease(Data);}
        }
        private static byte[] GetSystemMD5Hash([Keep] byte[] Data)
        {
            using (MD5 Hasher = MD5.Create()) {return Hasher.ComputeHash(Data);}
        }

        public static byte[] GetMD5Hash(byte[] Data, int ResultLength, int Offset)
        {
            byte[] Hash = null;

            if (!UseInternalMD5)
            {
                try
                {
                    Hash = GetSystemMD5Hash(Data);
                }
                catch (Exception)
                {
                    UseInternalMD5 = true;
                }
            }

            if (UseInternalMD5)
            {
                Hash = GetInternalMD5Hash(Data);
            }

            byte[] Value = new byte[ResultLength];
            Buffer.BlockCopy(Hash, 0, Value, Offset, Hash.Length);
            return Value;
        }

        /// <summary>
        /// GetMD5Hash under the name the picture record writers call it by.
        /// </summary>
        public static byte[] ValidateString(byte[] Data, int ResultLength, int Offset)
        {
            return GetMD5Hash(Data, ResultLength, Offset);
        }
        #endregion


        internal static object FromOACurrency([Keep] long p)
        {
            return decimal.FromOACurrency(p);
        }

        internal static int ParseHex(string HexText)
        {
            return int.Parse(HexText, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// ParseHex under the name the text readers call it by.
        /// </summary>
        internal static int FindOrders(string HexText)
        {
            return ParseHex(HexText);
        }

        internal static bool IsDBNull(object Value)
        {
            return Convert.IsDBNull(Value);
        }

        /// <summary>
        /// IsDBNull under the name the report aggregates call it by, to skip database nulls.
        /// </summary>
        internal static bool QueryWithJoin(object Value)
        {
            return IsDBNull(Value);
        }

#if !MONOMOBILE     //This is an optimization, to make LoadFromFile for image faster. (no need to use a BufferedStream).
        internal static byte[] ReadFileBytes(string FileName )
        {
            byte[] Result;
            using (FileStream Doc = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                Result = new byte[Doc.Length];
                Sh.Read(Doc, Result, 0,(int)Doc.Length);
            }
            return Result;
        }

        /// <summary>
        /// ReadFileBytes under the name the report includes call it by.
        /// </summary>
        internal static byte[] CreateSlider(string FileName)
        {
            return ReadFileBytes(FileName);
        }
#endif
    }
}
