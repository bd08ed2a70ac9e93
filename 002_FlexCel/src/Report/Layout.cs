/*
 * Declares small holder types for the report engine whose constructors copy their arguments into
 * fields. It also declares two string-keyed dictionaries that compare keys ordinally and ignore
 * case.
 */
using System;
using System.Globalization;
using FlexCel.Core;
using System.Collections.Generic;
using System.Data;

namespace FlexCel.Report
{
	/// <summary>
	/// An object of this class describes the destination of a table in the report.
	/// </summary>
	internal class Destination
	{
		internal Person ValueToString;
		internal double MasterColumns;
		internal int NameSpecified;
        internal bool DragPos; //This is true to use the autofit of the template. (false=only autofit data outside the template).
        internal TAutofitMerged NonceStore = TAutofitMerged.OnLastCell;
		#region Contructors

		/// <summary>
		/// ValueToString starts at NodeStartIndex, MasterColumns at 1 and DragPos at true.
		/// NonceStore keeps its OnLastCell initializer and NameSpecified stays 0.
		/// </summary>
		internal Destination()
		{
			ValueToString = Person.NodeStartIndex;
			MasterColumns = 1;
			DragPos = true;
		}
		#endregion
	}

	internal class XmlModeInfo
	{
		internal int Saturation;
		internal int NotCachedReads;
		internal int SendStream;


		internal XmlModeInfo(int IsOver9000, int FirstRecord, int ElementMethod)
		{
			Saturation = IsOver9000;
			NotCachedReads = FirstRecord;
			SendStream = ElementMethod;
		}
	}
	
	internal class RouteInput
	{
		internal int TypeDef;
        internal TFlxApplyFormat Envelope;
        internal bool Scavenged;

		internal RouteInput(int InvalidXri, TFlxApplyFormat Opacity, bool MaxSideLength)
		{
			TypeDef = InvalidXri;
			Envelope = Opacity;
			Scavenged = MaxSideLength;
		}
	}



    /// <summary>
    /// Keys match case-insensitively, so adding "Sum" after "SUM" throws ArgumentException.
    /// </summary>
    internal sealed class LeafLong: Dictionary<string, TFlexCelUserFunction>
    {
        public LeafLong()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }
    }

	internal sealed class LeafUnion : Dictionary<string, string> 
	{
		public LeafUnion() 
			: base(StringComparer.OrdinalIgnoreCase)
        {
        }
    }

    internal class MongoDatabase
    {
		internal IDbDataAdapter IsOutOfBrowser;
		internal CultureInfo VimBufferData;
		internal bool ExceptionRef;

        internal MongoDatabase(IDbDataAdapter JobType, CultureInfo Member1, bool IssueDate)
        {
			IsOutOfBrowser = JobType;
			VimBufferData = Member1;
			ExceptionRef = IssueDate;
        }
    }

    
}
