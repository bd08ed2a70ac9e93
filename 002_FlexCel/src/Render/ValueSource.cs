/*
 * Holds one axis's settings (font, line, tick and range options, three LayoutRenderer units, a
 * label and several numbers and flags) for label layout. In GotoStatement, NancyAssembly on either
 * of the two sources sends label boxes through GroupByInfo. The constructor sets eight fields, and
 * all the others keep their defaults until assigned.
 */
using System;


using FlexCel.Core;

namespace FlexCel.Render
{
	internal class ValueSource
	{
		internal double RewritePath;
		internal double TfPos1;
		internal double XamlCodeBehind;
		internal double StreamingData;
		internal bool LeftOverBytes;
		internal bool RecOEM;
		internal bool CLSCompliant;
        internal double StandAlone;
        internal double HasElements;
        internal bool SignedKey;

        internal TFlxChartFont EndTimeOfDay;
        internal string ResourceXml;

        internal string RouteTries;
        internal TAxisLineOptions OnCommitted;
        internal TAxisTickOptions AutoShowDelay;
        internal TAxisRangeOptions TheDescription;
        internal bool OrderedStage;
        internal bool NancyAssembly;

        internal bool TimeStamp;
        internal bool Pack1;

        internal LayoutRenderer RouteFactory;
        internal LayoutRenderer CommentType;
        internal LayoutRenderer QuotedRegEx;

        internal bool BaseUri;
        internal bool InternalField;

        internal object[] Scanbeam;

        internal TDataLabel Forwarders;



        
        /// <summary>
        /// The sixth argument goes to CLSCompliant and the seventh to RecOEM, not in field
        /// declaration order; the last goes to InternalField.
        /// </summary>
        internal ValueSource(double PrecedingQuery, double ProgressDialog, double BagType, double BeforeMap, bool Coolness, bool IncludeLength, bool UseDBLocks, bool IsCompiling)
		{
			this.RewritePath = PrecedingQuery;
			this.TfPos1 = ProgressDialog;
			this.XamlCodeBehind = BagType;
			this.StreamingData = BeforeMap;
			this.LeftOverBytes = Coolness;
			this.CLSCompliant = IncludeLength;
			this.RecOEM = UseDBLocks;
			this.InternalField = IsCompiling;
		}

	}

    
}
