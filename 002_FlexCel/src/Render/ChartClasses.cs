using System;
using System.Collections.Generic;
#if (!COMPACTFRAMEWORK)
#endif
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class StdScheduler: List<ValueMapping>
	{
	}


	internal class Configurations : Dictionary<int, LeafPointer>
	{
		internal int ConstantIdsVar;

		new internal LeafPointer this[int ParsedValue]
		{
			get
			{
				LeafPointer Result;
				if (TryGetValue(ParsedValue, out Result)) return Result; else return null;
			}
		}

		internal void UpdateCache(int IsSslRequired, LeafPointer IdProperty)
		{
			if (IsSslRequired > ConstantIdsVar) ConstantIdsVar = IsSslRequired;
			Add(IsSslRequired, IdProperty);
		}
	}

	internal class LeafPointer: ICloneable
	{
		internal TUIRectangle ConsumerLabel;
		internal TDataLabel PreviousPolicy;
		internal double Continuous;
		internal bool GoogleTab;
		internal ChartLineOptions Delimiter;
		internal Registrations Occupancy;
		internal ASomethingDoer IsTraceEnabled;
		internal double TypeMaps;
		internal double Started;
		internal TPointF Label1;
		internal RetType DoubleOBj;
		internal RetType NameSymbolPat;
		internal LeafPointer(TUIRectangle OriginalEvent, TDataLabel AllValues, double Properties)
		{			
			ConsumerLabel = OriginalEvent;
			PreviousPolicy = AllValues;
			Continuous = Properties;
			Occupancy = Registrations.InstanceOnly;
            IsTraceEnabled = ASomethingDoer.TimeInGc; 
		}

		#region ICloneable Members

		public object Clone()
		{
			LeafPointer Result = (LeafPointer)MemberwiseClone();
			if (PreviousPolicy != null) Result.PreviousPolicy = (TDataLabel)PreviousPolicy.Clone();
			if (Delimiter != null) Result.Delimiter = (ChartLineOptions)Delimiter.Clone();
			return Result;
		}

		#endregion
	}

	internal class CryptoKey
	{
		internal TPointF[] ViewProvider;
		internal TPointF[] MarshalAs;
		internal TPointF[] ToDelete;
		internal TPointF[] ScriptEngine;
		internal bool[] Layer;
		internal bool[] BlobStorage;
		internal double ThePolicy;
		internal TChartDropBars CalendarCache;

	}

	internal struct HtmlHelpers
	{
		internal ChartSeries Algorithm;
		internal TPointF[] InnerInvoke;
		internal ChartSeriesOptions SampleData;
		internal RetType ExpectedTag;
		internal RetType SawLeadingZero;
		internal HtmlHelpers(ChartSeries SomeCoolValues,TPointF[] ThrowError, 
		ChartSeriesOptions GuidValue, RetType Protection, RetType RevertToSelf)
		{
			Algorithm = SomeCoolValues;
			InnerInvoke = ThrowError;
			SampleData = GuidValue;	
			ExpectedTag = Protection;
			SawLeadingZero = RevertToSelf;
		}
	}

	internal class LengthAdapter
	{
		List<HtmlHelpers> MaxWorkingSet;

		internal LengthAdapter()
		{
			MaxWorkingSet = new List<HtmlHelpers>();
		}

		public void AddCheckpoint(HtmlHelpers IsComplete)
		{
			MaxWorkingSet.Add(IsComplete);
		}

		public HtmlHelpers this[int JobDetail]
		{
			get
			{
				return MaxWorkingSet[JobDetail];
			}
		}

		public int InMainThread{get{return MaxWorkingSet.Count;}}
	}


	internal struct MatchUtil: IComparable
	{
		internal int Narrowing;
		internal double LogFactory;
		internal MatchUtil(int IsStaticCache, double ReadState)
		{
			Narrowing = IsStaticCache;
			LogFactory = ReadState;

		}
		#region IComparable Members

		public int CompareTo(object CopyState)
		{
			return LogFactory.CompareTo(((MatchUtil)CopyState).LogFactory);
		}

		#endregion
	}

	internal class JsonProcessor
	{
		internal FooResolver ClusterSizeEnv;
		internal int VersionField;
		internal JsonProcessor(FooResolver AppConfig, int ImageName)
		{
			ClusterSizeEnv = AppConfig;
			VersionField = ImageName;
		}
	}
}
