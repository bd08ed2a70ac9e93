/*
 * A mutable record that the evaluation methods in SystemTime and its subclasses read and write.
 * The constructors and PagingEnabled give it known starting values: -1 for Reject, LogRecord and
 * SiteUrl, and null, zero or a fixed enum value for the rest.
 */
using System;

namespace FlexCel.Report
	{
	[Core.Alias("Object", "TReportValue")]
    internal class DataApi
    {
        internal int Reject;
        internal CsvLayout NancyAssembly;
        internal CsvLayout Executing;
        internal object Visitor;
        internal TValueType VersionElement;
        internal int IsPersistent;
        internal int UselessOption1;
        [Core.Borrower]
        internal MediaRange TheHttpWriter;
        [Core.Borrower]
        internal DotClass Execute;
        [Core.Borrower]
        internal FindCommand File1;
        internal bool RemoteAddress;
        internal bool NoDataMarker;
        internal bool AddToCatalog;
        internal JoinInfo IssueWrite;
        [Core.Borrower]
        internal ImageMetadata RuleSets;
        [Core.Borrower]
        internal Core.FakeTableIndex PackManager;
        internal int LogRecord;
        internal int SiteUrl;
        [Core.Borrower]
        internal Core.ExcelFile AttachToByte;
        [Core.Borrower]
        internal ClusterExample DesiredSize;
        [Core.Borrower]
        internal ReaderNode BehaviorTypes;
        [Core.Borrower]
        internal ReaderNode SwitchType;

        /// <summary>
        /// PagingEnabled runs first, and then the four borrowed links start null, so a new instance
        /// holds no references to other objects.
        /// </summary>
        internal DataApi()
        {
			PagingEnabled();
			DesiredSize = null;
			BehaviorTypes = null;
			SwitchType = null;
        	AttachToByte = null;

		}
		
        internal DataApi(Core.FakeTableIndex Command1): this()
        {
            PackManager = Command1;
        }

        /// <summary>
        /// Resets only the fields written here. PackManager, Execute, File1, RuleSets,
        /// RemoteAddress, NoDataMarker and the DesiredSize, BehaviorTypes and SwitchType links keep
        /// their values, so a PackManager given to the constructor survives a reset.
        /// </summary>
        internal void PagingEnabled()
        {
        	LogRecord = -1;
        	SiteUrl = -1;
        	
        	Reject = -1;
        	NancyAssembly = null;
        	Executing = null;
        	Visitor = null;
        	VersionElement = TValueType.Comment;
        	IsPersistent = 0;
        	UselessOption1 = 0;
        	TheHttpWriter = null;
	        AddToCatalog = false;
        	IssueWrite = JoinInfo.ResizePos;
        }
        		        		
    }
}
