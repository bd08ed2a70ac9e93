using System.Collections.Generic;


namespace FlexCel.Core
{
	/// <summary>
	/// A collection of TDataConnection.
	/// </summary>
	public class TDataConnections
	{
        private readonly List<TDataConnection> FList = new List<TDataConnection>();

		/// <summary>
		/// The number of elements on this collection.
		/// </summary>
		public int Count
		{
			get {return FList.Count;}
		}

        public void Add(TDataConnection aConnection)
        {
            FList.Add(aConnection);
        }

        public void RemoveAt(int index)
        {
            FList.RemoveAt(index);
        }

        public void Clear()
        {
            FList.Clear();
        }

		/// <summary>
		/// Allows indexed access to elements on this collection.
		/// </summary>
		public TDataConnection this[int index] 
		{
			get{return FList[index];}
            set { FList[index] = value; }
		}
		#region Alikcation
		/// <summary>
		/// Compares 2 Connections lists.
		/// </summary>
		public override bool Equals(object obj)
		{
			TDataConnections f = obj as TDataConnections;
			if (f== null) return false;
			if (FList.Count != f.FList.Count) return false;
			for (int i = 0; i < FList.Count; i++)
				if (!Equals(FList[i], f.FList[i])) return false;

			return true;
		}

		public override int GetHashCode()
		{
			// Seeding with Count lets lists that differ only in how many null entries they hold
			// still hash differently, since null entries are skipped below.
			int ret = Count;
			for (int i = 0; i < Count; i++)
				if (FList[i] != null) ret = HashCombiner.ConvertToULong(ret, FList[i].GetHashCode(), i);
			return ret;
		}
		
		#endregion
	}

	/// <summary>
	/// Represents an external data connection.
	/// </summary>
	public class TDataConnection
	{
        private TDataConnectionDbProperties FDbProperties;
        private TDataConnectionOlapProperties FOlapProperties;
        private TDataConnectionWebQueryProperties FWebQueryProperties;
        private TDataConnectionTextImportProperties FTextImportProperties;
        private TDataConnectionParameters FParameters;

        private long FID;
        private string FSourceFile;
        private string FOdcFile;
        private bool FKeepAlive;
        private long FInterval;
        private string FName;
        private string FDescription;
        private TDataConnectionType FConnectionType;
        private TDataConnectionReconnectionMethod FReconnectionMethod;
        private byte FRefreshedVersion;
        private byte FMinRefreshableVersion;
        private bool FSavePassword;
        private bool FIsNew;
        private bool FDeleted;
        private bool FOnlyUseConnectionFile;
        private bool FBackground;
        private bool FRefreshOnLoad;
        private bool FSaveData;
        private TDataConnectionCredentialMethod FCredentials;
        private string FSingleSignOnId;

		/// <summary>
		/// Database properties. If ConnectionType is not Database, this is null.
		/// </summary>
		[PropertyOwns]
		public TDataConnectionDbProperties DbProperties 
		{
			get {return FDbProperties;}
            set { FDbProperties = value; }
		}
		
		/// <summary>
		/// Olap properties. If ConnectionType is not OLap, this is null.
		/// </summary>
		[PropertyOwns]
		public TDataConnectionOlapProperties OlapProperties 
		{
			get {return FOlapProperties;}
            set { FOlapProperties = value; }
		}
		
		/// <summary>
		/// Web Query properties. If ConnectionType is not Web, this is null.
		/// </summary>
		[PropertyOwns]
		public TDataConnectionWebQueryProperties WebQueryProperties 
		{
			get {return FWebQueryProperties;}
            set { FWebQueryProperties = value; }
		}
		
		/// <summary>
		/// Text Import properties. If ConnectionType is not Text, this is null.
		/// </summary>
		[PropertyOwns]
		public TDataConnectionTextImportProperties TextImportProperties 
		{
			get {return FTextImportProperties;}
            set { FTextImportProperties = value; }
		}
		
		/// <summary>
		/// Parameters if any.
		/// </summary>
		[PropertyOwns]
		public TDataConnectionParameters Parameters 
		{
			get {return FParameters;}
            set { FParameters = value; }
		}

