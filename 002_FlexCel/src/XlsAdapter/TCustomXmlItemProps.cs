/*
 * Holds one item-properties part of a custom XML part, either as XML text or as raw bytes with a
 * content type. Each constructor fills one of these forms and leaves the other form's fields null.
 */
namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Represents an itemProps[i].xml
    /// </summary>
    class TCustomXmlItemProps
    {
        internal string Xml;
        internal string PartPath;
        internal byte[] Data;
        internal string ContentType;
        /// <summary>
        /// Text form. The new-part constructor of TCustomXmlPartData passes a null path here, and
        /// GetDefaultSize later parses Xml.
        /// </summary>
        internal TCustomXmlItemProps(string partPath, string xml)
        {
            PartPath = partPath;
            Xml = xml;
        }

        /// <summary>
        /// Raw form: Xml stays null, and the bytes are kept together with their content type.
        /// </summary>
        internal TCustomXmlItemProps(string partPath, byte[] data, string contentType)
        {
            PartPath = partPath;
            Data = data;
            ContentType = contentType;
        }

        #region Members used under their hash names
        // Each stands for the field named in its body.
        internal string f9bc6aba66a30482e8869446b15c8d9e9 { get { return PartPath; } }
        internal string n4ebe17c1196a47818b8d07c1b11a6d9a { get { return Xml; } }
        internal string sca9268951a774d7c801d645126653eba { get { return ContentType; } }
        internal byte[] m59ee0198e0064a95b8c7531faf66f5ff { get { return Data; } }
        #endregion
    }
}
