/*
 * Parses an XML part whose root is Relationships into a dictionary of KeyProcessor records keyed
 * by each Relationship's Id, and answers lookups over such a dictionary. ReadSection fills the
 * dictionary from a stream. A Dispatch then wraps a stream, two strings and that dictionary, and
 * offers lookup by Id, an Id-sorted copy and a filter by Type. Dispatch owns its stream and
 * disposes it in Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FlexCel.Core;
using System.Xml;

#pragma warning disable 1591 

namespace FlexCel.Core
{
    internal class RecordedOutput : Dictionary<string, KeyProcessor>
    {
    }

    internal class DestDto : List<KeyProcessor>
    {}

    /// <summary>
    /// Orders records by Id using ordinal comparison, so "rId10" sorts before "rId2".
    /// </summary>
    internal class Organization : IComparer<KeyProcessor>
    {
        public int Compare(KeyProcessor xen, KeyProcessor yin)
        {
            return string.Compare(xen.StartUpTrace, yin.StartUpTrace, StringComparison.Ordinal);
        }
    }

    internal class Dispatch: IDisposable
    {
        readonly string actorName;
        readonly string destinationNodeType;
        readonly Stream model;
        readonly RecordedOutput allEvents;

        public Dispatch(Stream stream, string actorName, string destinationNodeType, RecordedOutput allEvents)
        {
            this.model = stream;
            this.actorName = actorName;
            this.destinationNodeType = destinationNodeType;
            this.allEvents = allEvents;
        }

        /// <summary>
        /// Moves the reader past text, comments and other nodes to the next start or end element.
        /// It returns false when the input ends first.
        /// </summary>
        internal static bool PEVerify(XmlReader reader)
        {
            bool ret = reader.Read();
            while (ret && (reader.NodeType != XmlNodeType.Element && reader.NodeType != XmlNodeType.EndElement))
            {
                ret = reader.Read();
            }
            return ret;
        }

        internal static void ReadSection(Stream source, RecordedOutput addedRecords)
        {
            XmlReaderSettings temp = new XmlReaderSettings();
            temp.IgnoreWhitespace = true;

            using (XmlReader reader = XmlReader.Create(source, temp))
            {
                reader.MoveToContent();
                // The root must be Relationships; an empty root element adds nothing and returns
                // at once.
                if (reader.LocalName != "Relationships") FlxMessages.ThrowException(FlxErr.ErrInvalidXlsxFile);
                if (reader.IsEmptyElement) return;
                
                PEVerify(reader);
                while (reader.LocalName != "Relationships")
                {
                    if (reader.LocalName != "Relationship") FlxMessages.ThrowException(FlxErr.ErrInvalidXlsxFile);
                    
                    KeyProcessor tempRecord = default(KeyProcessor);
                    tempRecord.StartUpTrace = reader.GetAttribute("Id");
                    tempRecord.MoveBack = reader.GetAttribute("Target");
                    // Only the exact value External marks a target as external; a missing
                    // TargetMode, or one with different casing, counts as internal.
                    if (reader.GetAttribute("TargetMode") == "External")
                    {
                        tempRecord.Longitude = PartialClass.Disposable;
                    }
                    else
                    {
                        tempRecord.Longitude = PartialClass.Initialize;
                    }
                    // Type is read with an empty namespace URI, so only an unqualified attribute
                    // matches.
                    tempRecord.Brtrue = reader.GetAttribute("Type", "");

                    // Records with no Id are skipped. A repeated Id makes Dictionary.Add throw,
                    // which aborts the whole read.
                    if (tempRecord.StartUpTrace != null)
                    {
                        addedRecords.Add(tempRecord.StartUpTrace, tempRecord);
                    }
                    PEVerify(reader);
                    if (reader.LocalName == "Relationships") return;
                    // A non-empty Relationship leaves the reader on its end tag, so one more Read
                    // steps to the next sibling before the loop checks it.
                    if (!reader.IsEmptyElement && reader.NodeType == XmlNodeType.EndElement) reader.Read();

                }
            }
        }

        /// <summary>
        /// A missing id throws KeyNotFoundException here, whereas UnloadClass returns false.
        /// </summary>
        public KeyProcessor IsDelegate(string id)
        {
            return allEvents[id];
        }

        public bool UnloadClass(string Path, out KeyProcessor Rel)
        {
            return allEvents.TryGetValue(Path, out Rel);
        }

        public KeyProcessor[] CreateProvider()
        {
            KeyProcessor[] ret = new KeyProcessor[allEvents.Count];
            allEvents.Values.CopyTo(ret, 0);
            Array.Sort(ret, new Organization());
            return ret;
        }

        public KeyProcessor[] JoinKeywordFor(string type)
        {
            return ReadEvents(type, allEvents);
        }

        /// <summary>
        /// Counts matches first, then fills an exactly sized array in a second pass with the same
        /// test. Targets exactly equal to "NULL" are left out. For example, three records of the
        /// type, one with Target "NULL", give an array of two, in dictionary order rather than
        /// sorted.
        /// </summary>
        public static KeyProcessor[] ReadEvents(string type, RecordedOutput source)
        {
            int count = 0;
            foreach(KeyProcessor r in source.Values)
            {
                if (r.Brtrue == type && !string.Equals(r.MoveBack, "NULL", StringComparison.Ordinal)) count++;
            }
            KeyProcessor[] ret= new KeyProcessor[count];
            count = 0;
            foreach(KeyProcessor r in source.Values)
            {
                if (r.Brtrue == type && !string.Equals(r.MoveBack, "NULL", StringComparison.Ordinal)) 
                {
                    ret[count] = r;
                    count++;
                }
            }
            return ret;
        }

        public string Mimetypes { get { return actorName; } }
        public string ZoomComboBox { get { return destinationNodeType; } }

        public System.IO.Stream CommentHeader()
        {
            return model;
        }

        /// <summary>
        /// Disposes the constructor's stream, so the stream returned by CommentHeader is unusable
        /// afterwards.
        /// </summary>
        public void Dispose()
        {
            if (model != null)
                model.Dispose();
        }
    
    }
}
#pragma warning restore 1591 
