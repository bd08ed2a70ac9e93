/*
 * Both CFF members always throw NotImplementedException with the shared message, so any call into
 * them aborts.
 */
using System;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Pdf
{
internal class BreakStatement
    {
        /// <summary>
        /// Both methods raise this same text, and it warns that a CFF font cannot serve as a
        /// fallback font.
        /// </summary>
        private const string MsgNotImplemented = "FlexCel cannot subset CFF Fonts. Note that fallback fonts are always subsetted, so you can't use a CFF font as fallback font.";

                #region CFF
        internal void StoreElements(TFontDataReader IsTopLevel, uint ViewModelPath)
        {
            throw new NotImplementedException(MsgNotImplemented);
        }

        internal TChunkByteArray GetUrls(AndConnector AreaName)
        {
            throw new NotImplementedException(MsgNotImplemented);
        }
#endregion
    }
}
