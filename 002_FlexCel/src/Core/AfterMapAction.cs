/*
 * Reads parts from a zip package opened over the given stream in the constructor. Each sheet's
 * relationship collection is parsed on first request and kept in a dictionary, so it is read at
 * most once; the package root's relationships share that dictionary under the empty-string key.
 * Content types come from [Content_Types].xml the first time a part is built. FindNodeByPath
 * combines a part's stream, its content type and its relationships into a CV_special, and Dispose
 * releases the zip reader.
 */
using System;
using System.Collections.Generic;

using System.IO;
using FlexCel.Core;

namespace FlexCel.Core
{
    internal class AfterMapAction : IDisposable
    {
        private readonly TZippyReader zip;
        private readonly Dictionary<string, TValueAndCount> relationships;
        private readonly AssetBase contentTypes;

        /// <summary>
        /// Kept as passed in; Dispose releases only the zip reader and never closes this stream.
        /// </summary>
        readonly Stream stream;

        public AfterMapAction(Stream stream)
        {
            this.zip = new TZippyReader(true);
            this.stream = stream;
            this.zip.Open(stream, false);
            this.contentTypes = new AssetBase();
            this.relationships = new Dictionary<string, TValueAndCount>();
        }

        /// <summary>
        /// The root entry uses the same "" key and the same Feature("") path as QueueSASTest(""),
        /// so whichever call runs first fills the shared cache entry.
        /// </summary>
        private void EnsureRootRelationships()
        {
            if (this.relationships.ContainsKey("")) return;
            TValueAndCount a = null;
            this.ReadRelationships(ModuleRefTable.Feature(""), ref a);
            this.relationships.Add("", a);
        }

        /// <summary>
        /// Does nothing when settings is already non-null, so a caller's object is never replaced.
        /// Otherwise it creates one and parses the relationships part through CV_special.Rotl32
        /// only if the PostCommit path exists in the zip.
        /// </summary>
        private void ReadRelationships(string path, ref TValueAndCount settings)
        {
            if (settings == null)
            {
                // A sheet with no relationships part still gets an empty TValueAndCount, never
                // null.
                settings = new TValueAndCount();
                if (this.zip.FileExists(ModuleRefTable.PostCommit(path)))
                {
                    string worksheetRelationsPath = ModuleRefTable.PostCommit(path);
                    using (Stream stream = this.zip.GetFile(worksheetRelationsPath))
                    {
                        CV_special.Rotl32(stream, settings);
                    }
                }
            }
        }

        /// <summary>
        /// On a cache miss the relationships are read and added. The earlier TryGetValue check
        /// means Add cannot meet a duplicate key, and ReadRelationships means the stored value is
        /// never null.
        /// </summary>
        public TValueAndCount QueueSASTest(string sheetName)
        {
            TValueAndCount result;
            if (this.relationships.TryGetValue(sheetName, out result)) return result;
            result = null;
            this.ReadRelationships(ModuleRefTable.Feature(sheetName), ref result);
            this.relationships.Add(sheetName, result);

            return result;
        }

        public MainClass[] SetIDList(string filename, string sheetPath)
        {
            return CV_special.SetSpherical(sheetPath, this.QueueSASTest(filename));
        }

        public MainClass InsertAt(string filename, string refersToSheet)
        {
            return this.QueueSASTest(filename)[refersToSheet];
        }

        /// <summary>
        /// EnsureContentTypes runs before the existence check, so content types are loaded even
        /// when the part is missing and null is returned. The stream from GetFile goes to
        /// CV_special and is not disposed here.
        /// </summary>
        public CV_special FindNodeByPath(string sheetName)
        {
            string sheetPath = ModuleRefTable.PostCommit(sheetName);
            this.EnsureContentTypes();
            if (!this.zip.FileExists(sheetPath)) return null;
            return new CV_special(this.zip.GetFile(sheetPath), sheetName, this.GetContentType(sheetName), this.QueueSASTest(sheetName));
        }

        private void EnsureContentTypes()
        {
            if (this.contentTypes.CallReadValue()) return;

            using (Stream stream = this.zip.GetFile("[Content_Types].xml"))
            {
                this.contentTypes.ImportModule(stream);
            }
        }

        /// <summary>
        /// Depends on EnsureContentTypes having run first; FindNodeByPath, its only caller, does
        /// that.
        /// </summary>
        private string GetContentType(string sheetName)
        {
            return this.contentTypes.ReadOptions(sheetName);
        }

        /// <summary>
        /// Scans the root relationships and returns the converted target of the first entry whose
        /// PrefSize equals sheetName exactly. Returns null when none match.
        /// </summary>
        public string StackAlloc(string sheetName)
        {
            this.EnsureRootRelationships();
            foreach (MainClass rr in this.relationships[""].Values)
            {
                if (rr.PrefSize == sheetName) return ModuleRefTable.ToCode(rr.ExplicitLayout);
            }
            return null;
        }

        /// <summary>
        /// Only tests whether the part exists; neither content types nor relationships are loaded.
        /// </summary>
        public bool ConvertCast(string sheetName)
        {
            string path = ModuleRefTable.PostCommit(sheetName);
            return this.zip.FileExists(path);
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        public void TestOrNull()
        {
            if (this.zip != null) zip.Dispose();
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.TestOrNull();
            }
        }
    }
}
