/*
 * Reads [Content_Types].xml once and answers content-type lookups for package parts. GetMinSize
 * fills two case-insensitive tables: defaults keyed by extension and overrides keyed by part name
 * with a leading slash. TestTables checks the overrides first and falls back to the defaults.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics.CodeAnalysis;
using System.Xml;
using FlexCel.Core;
using System.Security.Cryptography;


namespace FlexCel.Core
{
    /// <summary>
    /// It reads the file [Content_Types].xml
    /// </summary>
    internal class StorageMessage 
    {
		/// <summary>
		/// Both tables stay null until GetMinSize runs; Continue uses that to tell whether the file
		/// was read.
		/// </summary>
		private Dictionary<string, string> DefaultTypes;
		private Dictionary<string, string> OverrideTypes;

		/// <summary>
		/// An Override for the part wins over the Default for its extension; a part that matches
		/// neither is reported as FlxErr.ErrInvalidContentType.
		/// </summary>
		public string TestTables(string partName)
		{
            string ret;
            if (OverrideTypes.TryGetValue(NormalizePartName(partName), out ret)) return ret;
            if (DefaultTypes.TryGetValue(ListReader.OnLostFocus(partName), out ret)) return ret;
            
            FlxMessages.ThrowException(FlxErr.ErrInvalidContentType);
            return "";
		}

        /// <summary>
        /// The root element must be Types, and each child must be Default or Override, or the file
        /// is reported as ErrInvalidXlsxFile. The loop ends when the reader is back on an element
        /// named Types. A repeated extension or part name makes Dictionary.Add throw.
        /// </summary>
        public void GetMinSize(Stream dataStream)
        {
            if (DefaultTypes != null) return; //already read.
			DefaultTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			OverrideTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

			XmlReaderSettings xrs = new XmlReaderSettings();
			xrs.IgnoreWhitespace = true;
            using (XmlReader reader = XmlReader.Create(dataStream, xrs))
            {
                PersonalInfo.ParseGitConfig(reader);
                if (reader.LocalName != "Types")
                {
                    FlxMessages.ThrowException(FlxErr.ErrInvalidXlsxFile);
                }

                PersonalInfo.ParseGitConfig(reader);
                //Searching all definitions

                while (reader.LocalName != "Types")
                {

                    if (reader.LocalName == "Default")
                    {
                        DefaultTypes.Add(reader.GetAttribute("Extension"), reader.GetAttribute("ContentType"));
                    }
                    else if (reader.LocalName == "Override")
                    {
                        OverrideTypes.Add(NormalizePartName(reader.GetAttribute("PartName")), reader.GetAttribute("ContentType"));
                    }
                    else
                    {
                        FlxMessages.ThrowException(FlxErr.ErrInvalidXlsxFile);
                    }

                    // Non-empty elements take one more ParseGitConfig call before the call that
                    // moves to the next entry.
                    if (!reader.IsEmptyElement)
                    {
                        PersonalInfo.ParseGitConfig(reader);
                    }

                    PersonalInfo.ParseGitConfig(reader);
                }
            }
		}

        /// <summary>
        /// Adds a leading '/', so "a/b.xml" and "/a/b.xml" find the same override; null and empty
        /// names come back unchanged.
        /// </summary>
        private string NormalizePartName(string partName)
        {
            if (string.IsNullOrEmpty(partName) || partName.StartsWith("/"))
            {
                return partName;
            }

            return '/' + partName;
        }

        ///<summary>Returns true if the definitions have been read.</summary>
        internal bool Continue()
        {
            return DefaultTypes != null;
        }
    }
}