		/// <summary>
		/// ID of this connection.
		/// </summary>
		public long ID 
		{
			get {return FID;}
			set {FID = value;}
		}
		/// <summary>
		/// Source file of the connection.
		/// </summary>
		public string SourceFile 
		{
			get {return FSourceFile;}
			set {FSourceFile = value;}
		}
		/// <summary>
		/// ODC file of the connection.
		/// </summary>
		public string OdcFile 
		{
			get {return FOdcFile;}
			set {FOdcFile = value;}
		}
		/// <summary>
		/// Keep Alive setting.
		/// </summary>
		public bool KeepAlive 
		{
			get {return FKeepAlive;}
			set {FKeepAlive = value;}
		}
		/// <summary>
		/// Interval.
		/// </summary>
		public long Interval 
		{
			get {return FInterval;}
			set {FInterval = value;}
		}
		/// <summary>
		/// Name of the conection.
		/// </summary>
		public string Name 
		{
			get {return FName;}
			set {FName = value;}
		}
		/// <summary>
		/// Description of the connection.
		/// </summary>
		public string Description 
		{
			get {return FDescription;}
			set {FDescription = value;}
		}
		/// <summary>
		/// Type of the connection.
		/// </summary>
		public TDataConnectionType ConnectionType 
		{
			get {return FConnectionType;}
			set {FConnectionType = value;}
		}
		/// <summary>
		/// How this connection is reconnected.
		/// </summary>
		public TDataConnectionReconnectionMethod ReconnectionMethod 
		{
			get {return FReconnectionMethod;}
			set {FReconnectionMethod = value;}
		}
		/// <summary>
		/// Version of the file that refreshed this connection.
		/// </summary>
		public byte RefreshedVersion 
		{
			get {return FRefreshedVersion;}
			set {FRefreshedVersion = value;}
		}
		/// <summary>
		/// Minimum version of the file able to refresh this connection.
		/// </summary>
		public byte MinRefreshableVersion 
		{
			get {return FMinRefreshableVersion;}
			set {FMinRefreshableVersion = value;}
		}
		/// <summary>
		/// Save Password setting of the connection.
		/// </summary>
		public bool SavePassword 
		{
			get {return FSavePassword;}
			set {FSavePassword = value;}
		}
		/// <summary>
		/// If this connection is new (&gt;=97) or old (&lt;97).
		/// </summary>
		public bool IsNew 
		{
			get {return FIsNew;}
			set {FIsNew = value;}
		}
		/// <summary>
		/// If this connection was marked for deleted.
		/// </summary>
		public bool Deleted 
		{
			get {return FDeleted;}
			set {FDeleted = value;}
		}
		/// <summary>
		/// If only the connection file (odc) is used to open the file.
		/// </summary>
		public bool OnlyUseConnectionFile 
		{
			get {return FOnlyUseConnectionFile;}
			set {FOnlyUseConnectionFile = value;}
		}
		public string SingleSignOnId 
		{
			get {return FSingleSignOnId;}
			set {FSingleSignOnId = value;}
		}
		/// <summary>
		/// Security Credentials.
		/// </summary>
		public TDataConnectionCredentialMethod Credentials 
		{
			get {return FCredentials;}
			set {FCredentials = value;}
		}
		/// <summary>
		/// If the data is saved with the file.
		/// </summary>
		public bool SaveData 
		{
			get {return FSaveData;}
			set {FSaveData = value;}
		}
		/// <summary>
		/// If the connection is refreshed on load.
		/// </summary>
		public bool RefreshOnLoad 
		{
			get {return FRefreshOnLoad;}
			set {FRefreshOnLoad = value;}
		}
		/// <summary>
		/// If the refresh is performed in the background.
		/// </summary>
		public bool Background 
		{
			get {return FBackground;}
			set {FBackground = value;}
		}

