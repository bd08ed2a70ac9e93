/*
 * Builds a case-insensitive map from style name to MainModel once, in the static constructor, by
 * parsing a gzip-compressed embedded resource. The first token is taken as the end marker; each
 * later token is a name whose MainModel is then filled from the parser. Any parse step that fails
 * raises ErrInternal, and since this happens in a static constructor, the failure makes the type
 * unusable for the rest of the process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using FlexCel.Core;

namespace FlexCel.XlsAdapter;
internal class GraphQuery
{
	internal static readonly Dictionary<string, MainModel> QueryPath;
	static GraphQuery()
	{
        QueryPath = new(StringComparer.OrdinalIgnoreCase);
        using Stream s = Add2(); // Read preset styles catalog from the embedded resource.
        using IntParser p = IntParser.GetCachePath(s, false);
        IntegralSet fileSerializer = MockDataReader.ShowHelpCmd.AssignValue(p, null);

        p.FnDo2 = "";
        p.VisitBinary();
        string endToken = p.GetToken();

        if (!p.VisitBinary()) FlxMessages.ThrowException(FlxErr.ErrInternal);

        while (!p.RepeatTest3(endToken))
        {
            string s1 = p.GetToken();
            if (!p.VisitBinary()) FlxMessages.ThrowException(FlxErr.ErrInternal);

            MainModel tableStyle = new();
            // Dictionary.Add throws on a name already present, even one differing only in letter
            // case.
            QueryPath.Add(s1, tableStyle);

            // Load table styles.
            fileSerializer.AddMetadata(tableStyle.HttpListener);
            fileSerializer.CreateJson(tableStyle.PullRequest, -1);

            if (!p.VisitBinary()) FlxMessages.ThrowException(FlxErr.ErrInternal);

        }
    }

    private static Stream Add2()
    {
        // The resource name must match the embedded file exactly, or a null stream leads to
        // ErrInternal.
        Stream s = AssemblyHelper.GetFlexCelAssembly().GetManifestResourceStream("FlexCel.XlsAdapter.PresetTableStyles.xml.gz");
        if (s == null) FlxMessages.ThrowException(FlxErr.ErrInternal);

        return new System.IO.Compression.GZipStream(s, System.IO.Compression.CompressionMode.Decompress);
    }

    internal static bool TryGetModels(string dataType, out DocFileBuilder models, out ExecutionState overflowAction)
	{
		if (!QueryPath.TryGetValue(dataType, out MainModel value))
		{
			models = null;
			overflowAction = null;
			return false;
		}
		// Only the first entry of PullRequest is handed out; both outputs are null when the name
		// is unknown.
		models = value.PullRequest[0];
		overflowAction = value.HttpListener;
		return true;
	}
}
