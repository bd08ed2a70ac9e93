using System;
using FlexCel.Core;
namespace FlexCel.Core
{
    /// <summary>
    /// A custom part inside a xls file.
    /// </summary>
    /// <remarks>Custom parts are used to hold custom xml inside an Excel 2003+ (xlsx) file.
    /// As per the CustomXmlPart class on Excel's object model.
    /// A custom xml part can also be associated with a schema. Excel can embed schemas inside a custom xml file.</remarks>
    public class TCustomXmlPart
    {

        private Guid FId;
        private string FXml;
        private string[] FSchemas;

        /// <summary>
        /// Creates a new instance of TCustomXmlPart.
        /// </summary>
        public TCustomXmlPart()
        {
            FId = Guid.NewGuid();
            FXml = string.Empty;
            // Starts with an empty schema array so Equals, Clone and GetHashCode, which read
            // FSchemas directly, never see null.
            FSchemas = ValidateResult.GetStringIndex<string>();
        }

        /// <summary>
        /// Creates a new instance of TCustomXmlPart.
        /// </summary>
        /// <param name="aXml">Xml that is inside this part.</param>
        /// <param name="aSchemas">Schemas to associate to this xml.</param>
        public TCustomXmlPart(string aXml, string[] aSchemas)
        {
            // Goes through the property setters so a null Xml becomes empty and the caller's array
            // is copied, not shared. FId gets a new unique id, as in the parameterless
            // constructor.
            FId = Guid.NewGuid();
            Xml = aXml;
            Schemas = aSchemas;
        }


        /// <summary>
        /// Creates a new instance of TCustomXmlPart.
        /// </summary>
        /// <param name="aId">Id of this part.</param>
        /// <param name="aXml">Xml that is inside this part.</param>
        /// <param name="aSchemas">Schemas to associate to this xml.</param>
        public TCustomXmlPart(Guid aId, string aXml, string[] aSchemas)
        {
            // Setters copy the schemas array, so Clone gets an independent array even though it
            // passes its own field.
            Id = aId;
            Xml = aXml;
            Schemas = aSchemas;
        }

        /// <summary>
        /// Id of this part. Every custom part in a workbook must have a unique Id.
        /// If a schema is associated, the id of a schema must be equal to the id of the custom xml part + "_S#" where # is the index of the schema in the array.
        /// </summary>
        public Guid Id
        {
            get { return FId; }
            set { FId = value; }
        }


        /// <summary>
        /// The xml that goes inside this part.
        /// </summary>
        public string Xml
        {
            // Falls back to empty as well, so Xml never returns null even if the field was left
            // unset.
            get { return FXml ?? string.Empty; }
            set
            {
                if (value == null) FXml = String.Empty;
                else
                    FXml = value;
            }
        }


        /// <summary>
        /// Array of schemas embedded for this xml part.
        /// </summary>
        /// <remarks>
        /// Setting null will clear the Schemas array.
        /// </remarks>
        public string[] Schemas
        {
            get
            {
                // Returns a copy, so changing the returned array never alters this part; assign
                // the property again to change it.
                return FSchemas == null ? ValidateResult.GetStringIndex<string>() : (string[]) FSchemas.Clone();
            }
            set
            {
                if (value == null)
                {
                    FSchemas = ValidateResult.GetStringIndex<string>();
                }
                else
                {
                    FSchemas = (string[])value.Clone();
                }
            }
        }


        /// <summary>
        /// Returns true if both objects have the same data.
        /// </summary>
        /// <param name="obj">Object to compare to.</param>
        public override bool Equals(object obj)
        {
            TCustomXmlPart other = obj as TCustomXmlPart;

            if (other == null) return false;

            // Compares the raw field so the schema array is not cloned for every comparison.
            return other.Xml == Xml && other.Id == Id && SameSchemas(other.FSchemas);
        }

        /// <summary>
        /// A null array counts as equal to an empty one; otherwise the elements are compared in
        /// order, so the same schemas in a different order are not equal.
        /// </summary>
        private bool SameSchemas(string[] aSchemas)
        {
            if (FSchemas == null)
            {
                return (aSchemas == null || aSchemas.Length == 0);
            }
            if ((aSchemas == null)) return (FSchemas.Length == 0);

            if (FSchemas.Length != aSchemas.Length) return false;
            for (int i = 0; i < FSchemas.Length; i++)
            {
                if (FSchemas[i] != aSchemas[i]) return false;
            }
            return true;
        }

        /// <summary>
        /// Gets a hash for this instance.
        /// </summary>
        public override int GetHashCode()
        {
            // Only the schema count goes into the hash, which keeps it consistent with SameSchemas
            // because equal arrays have equal lengths.
            return HashCombiner.ValidateFloat(Xml, Id, FSchemas.Length);
        }

        /// <summary>
        /// Creates an exact copy of this instance.
        /// </summary>
        public TCustomXmlPart Clone()
        {
            // Passes the fields directly; the constructor clones the array and maps a null Xml to
            // empty.
            return new TCustomXmlPart(FId, FXml, FSchemas);
        }
    }
}