		#region Alikcation
		/// <summary>
		/// Compares two connections.
		/// </summary>
		public override bool Equals(object obj)
		{
			TDataConnection f = obj as TDataConnection;
			if (f == null) return false;

			// Static object.Equals is used for the sub-objects so that both being null counts as
			// equal and only one being null does not.
			if (!Equals(FDbProperties, f.FDbProperties)) return false;
			if (!Equals(FOlapProperties, f.FOlapProperties)) return false;
			if (!Equals(FWebQueryProperties, f.FWebQueryProperties)) return false;
            if (!Equals(FTextImportProperties, f.FTextImportProperties)) return false;
            if (!Equals(FParameters, f.FParameters)) return false;

            // Every field that Equals compares is also fed to GetHashCode below; a field added to
            // one must be added to the other or equal connections could hash differently.
            if (this.FID != f.FID) return false;
            // String != compares by value, so two null names are equal while null and an empty
            // string are not.
            if (this.FSourceFile != f.FSourceFile) return false;
            if (this.FOdcFile != f.FOdcFile) return false;
            if (this.FKeepAlive != f.FKeepAlive) return false;
            if (this.FInterval != f.FInterval) return false;
            if (this.FName != f.FName) return false;
            if (this.FDescription != f.FDescription) return false;
            if (this.FConnectionType != f.FConnectionType) return false;
            if (this.FReconnectionMethod != f.FReconnectionMethod) return false;
            if (this.FRefreshedVersion != f.FRefreshedVersion) return false;
            if (this.FMinRefreshableVersion != f.FMinRefreshableVersion) return false;
            if (this.FSavePassword != f.FSavePassword) return false;
            if (this.FIsNew != f.FIsNew) return false;
            if (this.FDeleted != f.FDeleted) return false;
            if (this.FOnlyUseConnectionFile != f.FOnlyUseConnectionFile) return false;
            if (this.FBackground != f.FBackground) return false;
            if (this.FRefreshOnLoad != f.FRefreshOnLoad) return false;
            if (this.FSaveData != f.FSaveData) return false;
            if (this.FCredentials != f.FCredentials) return false;
            if (this.FSingleSignOnId != f.FSingleSignOnId) return false;

           return true;
		}

		public override int GetHashCode()
		{
            // Field order here mirrors the order in Equals; any reordering changes every hash but
            // not equality.
            return HashCombiner.ValidateFloat(FDbProperties, FOlapProperties, FWebQueryProperties, FTextImportProperties, FParameters, FID,
                FSourceFile, FOdcFile, FKeepAlive, FInterval, FName, FDescription, FConnectionType, FReconnectionMethod, FRefreshedVersion,
                FMinRefreshableVersion, FSavePassword, FIsNew, FDeleted, FOnlyUseConnectionFile, FBackground, FRefreshOnLoad, FSaveData, FCredentials, FSingleSignOnId);
		}
		
		#endregion
	}

	/// <summary>
	/// Contains database properties.
	/// </summary>
	public class TDataConnectionDbProperties
	{
        private string FConnection;
        private string FCommand;
        private string FServerCommand;
        private int FCommandType;
		
		/// <summary>
		/// Without the initial "Provider" 
		/// Example: OLEDB;provider=data
		/// </summary>
		public string Connection 
		{
			get {return FConnection;}
			set {FConnection = value;}
		}
		
		/// <summary>
		/// The Query executed over the database
		/// </summary>
		public string Command 
		{
			get {return FCommand;}
			set {FCommand = value;}
		}
		
		/// <summary>
		/// The query to execute on the server.
		/// </summary>
		public string ServerCommand 
		{
			get {return FServerCommand;}
			set {FServerCommand = value;}
		}
		
		/// <summary>
		/// Unknown
		/// </summary>
		public int CommandType 
		{
			get {return FCommandType;}
			set {FCommandType = value;}
		}

		#region Alikcation
		/// <summary>
		/// Compares two db properties.
		/// </summary>
		public override bool Equals(object obj)
		{
			TDataConnectionDbProperties f = obj as TDataConnectionDbProperties;
			if (f == null) return false;

			if (this.FConnection != f.FConnection) return false;
			if (this.FCommand != f.FCommand) return false;
			if (this.FServerCommand != f.FServerCommand) return false;
			if (this.FCommandType != f.FCommandType) return false;

			return true;
		}

		public override int GetHashCode()
		{
            // These four fields are the same set Equals compares, which keeps equal objects
            // hashing alike.
            return HashCombiner.ValidateFloat(FConnection, FCommand, FServerCommand, FCommandType);
		}
		
		#endregion

	}

	/// <summary>
	/// Contains OLAP properites.
	/// </summary>
	public class TDataConnectionOlapProperties
	{
        private bool FLocal;
        private string FLocalConnection;
        private bool FLocalRefresh;
        private bool FSendLocale;
        private int FRowDrillCount;
        private bool FServerFill;
        private bool FServerNumberFormat;
        private bool FServerFont;
        private bool FServerFontColor;

