/*
 * Stream wrapper that forwards every member to the stream it was given. Close finishes this
 * wrapper and then only flushes the inner stream, so the inner stream stays open for its owner to
 * use or close.
 */
using System.IO;

namespace FlexCel.Core
{
    internal class ClassD : Stream
    {
        private readonly Stream WrapAlways;

        /// <summary>
        /// Keeps the reference without copying it or checking it for null; the caller still owns
        /// the inner stream.
        /// </summary>
        internal ClassD(Stream IsModifiable)
        {
            WrapAlways = IsModifiable;
        }

        public override bool CanRead => WrapAlways.CanRead;

        public override bool CanSeek => WrapAlways.CanSeek;

        public override bool CanWrite => WrapAlways.CanWrite;

        public override void Flush()
        {
            WrapAlways.Flush();
        }

        public override long Length => WrapAlways.Length;

        public override long Position
        {
            get { return WrapAlways.Position; }
            set { WrapAlways.Position = value; }
        }

        public override int Read(byte[] UseRegexText, int Tasklist, int EndTag)
        {
            return WrapAlways.Read(UseRegexText, Tasklist, EndTag);
        }

        public override long Seek(long ResourceType, SeekOrigin FieldOfView)
        {
            return WrapAlways.Seek(ResourceType, FieldOfView);
        }

        public override void SetLength(long MyName)
        {
            WrapAlways.SetLength(MyName);
        }

        public override void Write(byte[] Adress, int ColorInHigh, int JobStoreType)
        {
            WrapAlways.Write(Adress, ColorInHigh, JobStoreType);
        }

        public override void Close()
        {
            base.Close();
            WrapAlways.Flush();
        }
    }
}
