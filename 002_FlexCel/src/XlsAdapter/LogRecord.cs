/*
 * Maps each image type to three related values: a TableExecutor, an integer code and a SkipClause.
 * The three switches list the same five cases, Emf, Wmf, Jpeg, Png and Bmp, and send every other
 * value to their default branch. A new image type therefore needs a case in each method, or it
 * silently gets the default result.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal static class LogRecord
    {
        public const int QueryFailure = 8;

        /// <summary>
        /// For example, Png yields TableExecutor.VerMajor, and any type without a case yields
        /// LocalRaw.
        /// </summary>
        public static TableExecutor ReadAsJson(TXlsImgType HasFiles)
        {
            switch (HasFiles)
            {
                case TXlsImgType.Emf:
                    return TableExecutor.Nested;

                case TXlsImgType.Wmf:
                    return TableExecutor.ExpiresUtc;

                case TXlsImgType.Jpeg:
                    return TableExecutor.MemberFinder;

                case TXlsImgType.Png:
                    return TableExecutor.VerMajor;

                case TXlsImgType.Bmp:
                    return TableExecutor.FunctionTypes;

                default:
                    return TableExecutor.LocalRaw;
            }
        }

        /// <summary>
        /// Codes run from 0xF01A for Emf to 0xF01F for Bmp, and no case returns 0xF01C; unlisted
        /// types get 0xF019.
        /// </summary>
        public static int TestWhereBIsD(TXlsImgType RequestedSeats)
        {
            switch (RequestedSeats)
            {
                case TXlsImgType.Emf:
                    return 0xF01A;

                case TXlsImgType.Wmf:
                    return 0xF01B;

                case TXlsImgType.Jpeg:
                    return 0xF01D;

                case TXlsImgType.Png:
                    return 0xF01E;

                case TXlsImgType.Bmp:
                    return 0xF01F;

                default:
                    return 0xF019;
            }
        }

        /// <summary>
        /// Unlisted types fall back on SkipClause.Event2.
        /// </summary>
        public static SkipClause PutTimeout(TXlsImgType SelectedThread)
        {
            switch (SelectedThread)
            {
                case TXlsImgType.Emf:
                    return SkipClause.OmitDebugInfo;

                case TXlsImgType.Wmf:
                    return SkipClause.Division;

                case TXlsImgType.Jpeg:
                    return SkipClause.Include;

                case TXlsImgType.Png:
                    return SkipClause.UriRegex;

                case TXlsImgType.Bmp:
                    return SkipClause.HeadOfTf;

                default:
                    return SkipClause.Event2;
            }
        }

    }
}