		/// <summary>
		/// Local.
		/// </summary>
		public bool Local 
		{
			get {return FLocal;}
			set {FLocal = value;}
		}
		/// <summary>
		/// Local connection.
		/// </summary>
		public string LocalConnection 
		{
			get {return FLocalConnection;}
			set {FLocalConnection = value;}
		}
		public bool LocalRefresh 
		{
			get {return FLocalRefresh;}
			set {FLocalRefresh = value;}
		}
		public bool SendLocale 
		{
			get {return FSendLocale;}
			set {FSendLocale = value;}
		}
		public int RowDrillCount 
		{
			get {return FRowDrillCount;}
			set {FRowDrillCount = value;}
		}
		public bool ServerFill 
		{
			get {return FServerFill;}
			set {FServerFill = value;}
		}
		public bool ServerNumberFormat 
		{
			get {return FServerNumberFormat;}
			set {FServerNumberFormat = value;}
		}
		public bool ServerFont 
		{
			get {return FServerFont;}
			set {FServerFont = value;}
		}
		public bool ServerFontColor 
		{
			get {return FServerFontColor;}
			set {FServerFontColor = value;}
		}

		#region Alikcation
		/// <summary>
		///Compares 2 OLAP properties.
		/// </summary>
		public override bool Equals(object obj)
		{
			TDataConnectionOlapProperties f = obj as TDataConnectionOlapProperties;
			if (f == null) return false;

			if (this.FLocal != f.FLocal) return false;
			if (this.FLocalConnection != f.FLocalConnection) return false;
			if (this.FLocalRefresh != f.FLocalRefresh) return false;
			if (this.FSendLocale != f.FSendLocale) return false;
			if (this.FRowDrillCount != f.FRowDrillCount) return false;
			if (this.FServerFill != f.FServerFill) return false;
			if (this.FServerNumberFormat != f.FServerNumberFormat) return false;
			if (this.FServerFont != f.FServerFont) return false;
			if (this.FServerFontColor != f.FServerFontColor) return false;

			return true;
		}

		public override int GetHashCode()
		{
            // Hashes the same nine fields Equals compares.
            return HashCombiner.ValidateFloat(FLocal, FLocalConnection, FLocalRefresh, FSendLocale, FRowDrillCount, FServerFill,
                FServerNumberFormat, FServerFont, FServerFontColor);
		}
		
		#endregion
	}

	/// <summary>
	/// Represents a table that return data from a Web Query.
	/// </summary>
	public class TDataConnectionTable
	{
        private string FTableName;
        private int? FTableIndex;

		/// <summary>
		/// Table name. It is valid only if TableIndex is null.
		/// </summary>
		public string TableName 
		{
			get {return FTableName;}
			set {FTableName = value;}
		}
		/// <summary>
		/// The index of a table in the web page. Can be null if the TableName is set. If both TableName and TableIndex are set, the TableName is ignored.
		/// </summary>
		public int? TableIndex 
		{
			get {return FTableIndex;}
			set {FTableIndex = value;}
		}

		#region Alikcation
		/// <summary>
		/// Compares two tables.
		/// </summary>
		public override bool Equals(object obj)
		{
			TDataConnectionTable f = obj as TDataConnectionTable;
			if (f == null) return false;

			if (this.FTableName != f.FTableName) return false;
            // Lifted comparison on int?: two nulls are equal, and null differs from any number.
            if (this.FTableIndex != f.FTableIndex) return false;

            return true;
		}

		public override int GetHashCode()
		{
			// When TableIndex is set, only it feeds the hash; tables with the same index and
			// different names collide but Equals still tells them apart, so this is allowed.
			if (FTableIndex.HasValue) return FTableIndex.Value.GetHashCode();
			// Reached only when TableIndex is null, so the name is what identifies the table.
			if (FTableName != null) return FTableName.GetHashCode();
            return 0;
		}
		
		#endregion
	}

    /// <summary>
    /// A collection of TDataConnectionTable.
    /// </summary>
    public class TDataConnectionTables
    {
        private readonly List<TDataConnectionTable> FList = new List<TDataConnectionTable>();

        /// <summary>
        /// The number of elements on this collection.
        /// </summary>
        public int Count
        {
            get { return FList.Count; }
        }

        public void Add(TDataConnectionTable aTable)
        {
            FList.Add(aTable);
        }

        public void RemoveAt(int index)
        {
            FList.RemoveAt(index);
        }

        public void Clear()
        {
            FList.Clear();
        }

        /// <summary>
		/// Allows indexed access to elements on this collection.
		/// </summary>
		public TDataConnectionTable this[int index] 
		{
			get{return FList[index];}
            set { FList[index] = value; }
		}


