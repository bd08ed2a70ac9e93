/*
 * Reads an Open Packaging zip from the stream given to the constructor. Relationships are loaded
 * lazily per part name and cached in Relations, with the empty name standing for the package root;
 * a part without a relationships file gets an empty collection. Content types are read from
 * [Content_Types].xml on the first ProcessPackage call. ProcessPackage combines a part's stream,
 * content type and relationships into a PersonalInfo, while the other methods look up
 * relationships by type or id or test whether a part exists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Core
{
    /// <summary>
    /// It reads a package zip file.
    /// </summary>    
    internal class ParseMaster : IDisposable
    {
        private readonly TZippyReader Zip;
        /// <summary>
        /// Cache of relationships per source part name; entries are never removed, and an empty
        /// loaded collection is cached too.
        /// </summary>
        private readonly Dictionary<string, BsonBuffer> Relations;
        private readonly StorageMessage ContentTypes;
        private readonly Stream DataStream;
        public ParseMaster(Stream dataStream)
        {
            Zip = new TZippyReader(true);
            DataStream = dataStream;
            Zip.Open(DataStream, false);
            ContentTypes = new StorageMessage();
            Relations = new Dictionary<string, BsonBuffer>();
        }

        private void LoadRootRelations()
        {
            // Root relationships are loaded at most once.
            if (Relations.ContainsKey("")) return;
            BsonBuffer rootRelations = null;
            readRelations(ListReader.IntField(""), ref rootRelations);
            Relations.Add("", rootRelations);
        }

        /// <summary>
        /// Does nothing when relations already holds a collection; otherwise it creates one and
        /// fills it from the relationships file if the zip contains that file.
        /// </summary>
        private void readRelations(string relsFileName, ref BsonBuffer relations)
        {
            if (relations == null)
            {
                relations = new BsonBuffer();
                if (Zip.FileExists(ListReader.Generic(relsFileName)))
                {
                    using (Stream st = Zip.GetFile(ListReader.Generic(relsFileName)))
                    {
                        PersonalInfo.OpenIdProvider(st, relations);
                    }
                }
            }
        }


        /// <summary>
        /// Returns the cached relationships of partName, or loads and caches them; every caller
        /// gets the same cached object.
        /// </summary>
        public BsonBuffer MinCapacity(string partName)
        {
            if (Relations.TryGetValue(partName, out BsonBuffer ret))
            {
                return ret;
            }

            ret = null;
            readRelations(ListReader.IntField(partName), ref ret);
            Relations.Add(partName, ret);
            return ret;
        }

        public SpecialPolicy[] Substitute8(string partName, string relationshipType)
        {
            var relations = MinCapacity(partName);
            return PersonalInfo.GetNestedType(relationshipType, relations);
        }

        /// <summary>
        /// Looks the id up through the relationships collection's indexer.
        /// </summary>
        public SpecialPolicy DoCheckin(string partName, string id)
        {
            var relations = MinCapacity(partName);
            return relations[id];
        }


        /// <summary>
        /// Returns null when the part is not in the zip. The part's stream is opened here and
        /// handed to PersonalInfo, and no code in this class closes it.
        /// </summary>
        public PersonalInfo ProcessPackage(string partName)
        {
            string name = ListReader.Generic(partName);
            ReadContentTypes();
            if (!Zip.FileExists(name)) return null;

            return new PersonalInfo(Zip.GetFile(name), partName, GetContentType(partName), MinCapacity(partName));

        }

        private void ReadContentTypes()
        {
            // Skipped once the content types have been read.
            if (ContentTypes.Continue()) return;

            using (Stream contentTypeStream = Zip.GetFile("[Content_Types].xml"))
            {
                ContentTypes.GetMinSize(contentTypeStream);
            }
        }

        private string GetContentType(string partName)
        {
            return ContentTypes.TestTables(partName);
        }

        /// <summary>
        /// Returns the target of the first root relationship of this type, passed through
        /// ListReader.Given1, or null if no root relationship has that type.
        /// </summary>
        public string VariadicArgs3b(string relationshipType)
        {
            LoadRootRelations();
            foreach (SpecialPolicy r in Relations[""].Values)
            {
                if (r.MissCount == relationshipType) return ListReader.Given1(r.StartPosition);
            }
            return null;
        }

        public bool UrlEncoded(string partName)
        {
            string name = ListReader.Generic(partName);
            return Zip.FileExists(name);
        }

        #region IDisposable Members

        /// <summary>
        /// Disposal only disposes the zip reader.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        public void GetOperator()
        {
            if (Zip != null) Zip.Dispose();
        }

        protected virtual void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                GetOperator();
            }
        }
        #endregion
    }
}
