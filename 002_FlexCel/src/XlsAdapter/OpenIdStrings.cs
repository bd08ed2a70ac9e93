/*
 * Helpers for row and column numbers: they clamp values, map the 16-bit and 8-bit maximum markers
 * to FlxConsts limits, and validate ranges by throwing XlsErr errors. They also narrow values to
 * ushort or byte storage.
 */
using FlexCel.Core;
namespace FlexCel.XlsAdapter
{
    internal static class OpenIdStrings
    {
        /// <summary>
        /// Clamps EscChar into 0..4000, and each time it is clamped NavigateUri is reset to 0. For
        /// example, (5000, 7) becomes (4000, 0).
        /// </summary>
        internal static void ComputeStats(ref int EscChar, ref int NavigateUri)
        {
            if (EscChar < 0)
            {
                EscChar = 0;
                NavigateUri = 0;
            }

            if (EscChar > 4000)
            {
                EscChar = 4000;
                NavigateUri = 0;
            }
        }

        #region Limit Tests
        internal static int GetHistory(int TextMarkers)
        {
            // Unless TargetRole is set, 0xffff is read as FlxConsts.Max_Rows instead of the
            // literal number.
            if (TextMarkers == 0xffff && !FlxConsts.TargetRole) return FlxConsts.Max_Rows;
            return TextMarkers;
        }
        internal static int GetHexNumber(int IndentCaseBody)
        {
            if (IndentCaseBody == 0xff && !FlxConsts.TargetRole) return FlxConsts.Max_Columns;
            return IndentCaseBody;
        }

        internal static void ForETag(int IsImported)
        {
            // Errors report one-based counts: row index 70000 is reported as 70001 against the
            // limit 65536.
            if (IsImported < 0 || IsImported > 0xffff)
                XlsMessages.ThrowException(XlsErr.ErrTooManyRows, checked(IsImported + 1), 0x10000);
        }

        internal static void AddTaskAsync(int EditMode)
        {
            if (EditMode < 0 || EditMode > 0xff)
                XlsMessages.ThrowException(XlsErr.ErrTooManyColumns, checked(EditMode + 1), 0x100);
        }

        internal static void ListAllGitAcls(int WasDisposed)
        {
            if (WasDisposed < 0 || WasDisposed > 4050) XlsMessages.ThrowException(XlsErr.ErrTooManyXFDefs);
        }


        internal static int ExpectedLength(int HasScopes)
        {
            // When TargetRole is off, 0xfffff maps back to 0xffff. Any other value must lie in
            // 0..0xffff or ForETag throws.
            if (HasScopes == 0xfffff && !FlxConsts.TargetRole) return 0xffff;
            ForETag(HasScopes);
            return HasScopes;
        }

        internal static int JoinTest(int PathAndQuery)
        {
            if (PathAndQuery == 0x3FFF && !FlxConsts.TargetRole) return 0xff;
            AddTaskAsync(PathAndQuery);
            return PathAndQuery;
        }

        internal static int WriteBinary(int UseExplict)
        {
            // Accepts -32768..32766, and the ushort cast reinterprets negatives, so -1 becomes
            // 65535.
            if (UseExplict >= short.MaxValue || UseExplict < short.MinValue) XlsMessages.ThrowException(XlsErr.ErrTooManyRows, UseExplict, 0x10000);
            UseExplict = (ushort)UseExplict;
            return UseExplict;
        }

        internal static int GetRole(int Counter6)
        {
            // Accepts -128..126, and the byte cast maps -1 to 255.
            if (Counter6 >= sbyte.MaxValue || Counter6 < sbyte.MinValue) XlsMessages.ThrowException(XlsErr.ErrTooManyColumns, Counter6, 0x100);
            Counter6 = (byte)Counter6;
            return Counter6;
        }
        #endregion

    }
}