        #region Alikcation
        /// <summary>
        /// Compares 2 Tables lists.
        /// </summary>
        public override bool Equals(object obj)
        {
            TDataConnectionTables f = obj as TDataConnectionTables;
            if (f == null) return false;
            if (FList.Count != f.FList.Count) return false;
            // Order matters: the same tables in a different order make the lists unequal.
            for (int i = 0; i < FList.Count; i++)
                if (!Equals(FList[i], f.FList[i])) return false;

            return true;
        }

        public override int GetHashCode()
        {
            // Seeded with Count and skipping null entries, the same scheme used by
            // TDataConnections.
            int ret = Count;
            for (int i = 0; i < Count; i++)
                if (FList[i] != null) ret = HashCombiner.ConvertToULong(ret, FList[i].GetHashCode(), i);
            return ret;
        }

        #endregion
    }
    
	/// <summary>
	/// Contains webquery properties.
	/// </summary>
	public class TDataConnectionWebQueryProperties
	{
        /// <summary>
        /// Readonly and created here, so Tables is never null and callers change its contents
        /// rather than replacing it.
        /// </summary>
        private readonly TDataConnectionTables FTables = new TDataConnectionTables();
        private bool FXml;
        private bool FSourceData;
        private bool FParsePre;
        private bool FConsecutiveDelimiters;
        private bool FFirstRow;
        private bool FXl97;
        private bool FTextDates;
        private bool FXl2000;
        private string FUrl;
        private string FPost;

        private bool FHtmlTables;
        private TDataConnectionHtmlFormat FHtmlFormat;
        private string FEditPage;

		public string EditPage 
		{
			get {return FEditPage;}
			set {FEditPage = value;}
		}
		public TDataConnectionHtmlFormat HtmlFormat 
		{
			get {return FHtmlFormat;}
			set {FHtmlFormat = value;}
		}
		public bool HtmlTables 
		{
			get {return FHtmlTables;}
			set {FHtmlTables = value;}
		}
		public string Post 
		{
			get {return FPost;}
			set {FPost = value;}
		}
		public string Url 
		{
			get {return FUrl;}
			set {FUrl = value;}
		}
		public bool Xl2000 
		{
			get {return FXl2000;}
			set {FXl2000 = value;}
		}
		public bool TextDates 
		{
			get {return FTextDates;}
			set {FTextDates = value;}
		}
		public bool Xl97 
		{
			get {return FXl97;}
			set {FXl97 = value;}
		}
		public bool FirstRow 
		{
			get {return FFirstRow;}
			set {FFirstRow = value;}
		}
		public bool ConsecutiveDelimiters 
		{
			get {return FConsecutiveDelimiters;}
			set {FConsecutiveDelimiters = value;}
		}
		public bool ParsePre 
		{
			get {return FParsePre;}
			set {FParsePre = value;}
		}
		public bool SourceData 
		{
			get {return FSourceData;}
			set {FSourceData = value;}
		}
		public bool Xml 
		{
			get {return FXml;}
			set {FXml = value;}
		}
		/// <summary>
		/// No setter: the tables list belongs to this object for its whole life.
		/// </summary>
		public TDataConnectionTables Tables 
		{
			get {return FTables;}
		}

		#region Alikcation
		/// <summary>
		/// Compares two web properties.
		/// </summary>
		public override bool Equals(object obj)
		{
			TDataConnectionWebQueryProperties f = obj as TDataConnectionWebQueryProperties;
			if (f == null) return false;

			// Compares the two table lists element by element through
			// TDataConnectionTables.Equals.
			if (!Equals(this.FTables, f.FTables)) return false;
			if (this.FXml != f.FXml) return false;
			if (this.FSourceData != f.FSourceData) return false;
			if (this.FParsePre != f.FParsePre) return false;
			if (this.FConsecutiveDelimiters != f.FConsecutiveDelimiters) return false;
			if (this.FFirstRow != f.FFirstRow) return false;
			if (this.FXl97 != f.FXl97) return false;
			if (this.FTextDates != f.FTextDates) return false;
			if (this.FXl2000 != f.FXl2000) return false;
			if (this.FUrl != f.FUrl) return false;
			if (this.FPost != f.FPost) return false;
			if (this.FHtmlTables != f.FHtmlTables) return false;
			if (this.FHtmlFormat != f.FHtmlFormat) return false;
			if (this.FEditPage != f.FEditPage) return false;

			return true;
		}

