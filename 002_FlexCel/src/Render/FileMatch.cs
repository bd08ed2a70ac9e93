/*
 * Carries rendering settings as plain fields, with the color starting as TUIColor.Empty;
 * SetFilePointer hands back a separate instance holding the same eight values.
 */
using FlexCel.Core;
using System.Runtime.CompilerServices;

#pragma warning disable 1591
// ReSharper disable FieldCanBeMadeReadOnly.Global



namespace FlexCel.Render
{
    internal class FileMatch
    {
        internal double FinalSprites;
        internal TUISmoothingMode FdFamORAssem;
        internal TUIInterpolationMode NgProperty;
        internal bool UsernameTarget;
        internal TImageNaming BitsPerDigit;
        internal TUIColor RgbTable;
        internal bool StateAccessor;
        internal bool ServerLock;

        internal FileMatch()
        {
            RgbTable = TUIColor.Empty;
        }
        /// <summary>
        /// Returns object, so callers must cast back; a field added to the class must also be
        /// listed here, or copies lose its value.
        /// </summary>
        public object SetFilePointer()
        {
            return new FileMatch() {FinalSprites = FinalSprites, FdFamORAssem= FdFamORAssem, NgProperty = NgProperty, UsernameTarget = UsernameTarget, BitsPerDigit = BitsPerDigit, RgbTable =RgbTable, StateAccessor = StateAccessor, ServerLock = ServerLock};
        }
    }
}
