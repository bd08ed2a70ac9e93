/*
 * Holds two strings and two string arrays, each exposed under a property of a different name. The
 * arrays are stored by reference.
 */
namespace FlexCel.Report
{
    internal class OuterGeneric
    {
        private readonly string File;
        private readonly string Field;
        private readonly string[] Tag;
        private readonly string[] Parameter;

        public OuterGeneric(string aFile, string aField, string[] aTag, string[] aParameter)
        {
            File = aFile;
            Field = aField;
            Tag = aTag;
            Parameter = aParameter;
        }

        /// <summary>
        /// Returns the aTag array passed to the constructor.
        /// </summary>
        public string[] DisabledMode
        {
            get { return Tag; }
        }

        /// <summary>
        /// Returns the aParameter array.
        /// </summary>
        public string[] AssemblyNames
        {
            get { return Parameter; }
        }

        /// <summary>
        /// Returns aFile.
        /// </summary>
        public string OnMissing
        {
            get { return File; }
        }

        /// <summary>
        /// Returns aField.
        /// </summary>
        public string PathInfo
        {
            get { return Field; }
        }
    }
}
