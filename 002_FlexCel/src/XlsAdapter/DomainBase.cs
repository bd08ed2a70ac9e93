namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Represents an itemProps[i].xml
    /// </summary>
    class DomainBase
    {
        internal string Xml;
        internal string PartPath;
        internal byte[] Data;
        internal string ContentType;
        /// <summary>
        /// Holds the properties as XML text when they are built or read as a string.
        /// </summary>
        internal DomainBase(string partPath, string xml)
        {
            PartPath = partPath;
            Xml = xml;
        }

        /// <summary>
        /// Holds the properties as raw bytes with their content type instead of XML text.
        /// </summary>
        internal DomainBase(string partPath, byte[] data, string contentType)
        {
            PartPath = partPath;
            Data = data;
            ContentType = contentType;
        }
    }
}