		public override int GetHashCode()
		{
            // Hashes FTables through its own GetHashCode, so adding or reordering tables changes
            // this hash too.
            return HashCombiner.ValidateFloat(FTables, FXml, FSourceData, FParsePre, FConsecutiveDelimiters,
                FFirstRow, FXl97, FTextDates, FXl2000, FUrl, FPost, FHtmlTables,FHtmlFormat, FEditPage);
		}
		
		#endregion
	}

	/// <summary>
	/// Represents a text field in a text import file.
	/// </summary>
	public class TDataConnectionTextField
	{
        private int FPosition;
        private TDataConnectionFieldType FFieldType;
		/// <summary>
		/// Position inside the data. First position is 1.
		/// </summary>
		public int Position 
		{
			get {return FPosition;}
			set {FPosition = value;}
		}
		/// <summary>
		/// Data type of the field.
		/// </summary>
		public TDataConnectionFieldType FieldType 
		{
			get {return FFieldType;}
			set {FFieldType = value;}
		}

		#region Alikcation
		/// <summary>
		/// Compares two text fields.
		/// </summary>
		public override bool Equals(object obj)
		{
			TDataConnectionTextField f = obj as TDataConnectionTextField;
			if (f == null) return false;

			// Position and field type both must match; two fields at the same position with
			// different types are unequal.
			if (this.FPosition != f.FPosition) return false;
			if (this.FFieldType != f.FFieldType) return false;

			return true;
		}

		public override int GetHashCode()
		{
            // Same two fields that Equals compares.
            return HashCombiner.ValidateFloat(FPosition, FFieldType);
		}
		
		#endregion
	}

    /// <summary>
    /// A collection of TDataConnectionTextField.
    /// </summary>
    public class TDataConnectionTextFields
    {
        private readonly List<TDataConnectionTextField> FList = new List<TDataConnectionTextField>();

        /// <summary>
        /// The number of elements on this collection.
        /// </summary>
        public int Count
        {
            get { return FList.Count; }
        }

        public void Add(TDataConnectionTextField aField)
        {
            FList.Add(aField);
        }

        public void RemoveAt(int index)
        {
            FList.RemoveAt(index);
        }

        public void Clear()
        {
            FList.Clear();
        }

        /// <summary>
		/// Allows indexed access to elements on this collection.
		/// </summary>
		public TDataConnectionTextField this[int index] 
		{
			get
            {
                return FList[index];
            }
            set { FList[index] = value; }
        }

        #region Alikcation
        /// <summary>
		/// Compares 2 text field lists.
		/// </summary>
		public override bool Equals(object obj)
		{
			TDataConnectionTextFields f = obj as TDataConnectionTextFields;
			if (f== null) return false;
			if (FList.Count != f.FList.Count) return false;
			// Fields are matched by list index, not by their Position value, so the same fields
			// listed in a different order compare unequal.
			for (int i = 0; i < FList.Count; i++)
				if (!Equals(FList[i], f.FList[i])) return false;

			return true;
		}

		public override int GetHashCode()
		{
			// Seeded with Count so lists differing only in null entries still hash apart.
			int ret = Count;
			for (int i = 0; i < Count; i++)
				if (FList[i] != null) ret = HashCombiner.ConvertToULong(ret, FList[i].GetHashCode(), i);
			return ret;
		}
		
		#endregion
    }

	/// <summary>
	/// Properties on a text import data connection
	/// </summary>
	public class TDataConnectionTextImportProperties
	{
        /// <summary>
        /// Readonly and created here, so TextFields is never null; callers edit it in place.
        /// </summary>
        private readonly TDataConnectionTextFields FTextFields = new TDataConnectionTextFields();
        private bool FPromptForFileName;
        private TDataConnectionFileType FFileType;
        private string FCharacterSet;
        private int FFirstRow;
        private string FSourceFile;
        private bool FIsDelimited;
        private string FDecimalSeparator;
        private string FThousandsSeparator;
        private bool FTabIsDelimiter;
        private bool FSpaceIsDelimiter;
        private bool FCommaIsDelimiter;
        private bool FSemicolonIsDelimiter;
        private bool FConsecutiveDelimiters;
        private TDataConnectionQualifier FQualifier;
        private string FDelimiter;

