using System;
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.Core
{
    /// <summary>
    /// Defines a XML mapping in a workbook.
    /// </summary>
    /// <remarks>
    /// Xml mappings are an archaic feature that Excel keeps for compatibility.
    /// 
    /// An XmlMap in Excel has the following properties.
    /// Name: A name for the map in the workbook.
    /// AutoFit: True if columns in the XML Source task pane will automatically adjusted on refresh / import, false otherwise.
    /// Append: True if the workbook can modify the map by adding new XML elements which are not part of the original schema, false otherwise.
    /// PreserveSortAFLayout: True if table autofilters and sorting are preserved on refresh or import, false otherwise.
    /// PreserveFormat: True if cells formatting is preserved, false otherwise.
    /// SchemaID: Id of the schema that this map follows.
    /// RootElement: Xml name for the root element of the map.
    /// ShowImportExportValidationErrors: True if the XML Source task pane should show any errors when importing or exporting. False otherwise.
    /// 
    /// The data binding properties are stored in a TXmlMapDataBinding.
    /// </remarks>
    public class TXmlMap
    {
        /// <summary>
        /// Both lists are readonly and created once; Assign and the Clear methods empty them in
        /// place.
        /// </summary>
        private readonly List<TXmlMapSchema> FSchemas = new List<TXmlMapSchema>();
        private readonly List<TXmlMapMap> FMaps = new List<TXmlMapMap>();
        private string FSelectionNamespaces;

        /// <summary>
        /// Gets or sets the Xml of SelectionNamespaces in a xml map.
        /// Can be null.
        /// </summary>
        public string SelectionNamespaces
        {
            get { return FSelectionNamespaces; }
            set { FSelectionNamespaces = value; }
        }

        /// <summary>
        /// Adds a new schema to the workbook.
        /// </summary>
        public TXmlMapSchema AddSchema()
        {
            // Each new schema is empty, so the caller fills it through the returned reference.
            FSchemas.Add(new TXmlMapSchema());
            return FSchemas[FSchemas.Count - 1];
        }

        /// <summary>
        /// Adds a new map to the workbook. 
        /// </summary>
        public TXmlMapMap AddMap()
        {
            FMaps.Add(new TXmlMapMap());
            return FMaps[FMaps.Count - 1];
        }

        /// <summary>
        /// Returns a schema within the workbook.
        /// </summary>
        /// <param name="index">Index of the schema, 0 to SchemaCount - 1</param>
        public TXmlMapSchema GetSchema(int index)
        {
            return FSchemas[index];
        }

        /// <summary>
        /// Returns a map within the workbook.
        /// </summary>
        /// <param name="index">Index of the map, 0 to MapCount - 1</param>
        public TXmlMapMap GetMap(int index)
        {
            return FMaps[index];
        }

        /// <summary>
        /// Gets the number of Schemas in the workbook.
        /// </summary>
        public int SchemaCount { get { return FSchemas.Count; } }

        /// <summary>
        /// Gets the number of maps in the workbook.
        /// </summary>
        public int MapCount { get { return FMaps.Count; } }


        /// <summary>
        /// Returns true if there are no maps or schemas in this instance.
        /// </summary>
        public bool IsEmpty { get { return string.IsNullOrEmpty(FSelectionNamespaces) && SchemaCount == 0 && MapCount == 0; } }

        /// <summary>
        /// Deletes all schemas in this instance.
        /// </summary>
        public void ClearSchemas()
        {
            FSchemas.Clear();
        }

        /// <summary>
        /// Deletes all maps in this instance.
        /// </summary>
        public void ClearMap()
        {
            FMaps.Clear();
        }

        /// <summary> 
        /// Copies the specified aXmlMap to this instance.
        /// </summary>
        /// <param name="map"> TXmlMap to copy. </param>
        public void Assign(TXmlMap map)
        {
            // Clears before the null check, so Assign(null) leaves an empty instance.
            FSchemas.Clear();
            FMaps.Clear();

            if (map == null)
            {
                FSelectionNamespaces = null;
                return;
            }

            FSelectionNamespaces = map.SelectionNamespaces;

            for (int i = 0; i < map.FSchemas.Count; i++)
            {
                // Null entries are dropped while copying, so the copy may hold fewer items than
                // the source.
                if (map.FSchemas[i] != null)
                    FSchemas.Add(map.FSchemas[i].Clone());
            }

            for (int i = 0; i < map.FMaps.Count; i++)
            {
                // Each map is cloned deeply, including its data binding, so edits to the copy
                // never reach the source.
                if (map.FMaps[i] != null)
                    FMaps.Add(map.FMaps[i].Clone());
            }
        }

        /// <summary> 
        /// Creates a copy of this instance. 
        /// </summary>
        public TXmlMap Clone()
        {
            TXmlMap Result = new TXmlMap();
            Result.Assign(this);

            return Result;
        }

        public override bool Equals(object obj)
        {
            TXmlMap other = obj as TXmlMap;
            if (other == null) return false;
            // Strings are compared ordinally, and null is different from empty here, although
            // IsEmpty treats them the same.
            if (FSelectionNamespaces != other.SelectionNamespaces) return false;

            if (SchemaCount != other.SchemaCount) return false;
            for (int i = 0; i < SchemaCount; i++)
            {
                // The static object.Equals handles null entries before calling the schema's
                // Equals.
                if (!Equals(FSchemas[i], other.FSchemas[i])) return false;
            }

            if (MapCount != other.MapCount) return false;
            for (int i = 0; i < MapCount; i++)
            {
                if (!Equals(FMaps[i], other.FMaps[i])) return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            int Result = FSelectionNamespaces == null ? 0 : FSelectionNamespaces.GetHashCode();
            // A running position is mixed in, so the same items in a different order hash
            // differently.
            int Count = 1;
            for (int i = 0; i < SchemaCount; i++)
                if (FSchemas[i] != null)
                {
                    // Null entries are skipped in the hash but still count in Equals, which
                    // compares counts and positions.
                    Result = HashCombiner.ConvertToULong(Result, FSchemas[i].GetHashCode(), Count++);
                }
            for (int i = 0; i < MapCount; i++)
                if (FMaps[i] != null)
                {
                    Result = HashCombiner.ConvertToULong(Result, FMaps[i].GetHashCode(), Count++);
                }
            return Result;
        }
    }

    /// <summary>
    /// Defines an XML schema used in XML schema mapping.
    /// </summary>
    public class TXmlMapSchema
    {
        private string FId;
        private string FSchemaRef;
        private string FNamespace;
        private string FLanguage;
        private string FXml;

        /// <summary>
        /// Id of this schema. It should be unique, as it is used to link a map with a schema.
        /// </summary>
        public string Id
        {
            get { return FId; }
            set { FId = value; }
        }

        /// <summary>
        /// relationship that the schema can be referenced by.
        /// All schemas in the XmlMappings stream of the document must have a unique SchemaRef attribute value. 
        /// </summary>
        public string SchemaRef
        {
            get { return FSchemaRef; }
            set { FSchemaRef = value; }
        }

        /// <summary>
        /// Target namespace that the schema applies to. If there is no target namespace, this attribute is ignored. 
        /// </summary>
        /// <remarks>Required even if Xml is empty.</remarks>
        public string Namespace
        {
            get { return FNamespace; }
            set { FNamespace = value; }
        }


        /// <summary>
        /// Language of the schema.
        /// </summary>
        public string Language
        {
            get { return FLanguage; }
            set { FLanguage = value; }
        }


        /// <summary>
        /// Xml Schema definition language file.
        /// </summary>
        /// <remarks>
        /// This field should not be empty. Excel will not open the file correctly without a schema.
        /// </remarks>
        public string Xml
        {
            get { return FXml; }
            set { FXml = value; }
        }

        /// <summary>
        /// Creates a copy of this instance.
        /// </summary>
        public TXmlMapSchema Clone()
        {
            // All fields are strings, so copying the references gives an independent copy.
            return new TXmlMapSchema()
            {
                FId = FId,
                FSchemaRef = FSchemaRef,
                FNamespace = FNamespace,
                FLanguage = FLanguage,
                FXml = FXml
            };
        }

        public override bool Equals(object obj)
        {
            TXmlMapSchema other = obj as TXmlMapSchema;
            if (other == null) return false;
            if (FId != other.FId) return false;
            if (FSchemaRef != other.FSchemaRef) return false;
            if (FNamespace != other.FNamespace) return false;
            if (FLanguage != other.FLanguage) return false;
            if (FXml != other.FXml) return false;

            return true;
        }

        public override int GetHashCode()
        {
            return HashCombiner.ValidateFloat(FId, FSchemaRef, FNamespace, FLanguage, FXml);
        }
    }

    /// <summary>
    /// Defines the <see cref="TXmlMap">Xml mapping</see> between a given 
    /// <see cref="TXmlMapDataBinding.Xml">Xml</see> and spreadsheet file.
    /// </summary>
    public class TXmlMapMap
    {
        /// <summary>
        /// Readonly and owned by this map; Clone copies it through Assign instead of sharing the
        /// instance.
        /// </summary>
        private readonly TXmlMapDataBinding FDataBinding = new TXmlMapDataBinding();
        private long FId;
        private string FName;
        private string FRootElement;
        private string FSchemaId;
        private bool FShowImportExportValidationErrors;
        private bool FAutoFit;
        private bool FAppend;
        private bool FPreserveSortAFLayout;
        private bool FPreserveFormat;

        /// <summary>
        /// Id of this xml map.
        /// </summary>
        public long ID
        {
            get { return FId; }
            set { FId = value; }
        }

        /// <summary>
        /// Name of this xml map.
        /// </summary>
        public string Name
        {
            get { return FName; }
            set { FName = value; }
        }

        /// <summary>
        /// Element of root element in map. 
        /// </summary>
        public string RootElement
        {
            get { return FRootElement; }
            set { FRootElement = value; }
        }


        /// <summary>
        /// Id of the schema that this map follows.
        /// </summary>
        public string SchemaID
        {
            get { return FSchemaId; }
            set { FSchemaId = value; }
        }

        /// <summary>
        /// Gets or sets a Boolean value indicating whether to show the import/export errors. 
        /// </summary>
        public bool ShowImportExportValidationErrors
        {
            get { return FShowImportExportValidationErrors; }
            set { FShowImportExportValidationErrors = value; }
        }

        /// <summary>
        /// Whether the workbook cell mappings should be automatically adjusted on refresh/importing of new XML data.
        /// </summary>
        public bool AutoFit
        {
            get { return FAutoFit; }
            set { FAutoFit = value; }
        }


        /// <summary>
        /// Determines whether the workbook will allow for appending elements which are not in the original mapping schema to the XML source when exporting XML data.
        /// </summary>
        public bool Append
        {
            get { return FAppend; }
            set { FAppend = value; }
        }


        /// <summary>
        /// Determines whether Autofilter table columns and table sort are retained on refresh or import of XML data.
        /// </summary>
        public bool PreserveSortAFLayout
        {
            get { return FPreserveSortAFLayout; }
            set { FPreserveSortAFLayout = value; }
        }


        /// <summary>
        /// Determines whether Cells should keep their formatting.
        /// </summary>
        public bool PreserveFormat
        {
            get { return FPreserveFormat; }
            set { FPreserveFormat = value; }
        }


        /// <summary>
        /// Gets the data binding of this Xml map.
        /// </summary>
        public TXmlMapDataBinding DataBinding { get { return FDataBinding; } }


        /// <summary> 
        /// Creates a copy of this instance. 
        /// </summary>
        public TXmlMapMap Clone()
        {
            TXmlMapMap Result = new TXmlMapMap()
            {
                FId = FId,
                FName = FName,
                FRootElement = FRootElement,
                FSchemaId = FSchemaId,
                FShowImportExportValidationErrors = FShowImportExportValidationErrors,
                FAutoFit = FAutoFit,
                FAppend = FAppend,
                FPreserveSortAFLayout = FPreserveSortAFLayout,
                FPreserveFormat = FPreserveFormat
            };
            // The binding is copied after the object initializer, because the readonly field
            // cannot be set there.
            Result.FDataBinding.Assign(FDataBinding);
            return Result;
        }

        public override bool Equals(object obj)
        {
            TXmlMapMap other = obj as TXmlMapMap;
            if (other == null) return false;
            if (FId != other.FId) return false;
            if (FName != other.FName) return false;
            if (FRootElement != other.FRootElement) return false;
            if (FSchemaId != other.FSchemaId) return false;
            if (FShowImportExportValidationErrors != other.FShowImportExportValidationErrors) return false;
            if (FAutoFit != other.FAutoFit) return false;
            if (FAppend != other.FAppend) return false;
            if (FPreserveSortAFLayout != other.FPreserveSortAFLayout) return false;
            if (FPreserveFormat != other.FPreserveFormat) return false;
            // The binding is compared by value, so two maps with separate but equal bindings are
            // equal.
            if (!Equals(FDataBinding, other.DataBinding)) return false;
            return true;
        }

        public override int GetHashCode()
        {
            // The binding's own hash is used, which matches the value comparison in Equals.
            return HashCombiner.ValidateFloat(FId, FName, FRootElement, FSchemaId, FShowImportExportValidationErrors, FAutoFit, FAppend, FPreserveSortAFLayout, FPreserveFormat, FDataBinding);
        }
    }

    /// <summary>
    /// Contains mapping information that specifies how an element in XML data should be queried or append in a document and how the data 
    /// should be returned to the file.
    /// </summary>
    public class TXmlMapDataBinding
    {
        private string FDataBindingName;
        private bool FFileBinding;
        private long FConnectionId;
        private string FFileBindingName;
        private TDataBindingLoadMode FLoadMode;
        private string FXml;

        /// <summary>
        /// Gets or sets the name of this data binding. 
        /// </summary>
        public string DataBindingName
        {
            get { return FDataBindingName; }
            set { FDataBindingName = value; }
        }

        /// <summary>
        /// Gets or sets whether this data binding is bound to a file.
        /// </summary>
        public bool FileBinding
        {
            get { return FFileBinding; }
            set { FFileBinding = value; }
        }

        /// <summary>
        /// Connection identifier of an external XML source where the data is to be queried from.
        /// </summary>
        public long ConnectionID
        {
            get { return FConnectionId; }
            set { FConnectionId = value; }
        }

        /// <summary>
        /// Gets or sets the name of a local XML file as data binding.
        /// </summary>
        public string FileBindingName
        {
            get { return FFileBindingName; }
            set { FFileBindingName = value; }
        }

        /// <summary>
        /// Gets or sets the LoadMode for this xml map.
        /// </summary>
        public TDataBindingLoadMode DataBindingLoadMode
        {
            get { return FLoadMode; }
            set { FLoadMode = value; }
        }

        /// <summary>
        /// Xml used on loading this data.
        /// </summary>
        /// <remarks>This value is only used if the <see cref="DataBindingLoadMode">DataBindingLoadMode</see> 
        /// is set to DataBindingLoadMode = <see cref="TDataBindingLoadMode.XmlDataBinding"/>. Empty or null otherwise.</remarks>
        public string Xml
        {
            get { return FXml; }
            set { FXml = value; }
        }

        /// <summary> 
        /// Copies the specified data binding to this instance. 
        /// </summary>
        public void Assign(TXmlMapDataBinding aDataBinding)
        {
            // A null source resets to empty strings rather than nulls, so a reset binding is not
            // equal to a new one whose strings are null.
            if (aDataBinding == null)
            {
                FDataBindingName = "";
                FFileBinding = false;
                FConnectionId = 0;
                FFileBindingName = "";
                FLoadMode = TDataBindingLoadMode.None;
                FXml = "";
                return;
            }

            FDataBindingName = aDataBinding.FDataBindingName;
            FFileBinding = aDataBinding.FFileBinding;
            FConnectionId = aDataBinding.FConnectionId;
            FFileBindingName = aDataBinding.FFileBindingName;
            FLoadMode = aDataBinding.FLoadMode;
            FXml = aDataBinding.FXml;
        }

        public override bool Equals(object obj)
        {
            TXmlMapDataBinding other = obj as TXmlMapDataBinding;
            if (other == null) return false;
            if (FDataBindingName != other.FDataBindingName) return false;
            if (FFileBinding != other.FFileBinding) return false;
            if (FConnectionId != other.FConnectionId) return false;
            if (FFileBindingName != other.FFileBindingName) return false;
            if (FLoadMode != other.FLoadMode) return false;
            if (FXml != other.FXml) return false;
            return true;
        }

        public override int GetHashCode()
        {
            return HashCombiner.ValidateFloat(FDataBindingName, FFileBinding, FConnectionId, FFileBindingName, FLoadMode, FXml);
        }
    }
}
