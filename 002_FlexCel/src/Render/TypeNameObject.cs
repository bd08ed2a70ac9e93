/*
 * Keeps axis scale values and converts them when log10 is set. LogIt takes the logarithm in base
 * stringArray, and Invert raises that base to a power. Three properties store raw values and
 * return the log form; two store the log form and return raw values. The constructor sets neither
 * log10 nor stringArray, so every conversion is the identity until they are assigned.
 */
using System.Diagnostics.CodeAnalysis;

using System;
using FlexCel.Core;
#pragma warning disable 1591 //warnings of missing documentation


using System.Runtime.CompilerServices;
using System.Xml.XPath;

namespace FlexCel.Render
{
	#region TypeNameObject

	/// <summary>
	/// Describes a chart axis, and provides automatic conversions when a logarithmic scale is used.
	/// </summary>
	internal class TypeNameObject
	{
		#region Private Members

		internal double readOnlyFile;
		internal double userId;
		internal double isRtl;
		internal double closingReason;
		internal bool trustedSpaces;
		internal bool isOwner;
		internal bool updateElement;
		internal double localizedMetadata;
		internal double privateSymbol;
		internal bool application;
		internal TFlxChartFont FileReference;
		internal string message;
		internal string listContext;
		[Borrower]
		internal TAxisLineOptions useCtor;
		[Borrower]
		internal TAxisTickOptions async;
		[Borrower]
		internal TAxisRangeOptions trustedZoneUrlAction;
		internal bool TemporaryThumbnailsPath;
		internal bool Namespaces;
		internal bool log10;
		internal double stringArray;
		internal bool defaultValueType;
		internal TDateUnits nativeOnly;
		internal TDateUnits includeError;
		internal TDateUnits doesNotParseErrorHValue;
		internal bool Managed;
		internal bool fileContent;
		internal TUIRectangle mappingHooks;
		internal Object[,] genericValue;
		internal string[,] ParseError;
		internal bool markOrphaned;
		internal TDataLabel typeNameMap;
		internal SsaBlock dstInt;
		internal SsaBlock sequenceCall;
		public bool Opcast;
		public bool OldAuthors;
		public bool TextBottom;
		public bool DefaultResult;
		public bool RegisterType;
		public bool MaxAgeToken;
		public int TCount;
		public bool Notice;
		public int ImageDesc;


		#endregion

		#region Public methods

		/// <summary>
		/// Returns Namespaces, unless Notice and TemporaryThumbnailsPath are both true.
		/// </summary>
		public bool SetType {
			get { if (Notice && TemporaryThumbnailsPath) return false; return Namespaces;}
		}
		#endregion

		#region Protected members

		/// <summary>
		/// The third argument goes to closingReason and the fourth to isRtl, so these two cross the
		/// parameter order.
		/// </summary>
		internal TypeNameObject(double logCaps, double prjrogc, double logLimitThrottleMB, double maxPowerObserves, bool isLinearizingHsv, bool hByteseeker, bool negativeIsRed, bool isCVSRebot){
			readOnlyFile= logCaps;
			userId = prjrogc;
			closingReason = logLimitThrottleMB;
			isRtl  = maxPowerObserves;
			trustedSpaces = isLinearizingHsv;
			updateElement = hByteseeker;
			isOwner = negativeIsRed;
			fileContent = isCVSRebot;
		}



		internal double LogIt(double browserStream){
			if (!this.log10) return browserStream;
			// Base 10 uses Math.Log10 directly. An input of zero gives negative infinity and a
			// negative input gives NaN, as Math.Log does.
			if (this.stringArray == 10) return Math.Log10(browserStream);
			else return Math.Log(browserStream, this.stringArray);
		}

		internal double Invert(double verbRe){
			if (!this.log10) return verbRe;
			return Math.Pow(this.stringArray, verbRe);
		}

		internal double errorCreator {
			get {return LogIt(localizedMetadata);}
			set {localizedMetadata = Invert(value);}
		}

		internal double parseMode {
			// Example with base 10: setting parseMode to 2 stores 100 in readOnlyFile, and reading
			// it returns 2.
			get {return LogIt(readOnlyFile);}
			set {readOnlyFile = Invert(value);}
		}

		internal double predicateSymbol {
			get {return LogIt(userId);}
			set {userId = Invert(value);}
		}

		internal double eventStringBuilder {
			get {return Invert(isRtl);}
			set {
				// Values below the base are raised to it. With base 10, setting 5 stores 1, so the
				// getter returns 10.
				if (this.log10 && value < this.stringArray) isRtl = LogIt(this.stringArray);
				else isRtl = LogIt(value);}
		}

		internal double pietUnitTestMode {
			get {return Invert(closingReason);}
			set {
				if (this.log10 && value < this.stringArray) closingReason = LogIt(this.stringArray);
				else closingReason = LogIt(value);}
		}
		#endregion
	}
	#endregion
}
#pragma warning restore 1591 //warnings of missing documentation