		/// <summary>
		/// Information on each field.
		/// </summary>
		public TDataConnectionTextFields TextFields 
		{
			get {return FTextFields;}
		}

		/// <summary>
		/// True if the user was prompted for file name and file specification
		/// </summary>
		public bool PromptForFileName 
		{
			get {return FPromptForFileName;}
			set {FPromptForFileName = value;}
		}
		public TDataConnectionFileType FileType 
		{
			get {return FFileType;}
			set {FFileType = value;}
		}
		public string CharacterSet 
		{
			get {return FCharacterSet;}
			set {FCharacterSet = value;}
		}
		public int FirstRow 
		{
			get {return FFirstRow;}
			set {FFirstRow = value;}
		}
		public string SourceFile 
		{
			get {return FSourceFile;}
			set {FSourceFile = value;}
		}
		public bool IsDelimited 
		{
			get {return FIsDelimited;}
			set {FIsDelimited = value;}
		}
		public string DecimalSeparator 
		{
			get {return FDecimalSeparator;}
			set {FDecimalSeparator = value;}
		}
		public string ThousandsSeparator 
		{
			get {return FThousandsSeparator;}
			set {FThousandsSeparator = value;}
		}
		public bool TabIsDelimiter 
		{
			get {return FTabIsDelimiter;}
			set {FTabIsDelimiter = value;}
		}
		public bool SpaceIsDelimiter 
		{
			get {return FSpaceIsDelimiter;}
			set {FSpaceIsDelimiter = value;}
		}
		public bool CommaIsDelimiter 
		{
			get {return FCommaIsDelimiter;}
			set {FCommaIsDelimiter = value;}
		}
		public bool SemicolonIsDelimiter 
		{
			get {return FSemicolonIsDelimiter;}
			set {FSemicolonIsDelimiter = value;}
		}
		public bool ConsecutiveDelimiters 
		{
			get {return FConsecutiveDelimiters;}
			set {FConsecutiveDelimiters = value;}
		}
		public TDataConnectionQualifier Qualifier 
		{
			get {return FQualifier;}
			set {FQualifier = value;}
		}
		/// <summary>
		/// Symbol used to delimit fields
		/// </summary>
		public string Delimiter 
		{
			get {return FDelimiter;}
			set {FDelimiter = value;}
		}

		#region Alikcation
		/// <summary>
		/// Compares two text import properties.
		/// </summary>
		public override bool Equals(object obj)
		{
			TDataConnectionTextImportProperties f = obj as TDataConnectionTextImportProperties;
			if (f == null) return false;

			// Uses the collection's ordered element comparison, so field order is part of
			// equality.
			if (!Equals(this.FTextFields, f.FTextFields)) return false;
			if (this.FPromptForFileName != f.FPromptForFileName) return false;
			if (this.FFileType != f.FFileType) return false;
			if (this.FCharacterSet != f.FCharacterSet) return false;
			if (this.FFirstRow != f.FFirstRow) return false;
			if (this.FSourceFile != f.FSourceFile) return false;
			if (this.FIsDelimited != f.FIsDelimited) return false;
			if (this.FDecimalSeparator != f.FDecimalSeparator) return false;
			if (this.FThousandsSeparator != f.FThousandsSeparator) return false;
			if (this.FTabIsDelimiter != f.FTabIsDelimiter) return false;
			if (this.FSpaceIsDelimiter != f.FSpaceIsDelimiter) return false;
			if (this.FCommaIsDelimiter != f.FCommaIsDelimiter) return false;
			if (this.FSemicolonIsDelimiter != f.FSemicolonIsDelimiter) return false;
			if (this.FConsecutiveDelimiters != f.FConsecutiveDelimiters) return false;
			if (this.FQualifier != f.FQualifier) return false;
			if (this.FDelimiter != f.FDelimiter) return false;

			return true;
		}

		public override int GetHashCode()
		{
            // Field order follows Equals; every compared field is hashed so equal import settings
            // hash alike.
            return HashCombiner.ValidateFloat(FTextFields, FPromptForFileName, FFileType, FCharacterSet, FFirstRow,
                FSourceFile, FIsDelimited, FDecimalSeparator, FThousandsSeparator, FTabIsDelimiter, FSpaceIsDelimiter, FCommaIsDelimiter, FSemicolonIsDelimiter,
                FConsecutiveDelimiters, FQualifier, FDelimiter);
		}
		
		#endregion
	}
}
