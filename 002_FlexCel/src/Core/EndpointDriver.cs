using System;
using System.Collections.Generic;
using System.IO;

namespace FlexCel.Core
{

    /// <summary>
    /// Represents an opened package.
    /// </summary>
    internal class EndpointDriver: IDisposable
	{
        TZippyReader reader;
        Dictionary<string, TFChunkChaser> repCache;
        RouteConfig inflator;
        Stream from; //We need to hold to the original stream until we close.

        public EndpointDriver(Stream stream)
        {
            reader = new TZippyReader(true);

            this.from = stream;
            reader.Open(from, false);
            repCache = new Dictionary<string, TFChunkChaser>();
            inflator = new RouteConfig();
        }

        /// <summary>
        /// Package-level relationships are cached under the key "" and read from "_rels/.rels".
        /// </summary>
        private void TestOneMaxKey()
        {
            if (repCache.ContainsKey(""))
                return;

            TFChunkChaser res = null;
            LoadDialogRoot(JsonFormatter.BlobEquals(""), ref res);
            repCache.Add("", res);
        }

        private void LoadDialogRoot(string relationshipPartName, ref TFChunkChaser cacheEntry)
        {
            // A missing relationship part still yields an empty entry, so that entry is cached and
            // the part is never looked up again.
            if (cacheEntry == null)
            {
                cacheEntry = new TFChunkChaser();

                if (reader.FileExists(JsonFormatter.VisitCaseLabel(relationshipPartName)))
                {
                    using (Stream fs = reader.GetFile(JsonFormatter.VisitCaseLabel(relationshipPartName)))
                    {
                        BinderFlags.GetAliasOrName(fs, cacheEntry);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the relationship cache for a give relationship part. Cache it
        /// if it is the first time is read.
        /// </summary>
        /// <param name="relationshipPartName">Relationship part name to retrieve</param>
        /// <returns>the corresponding relationship cache or create an empty
        /// cache if the part does not exist.</returns>
        public TFChunkChaser ResolveSubs(string relationshipPartName)
        {
            TFChunkChaser res = null;

            // Keys are not normalized, so "/a" and "a" are cached and loaded separately.
            if (repCache.TryGetValue(relationshipPartName,out res))
                return res;

            res = null;
            // The argument is a source part name, which BlobEquals turns into its relationship
            // part name.
            LoadDialogRoot(JsonFormatter.BlobEquals(relationshipPartName), ref res);
            repCache.Add(relationshipPartName, res);
            return res;
        }

        public Direction [] RemoveMark(string relationshipPartName, string sourcePartName)
        {
            return BinderFlags.TryAction(sourcePartName, ResolveSubs(relationshipPartName));
        }

        public Direction Repeat1(string relationshipPartName, string id)
        {
            return ResolveSubs(relationshipPartName)[id];
        }


        /// <summary>
        /// Helper method to create a part from its name.
        /// Returns null if the part does not exist.
        /// </summary>
        /// <param name="partName">Part name</param>
        public BinderFlags MakeGeneric(string partName)
        {
            string pName = JsonFormatter.VisitCaseLabel(partName);

            // This runs before the existence check, so [Content_Types].xml is read even for a
            // missing part.
            LocateCommand();

            if (!reader.FileExists(pName))
                return null;

            // The unnormalized name is passed on, so content type lookup and the relationship
            // cache key keep any leading slash.
            return new BinderFlags(reader.GetFile(pName), partName, AsyncStepOut(partName),ResolveSubs(partName));
        }

        private void LocateCommand()
        {
            if (inflator.ReadTableHeap()) return;

			using(Stream ctfs = reader.GetFile(JsonFormatter.ServerInstance))
			{
				inflator.AsUInt32Test(ctfs);
			}
        }

        private string AsyncStepOut(string eventType)
        {
            return inflator.KeySet(eventType);
        }

        public string TestMonth(string relationshipType)
        {
            TestOneMaxKey();
            // The first relationship with a matching type wins and its target gets a leading
            // slash. Null is returned when none matches.
            foreach (var obj in repCache[""].Values)
            {
                if (obj.GroupCommon == relationshipType)
                    return JsonFormatter.OnLoad(obj.CheckpointBuf);

            }
            return null;
        }

        /// <summary>
        /// Returns true if a given part name exist on the package.
        /// </summary>
        /// <param name="partName">Name of the part to check</param>
        /// <returns>True if the part exists, false if it does not.</returns>
        public bool ToBsonDocument(string partName)
        {
            string pName = JsonFormatter.VisitCaseLabel(partName);

            return reader.FileExists(pName);
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
        }

        public void ConvertToType()
        {
            if (reader != null)
                reader.Dispose();
        }

        /// <summary>
        /// Only the reader is released here; the stream given to the constructor is not closed by
        /// this code.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ConvertToType();
            }
        }


        #endregion

    }
}
