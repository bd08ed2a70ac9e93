using System;
using System.Collections.Generic;
using System.Text;
using FlexCel.Core;

#nullable disable
namespace FlexCel.Pdf;

#region structRecord

internal struct HttpUtility
{
    #region Public Fields (2)

    /// <summary>
    /// Action to take if the rendering font has any unlicensed character.
    /// </summary>
    public TUnlicensedFontAction Survivors;

    /// <summary>
    /// PostScript name of the Font used for rendering when no embedded font has any licensed glyphs.
    /// </summary>
    public string CompilerErrors;
    #endregion Public Fields

    #region Internal Methods (2)

    internal string ConvertToInt()
    {
        // Falls back to "Arial" when no name is set, whether null or empty.
        if (!string.IsNullOrEmpty(CompilerErrors)) return CompilerErrors;
        return "Arial";
    }

    /// <summary>
    /// Default: raise an error on unlicensed characters and use no named fallback font.
    /// </summary>
    internal static HttpUtility IsEmptyString() => new HttpUtility { Survivors = TUnlicensedFontAction.Error, CompilerErrors = null };
    #endregion Internal Methods
}
#endregion //structRecord

internal class FullUrlModel : Dictionary<string, string>  //Ordinal comparing
{
}

/// <summary>
/// Converts values to strings to be written in a PDF document.
/// </summary>
internal static class ConsoleMain
{
    #region Public Methods (11)

    /// <summary>
    /// Converts a double number to a string to pass to a PDF document.
    /// </summary>
    public static string MiLightRed(double SectionType)
    {
        // Values are clamped to plus or minus 4,000,000 so huge or infinite coordinates still give
        // a finite number.
        if (SectionType > 4000000) SectionType = 4000000;
        if (SectionType < -4000000) SectionType = -4000000;

        // At most four decimals and no exponent, with a dot separator whatever the current
        // culture; 1.23456 becomes "1.2346".
        string retVal = SectionType.ToString("0.####", System.Globalization.CultureInfo.InvariantCulture);

        // Tiny negatives round to "-0", which is replaced by "0".
        if (retVal == "-0") return "0";
        return retVal;
    }

    /// <summary>
    /// Converts a double number to a string to pass to a PDF document.
    /// </summary>
    /// <remarks>Unlike <see cref="MiLightRed"/>, this method doesn't limit the range of the number.</remarks>
    public static string BuildArc(double OrderedNodes)
    {
        string retVal = OrderedNodes.ToString("0.####", System.Globalization.CultureInfo.InvariantCulture);

        if (retVal == "-0") return "0";
        return retVal;
    }

    /// <summary>
    /// Converts a long number to a string to pass to a PDF document.
    /// </summary>
    public static string TestReset(long PrivateSetter)
    {
        return PrivateSetter.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Converts a Color to a string to pass to a PDF document.
    /// </summary>
    public static string StructComplex(TUIColor Processes)
    {
        // Channels 0 to 255 are scaled to 0 to 1; 255, 128, 0 gives "1 0.502 0".
        return MiLightRed(Processes.R / 255d) + " " + MiLightRed(Processes.G / 255d) + " " + MiLightRed(Processes.B / 255d);
    }

    /// <summary>
    /// Converts a rectangle to a string to pass to a PDF document.
    /// </summary>
    /// <param name="LoggerOrdinal">Rectangle to convert.</param>
    /// <param name="Layers">True if the resulting string needs the start and end array tokens.</param>
    public static string GetCache(TUIRectangle LoggerOrdinal, bool Layers)
    {
        StringBuilder Retorno = new();

        if (Layers)
        {
            Retorno.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
        }

        Retorno.Append(MiLightRed(LoggerOrdinal.Left));
        Retorno.Append(' ');
        Retorno.Append(MiLightRed(LoggerOrdinal.Top));
        Retorno.Append(' ');
        Retorno.Append(MiLightRed(LoggerOrdinal.Right));
        Retorno.Append(' ');
        Retorno.Append(MiLightRed(LoggerOrdinal.Bottom));

        if (Layers)
        {
            Retorno.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
        }

        return Retorno.ToString();
    }

    /// <summary>
    /// Converts a rectangle to a string to pass to a PDF document.
    /// </summary>
    /// <param name="ForceLogLevel">Rectangle to convert.</param>
    /// <param name="JobInstance">True if the resulting string needs the start and end array tokens.</param>
    public static string SetReplayData(TUIRectangle ForceLogLevel, bool JobInstance)
    {
        StringBuilder Retorno = new();

        if (JobInstance)
        {
            Retorno.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
        }

        Retorno.Append(MiLightRed(ForceLogLevel.Left));
        Retorno.Append(' ');
        Retorno.Append(MiLightRed(ForceLogLevel.Top));
        Retorno.Append(' ');
        // Unlike GetCache, this writes width and height, not right and bottom.
        Retorno.Append(MiLightRed(ForceLogLevel.Width));
        Retorno.Append(' ');
        Retorno.Append(MiLightRed(ForceLogLevel.Height));

        if (JobInstance)
        {
            Retorno.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
        }

        return Retorno.ToString();
    }

    /// <summary>
    /// Converts an array of double numbers to a string to pass to a PDF document.
    /// </summary>
    /// <param name="Runner">Numbers to convert.</param>
    /// <param name="ImportAction">True if the resulting string needs the start and end array tokens.</param>
    public static string SetOptions(double[] Runner, bool ImportAction)
    {
        StringBuilder Retorno = new();

        if (ImportAction)
        {
            Retorno.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
        }

        for (int i = 0; i < Runner.Length; i++)
        {
            Retorno.Append(MiLightRed(Runner[i]));
            // No trailing space after the last number; an empty array gives "" or "[]".
            if (i < Runner.Length - 1) Retorno.Append(' ');
        }

        if (ImportAction)
        {
            Retorno.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
        }
        return Retorno.ToString();
    }

    /// <summary>
    /// Converts an array of integer numbers to a string to pass to a PDF document.
    /// </summary>
    /// <param name="RoutePattern">Numbers to convert.</param>
    /// <param name="WriteConcern">True if the resulting string needs the start and end array tokens.</param>
    public static string Delete(int[] RoutePattern, bool WriteConcern)
    {
        StringBuilder Retorno = new();

        if (WriteConcern)
        {
            Retorno.Append(TPdfTokens.GetString(TPdfToken.OpenArray));
        }

        for (int i = 0; i < RoutePattern.Length; i++)
        {
            Retorno.Append(TestReset(RoutePattern[i]));
            if (i < RoutePattern.Length - 1) Retorno.Append(' ');
        }

        if (WriteConcern)
        {
            Retorno.Append(TPdfTokens.GetString(TPdfToken.CloseArray));
        }
        return Retorno.ToString();
    }

    /// <summary>
    /// Converts an array of bytes to an hexadecimal string to pass to a PDF document.
    /// </summary>
    /// <param name="TextConvert">Bytes to convert.</param>
    /// <param name="IsReusable">True if the resulting string needs the start and end string tokens.</param>
    public static string NoSecret(byte[] TextConvert, bool IsReusable)
    {
        // Two hex digits per byte plus room for the delimiters; byte 10 becomes "0A".
        var Retorno = new StringBuilder(TextConvert.Length * 2 + 4);

        if (IsReusable)
        {
            Retorno.Append('<');
        }

        for (int i = 0; i < TextConvert.Length; i++)
        {
            Retorno.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "{0:X2}", TextConvert[i]);
        }
        if (IsReusable)
        {
            Retorno.Append('>');
        }
        return Retorno.ToString();
    }
    #endregion Public Methods
}
