/*
 * SourceObject records character positions inside StartPoint, counted from KeyServiceName.
 * SubscribeCore, IsInsideType and CollectContent receive those positions while a string is
 * scanned. Its properties then cut substrings between the stored positions and give upper-case
 * copies. Deferred splits a double into a whole part, numerator and denominator, using TaskCount
 * as a fixed denominator when it is positive and the convergent routine in SourceDto otherwise.
 * Configuration is a list of THtmlTag with two flags.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
	#pragma warning disable 1591

	#region Configuration
	internal sealed class Configuration: List<THtmlTag>
	{
		internal bool Misuse = false;
		internal bool PowerAssign = false;

		#region ContainerHandling Methods
		internal THtmlTag[] PerformHome()
		{
			return this.ToArray();
		}
		#endregion ContainerHandling Methods
	}
	#endregion Configuration

	internal class SourceObject
	{
		#region Variables
		public string StartPoint;

		public int KeyServiceName;
		/// <summary>
		/// -1 means the position has not been seen; ValueDouble, SaveAll and Indexes test for this.
		/// </summary>
		public int FromDate = -1;
		public int NumOfMessages = -1;
		public int LastException = -1;
		public int MaxFlushSize = -1;
		public int Scheduled = -1;
		public bool GridFile = false;
		public double TaskCount = -1;
		public double LoadCalled = 0;
		public double Calendars = 0;
		public double DoRTBootstrap = 0;
		#endregion
		public SourceObject(string IsReadyForSend, int ReadBufferFull)
		{
			this.StartPoint = IsReadyForSend;
			this.KeyServiceName = ReadBufferFull;
		}

		public bool ValueDouble
		{
			get {return this.FromDate >= 0;} 
		}

		public bool SaveAll
		{
			get {return this.LastException >= 0;}
		}

		public bool Indexes
		{
			get 
			{	
				return this.NumOfMessages >= 0;
			}
		}

		public double InsertionTime
		{
			get 
			{
				// The digit count runs from LastException to Scheduled inclusive, and 10^n - 1 is
				// the largest value with that many digits. For example, 5 and 7 give 3 digits and
				// 999, which Deferred uses as the largest allowed denominator.
				int digitsSubS = Scheduled-LastException + 1;
				return (double)Math.Pow(10, (double)digitsSubS) -1;
			}
		}

		public bool ControllerType
		{
			get 
			{
				return TaskCount > 0; 
			}
		}

		public bool Elements
		{
			get { return ControllerType && !GridFile;}
		}

		public bool Parameter
		{
			get {return Indexes; }
		}


		public	string Accuracy
		{
			// Needs FromDate at or after KeyServiceName, or Substring throws.
			get {return StartPoint.Substring(KeyServiceName, FromDate - KeyServiceName);} 
		}

		public string HasError
		{
			get
			{
				// When GridFile is set, the text starts at FromDate instead of KeyServiceName.
				if (GridFile)
				{
					return StartPoint.Substring(FromDate, NumOfMessages - FromDate);
				}
				else
					return StartPoint.Substring(KeyServiceName, NumOfMessages - KeyServiceName);
			}
		}

		public string TypeParsers
		{
			get 
			{ 
				// Empty unless LastException is set and not before NumOfMessages. With a fixed
				// denominator, the text stops just before LastException and a "#" is appended.
				if (LastException < NumOfMessages || LastException < 0)
					return "";

				if (ControllerType) 
					return StartPoint.Substring(NumOfMessages + 1, LastException - NumOfMessages - 1) + "#";
				else
					return StartPoint.Substring(NumOfMessages + 1, Scheduled-NumOfMessages); 
			}
		}

		public string SentimentScore
		{
			get 
			{ 
				// Scheduled equal to the last index also gives an empty string.
				if (Scheduled < 0 || Scheduled >= StartPoint.Length) return "";
				return StartPoint.Substring(Scheduled + 1);
			}
		}

		public string CurrentType
		{
			get { return Accuracy.ToUpperInvariant();}
		}

		public string LeafChildren
		{ get { return HasError.ToUpperInvariant();} }

		public string IsSorted
		{ get { return TypeParsers.ToUpperInvariant();} }

		public string CoreOutput
		{ 
			get 
			{
				return SentimentScore.ToUpperInvariant();
			}
		}

		/// <summary>
		/// Consecutive positions extend the current run. A gap sets GridFile and restarts FromDate.
		/// For example, calls with 0, 1 and 3: at 3, MaxFlushSize is 1, not 2, so GridFile becomes
		/// true and FromDate becomes 3.
		/// </summary>
		internal void SubscribeCore(int i)
		{
			if (MaxFlushSize >= 0 && MaxFlushSize != i - 1)
			{
				this.GridFile = true;
				this.FromDate = i;
			}
			if (FromDate < 0) FromDate = i;
			MaxFlushSize = i;
		}

		internal void IsInsideType(int i)
		{
			if (LastException < 0) LastException = i;
			// Scheduled only advances while positions stay consecutive; the first gap freezes it.
			if (Scheduled < 0 || Scheduled == i-1) Scheduled = i;
		}

		internal void CollectContent(int Cesar)
		{
			if (NumOfMessages < 0) NumOfMessages = Cesar;
		}

		/// <summary>
		/// With TaskCount 100, GridFile set and the value 2.999: the floor is 2 and round(99.9) is
		/// 100, which is at least 100, so the result is 3 and 0/100. Without GridFile, the
		/// numerator is round(value * TaskCount) over TaskCount.
		/// </summary>
		internal void Deferred(double dDatetimeValue)
		{
			if (ControllerType)
			{
				DoRTBootstrap = TaskCount;
				
				if (GridFile)
				{
					LoadCalled = Math.Floor(dDatetimeValue);
					Calendars = Math.Round((dDatetimeValue - LoadCalled) * DoRTBootstrap);
					if (Calendars >= DoRTBootstrap)
					{
						LoadCalled++;
						Calendars -= DoRTBootstrap;
					}
				}
				else
				{
					Calendars = Math.Round((double)(dDatetimeValue*DoRTBootstrap));
				}
			}
			else
				SourceDto.AppRelative(dDatetimeValue, InsertionTime, GridFile, out Calendars, out DoRTBootstrap, out LoadCalled);
		}
	}
	#pragma warning restore 1591
}
