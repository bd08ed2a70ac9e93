using System;
using System.Collections.Generic;
using System.IO;

namespace FlexCel.Core
{
	/// <summary>
	/// An opened package (an xlsx file) being read: its parts, their content types and their
	/// relationships. The relationships of each part are read once and cached, and content types
	/// are read the first time a part is opened.
	/// </summary>
	internal class InsideBehavior : IDisposable
	{
		private readonly TZippyReader Zip;
		private readonly GoogleConsumer ContentTypes;
		private readonly Dictionary<string, PTable> Relationships;

		/// <summary>
		/// Opens the package in stream. The stream is not closed when this object is disposed.
		/// </summary>
		public InsideBehavior(Stream stream)
		{
			Zip = new TZippyReader(true);
			Zip.Open(stream, false);
			ContentTypes = new GoogleConsumer();
			Relationships = new Dictionary<string, PTable>();
		}

		/// <summary>
		/// Relationships of a part ("" for the package itself). A part without a rels file has an
		/// empty table, which is cached too.
		/// </summary>
		public PTable FromHex(string partName)
		{
			PTable ret;
			if (Relationships.TryGetValue(partName, out ret)) return ret;

			ret = new PTable();
			string relsName = MapReduce.GetIndent(partName);
			if (Zip.FileExists(relsName))
			{
				using (Stream fs = Zip.GetFile(relsName))
				{
					EndsWithSlash.ExtractDockBar(fs, ret);
				}
			}

			Relationships.Add(partName, ret);
			return ret;
		}

		/// <summary>
		/// Relationships of a part that have the given type, in the order of its rels file.
		/// </summary>
		public LeafVFTPath[] FilterMaxStack(string partName, string relationshipType)
		{
			return EndsWithSlash.CheckFloat(relationshipType, FromHex(partName));
		}

		/// <summary>
		/// The relationship of a part with the given id.
		/// </summary>
		public LeafVFTPath SetBehaviors(string partName, string id)
		{
			LeafVFTPath ret;
			if (!FromHex(partName).TryGetValue(id, out ret)) FlxMessages.ThrowException(FlxErr.ErrInvalidXlsxFile);
			return ret;
		}

		/// <summary>
		/// Opens a part, or returns null if the package does not have it.
		/// </summary>
		public EndsWithSlash GetMeanColor(string partName)
		{
			string name = MapReduce.TestExclude(partName);
			if (!ContentTypes.GetStreamHead())
			{
				using (Stream ct = Zip.GetFile(MapReduce.ContentTypesFile))
				{
					ContentTypes.ConvertBody(ct);
				}
			}

			if (!Zip.FileExists(name)) return null;
			return new EndsWithSlash(Zip.GetFile(name), ContentTypes.InvokeOnError(partName), partName, FromHex(partName));
		}

		/// <summary>
		/// Target of the first package relationship with the given type, as a part name starting
		/// with "/"; null if there is none.
		/// </summary>
		public string IllegalAsync(string relationshipType)
		{
			foreach (LeafVFTPath rel in FilterMaxStack("", relationshipType))
			{
				return MapReduce.AddSlashStart(rel.FnDo2);
			}

			return null;
		}

		/// <summary>
		/// True if the package has the part.
		/// </summary>
		public bool ReadOid(string partName)
		{
			return Zip.FileExists(MapReduce.TestExclude(partName));
		}

		#region IDisposable Members
		public void Dispose()
		{
			ParseObject();
		}

		/// <summary>
		/// Closes the package. The stream it was opened from stays open.
		/// </summary>
		public void ParseObject()
		{
			Zip.Dispose();
		}
		#endregion
	}
}
