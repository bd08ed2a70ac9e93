/*
 * Loads the predefined table styles once, on first use of the class, from a gzip-compressed
 * embedded resource, and serves them by name with case ignored. LoadPresets reads named entries
 * until IsNumber holds for the name read before the loop, and each failed MakeUrl step throws an
 * internal error. Because loading runs from a static initializer, any such failure surfaces as a
 * TypeInitializationException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using FlexCel.Core;

namespace FlexCel.XlsAdapter;

internal class WhereChildC
{
    internal static readonly Dictionary<string, InputState> Customer = LoadPresets();

    private static Dictionary<string, InputState> LoadPresets()
    {
        Dictionary<string, InputState> predefined = new Dictionary<string, InputState>(StringComparer.OrdinalIgnoreCase);
        using (Stream stream = OpenPresetStream())
        {
            using var zr = TXlsxValueAxis.UnclosedTest(stream, false);
            Interface rootNode = Radial.Rectangular.ResolveView(zr, null);
            zr.MaxCopyTime = "";
            zr.MakeUrl();
            string lastStyleName = zr.CreateLogEvent();

            if (!zr.MakeUrl()) FlxMessages.ThrowException(FlxErr.ErrInternal);
            while (!zr.IsNumber(lastStyleName))
            {
                string name = zr.CreateLogEvent();
                if (!zr.MakeUrl()) FlxMessages.ThrowException(FlxErr.ErrInternal);
                var preset = new InputState();
                // Add throws on a repeated name, with case ignored.
                predefined.Add(name, preset);

                rootNode.CastAs(preset.ActiveTypes);
                rootNode.GetSigningHost(preset.ScoreProperty, -1);

                if (!zr.MakeUrl()) FlxMessages.ThrowException(FlxErr.ErrInternal);
            }
        }

        return predefined;
    }

    private static Stream OpenPresetStream()
    {
        Stream fs = AssemblyHelper.GetFlexCelAssembly().GetManifestResourceStream("FlexCel.XlsAdapter.PresetTableStyles.xml.gz");
        if (fs == null)
            FlxMessages.ThrowException(FlxErr.ErrInternal);

        // With leaveOpen false, disposing the GZipStream also disposes the resource stream.
        return new GZipStream(fs, CompressionMode.Decompress, false);
    }

    /// <summary>
    /// For an unknown name, returns false with both outputs null; otherwise returns the first
    /// ScoreProperty entry and the ActiveTypes.
    /// </summary>
    internal static bool TryGetPreset(string styleName, out ArrayHelper style, out FubuMode formats)
    {
        if (!Customer.TryGetValue(styleName, out InputState preset))
        {
            style = null;
            formats = null;
            return false;
        }

        style = preset.ScoreProperty[0];
        formats = preset.ActiveTypes;

        return true;
    }
}
