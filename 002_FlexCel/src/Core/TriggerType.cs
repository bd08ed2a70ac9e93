/*
 * Reads an Open Packaging content-types XML stream into case-insensitive Default and Override
 * maps, then answers content-type lookups for part names. AsText must run before NestedTypes, and
 * TestTDelegate reports whether it has.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;


namespace FlexCel.Core
{
	internal class TriggerType
	{
		#region Variables
		private Dictionary<string, string> DefaultTypes;
		private Dictionary<string, string> OverrideTypes;
		#endregion

		public string NestedTypes(string partName)
		{
			string Result;

			// Overrides win over defaults; keys use the leading-slash form, so "xl/a.xml" and
			// "/xl/a.xml" find the same entry.
			if (OverrideTypes.TryGetValue(AbsolutePartName(partName), out Result)) return Result;
			if (DefaultTypes.TryGetValue(DefaultImpl.SegmentEquals(partName), out Result)) return Result;

			// A part with neither an override nor a default entry is an invalid content type.
			FlxMessages.ThrowException(FlxErr.ErrInvalidContentType); 
			return "";
		}

		public void AsText(Stream stream)
		{
			// Loads only once; a later call keeps the first stream's data.
			if (DefaultTypes != null) return;
			DefaultTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			OverrideTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

			XmlReaderSettings xs = new XmlReaderSettings() { IgnoreWhitespace = true };
			using (XmlReader xr = XmlReader.Create(stream, xs))
			{
				ConsumerInfo.EnsureNoHoles(xr);
				if (xr.LocalName != "Types") FlxMessages.ThrowException(FlxErr.ErrInvalidXlsxFile);
				ConsumerInfo.EnsureNoHoles(xr);
				while (xr.LocalName != "Types")
				{
					if (xr.LocalName == "Default")
					{
						// Add throws on a repeated extension or part name, so duplicates fail the
						// load.
						DefaultTypes.Add(xr.GetAttribute("Extension"), xr.GetAttribute("ContentType"));
					}
					else if (xr.LocalName == "Override")
					{
						OverrideTypes.Add(AbsolutePartName(xr.GetAttribute("PartName")), xr.GetAttribute("ContentType"));
					}
					else FlxMessages.ThrowException(FlxErr.ErrInvalidXlsxFile); 
					
					if (!xr.IsEmptyElement) ConsumerInfo.EnsureNoHoles(xr);
					ConsumerInfo.EnsureNoHoles(xr);
				}
			}
		}

		private string AbsolutePartName(string partName)
		{
			if (string.IsNullOrEmpty(partName) || partName.StartsWith("/")) return partName;
			return "/" + partName;
		}

	    internal bool TestTDelegate()
	    {
	        return DefaultTypes != null;
	    }
	}
}
