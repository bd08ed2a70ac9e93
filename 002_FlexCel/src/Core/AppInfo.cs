/*
 * Provides helpers for package part paths, plus a holder for one part's stream, name, content type
 * and relationship map. The static helpers add or strip a leading slash, take a name's extension
 * and build the matching relationships part path. VisitorPlugin parses a Relationships XML stream
 * into that map, looks entries up by id or by type, and owns the stream, which Dispose closes.
 */
using System;
using System.Collections.Generic;

#pragma warning disable 1591		//Ignore "Warning CS1591: Missing XML comment for publicly visible type or member"

namespace FlexCel.Core
{
	internal static class TableExecutor
	{
		public const string Controller = "[Content_Types].xml";

		public static string Replace1(string path) //returns a new path, removing initial slash.
		{
			if (!string.IsNullOrEmpty(path) && path[0] == '/') return path.Substring(1);
			return path;
		}

		/// <summary>
		/// Returns the text after the last dot: "xl/a.xml" gives "xml". A name with no dot comes
		/// back whole, and null or empty gives an empty string.
		/// </summary>
		public static string AddToArchive(string fileName) 
		{
			if (string.IsNullOrEmpty(fileName)) return "";

			int Position = fileName.LastIndexOf('.');
			if (Position < 0) Position = -1;

			return fileName.Substring(Position + 1);
		}

		/// <summary>
		/// Returns a part path with an initial slash.
		/// </summary>
		public static string BeforeTestRun(string path)
		{
			if (path.StartsWith("/", StringComparison.Ordinal)) return path;

			return "/" + path;
		}

		public static string HasOutput(string partName)
		{
			int Position = partName.LastIndexOf('/');
			if (Position < 0) Position = -1;

			// Puts the file name under a _rels folder beside it and drops any leading slash:
			// "/xl/workbook.xml" gives "xl/_rels/workbook.xml.rels", and "a.xml" gives
			// "_rels/a.xml.rels".
			return Replace1(partName.Substring(0, Position + 1) + "_rels/" + partName.Substring(Position + 1) + ".rels");
		}
	}

	/// <summary>
	/// Holds the stream of a part together with its relationships.
	/// </summary>
	internal class VisitorPlugin: IDisposable 
	{
	#region Constructors
	public VisitorPlugin
	(
	System.IO.Stream aStream,
	string aPartName,
	string aContentType,
	BooleanNode aRelationships
	)
	{
            FStream = aStream;
            FPartName = aPartName;
            FContentType = aContentType;
            FRelationships = aRelationships;

	}
    #endregion
    	
	 
	  	/// <summary>
	  	/// Moves the reader on to the next start or end element, skipping all other node kinds;
	  	/// returns false if the input ends first.
	  	/// </summary>
	  	internal static bool RemoveNodes(System.Xml.XmlReader reader)
		{
			bool ret = reader.Read();
			while (ret)
			{
				if (reader.NodeType == System.Xml.XmlNodeType.Element || reader.NodeType == System.Xml.XmlNodeType.EndElement) break;
				ret = reader.Read();
			}

			return ret;
		}

		internal static void LogicalAndTest(System.IO.Stream aStream, BooleanNode relationships)
		{
			System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings();
			settings.IgnoreWhitespace = true;
			using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(aStream, settings))
			{
				reader.MoveToContent();

				// The root must be a Relationships element; otherwise an invalid-file error is
				// thrown.
				if (reader.LocalName != "Relationships") FlxMessages.ThrowException(FlxErr.ErrInvalidXlsxFile);
				if (reader.IsEmptyElement) return; //Empty element.

				RemoveNodes(reader);

				// Each pass reads one Relationship element and rejects any other element name. The
				// loop ends when the reader reaches the closing Relationships tag.
				while (reader.LocalName != "Relationships")
				{
					if (reader.LocalName != "Relationship") FlxMessages.ThrowException(FlxErr.ErrInvalidXlsxFile);

					SparkleBubbles s = new SparkleBubbles();
					s.InEquality = reader.GetAttribute("Id");
					s.IsInUse = reader.GetAttribute("Target");
                    if (reader.GetAttribute("TargetMode") == "External") s.LeftMargin = AlwaysTrue.DataFromFake;
                    else s.LeftMargin = AlwaysTrue.Families;
					s.MarkLocalA = reader.GetAttribute("Type", "");

					// Entries without an Id are read but not stored.
					if (s.InEquality != null) relationships.Add(s.InEquality, s);

					RemoveNodes(reader);

					if (reader.LocalName == "Relationships") break;
					// A non-empty Relationship leaves the reader on its end tag, so one more Read
					// steps past it before the next element is checked.
					if (!reader.IsEmptyElement &&  reader.NodeType == System.Xml.XmlNodeType.EndElement) reader.Read();
				}
			}
		}

        public SparkleBubbles AddData(string id)
        {
            return FRelationships[id];
        }

        public SparkleBubbles[] SelectIndex()
        {
        SparkleBubbles[] A = new SparkleBubbles[FRelationships.Count];
            FRelationships.Values.CopyTo(A, 0);
            // Returns a sorted copy of all relationships, ordered by the ModelSubObject comparer;
            // the map itself is not changed.
            Array.Sort<SparkleBubbles>(A, new ModelSubObject());

            return A;
        }


        public SparkleBubbles[] TestAccess(string relationshipType)
        {
            return GetIsCollapsed(relationshipType, FRelationships);
        }

        /// <summary>
        /// Makes two passes over the map: the first counts matches of the type so the array is
        /// sized exactly, and the second fills it in enumeration order. No match gives an empty
        /// array.
        /// </summary>
        public static SparkleBubbles[] GetIsCollapsed(string relationshipType, BooleanNode relationships)
        {
            int Count = 0;
            foreach (SparkleBubbles s in relationships.Values)
            {
                if (s.MarkLocalA == relationshipType) Count++;
            }

            SparkleBubbles[] ret = new SparkleBubbles[Count];
            Count = 0;
            foreach (SparkleBubbles s in relationships.Values)
            {
                if (s.MarkLocalA == relationshipType)
                {
                    ret[Count] = s;
                    Count++;
                }
            }

            return ret;
        }


        #region Properties



        /// <summary>
        /// Gets the contents of the stream.
        /// </summary>
        public System.IO.Stream Prepare2()
        {
            return FStream;
        }


        public string Exporter
        {
            get
            {
                return FPartName;
            }
        }

        public string OnceProperties
        {
            get
            {
                return FContentType;
            }
        }


        #endregion
      #region Fields
  private string FPartName;
  private string FContentType;
  private System.IO.Stream FStream;
  private BooleanNode FRelationships;
        #endregion

		#region IDisposable Members

		/// <summary>
		/// Disposes the stream.
		/// </summary>
		public void Dispose()
		{
			// The part owns the stream it was given, so disposing the part disposes the stream.
			if (FStream != null) FStream.Dispose();
		}

		#endregion
	
	}
}
