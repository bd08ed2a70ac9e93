/*
 * Stores one chart trendline in internal form and converts it both ways with TChartTrendline. The
 * constructor reads a trendline in, GetMyself builds a new one back, and FrameData and TestRgb
 * translate the type between the two enums. BinaryWrite clones the stored form. ParseIndexer
 * extends ExecutionCount, which neither conversion touches.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class TypeExpression
	{
		internal string FormatterType;
		internal FlexCel.Core.TObjectProperties BottomPt;
        /// <summary>
        /// Defaults to TotalBytesRead, which TestRgb turns into Linear.
        /// </summary>
        internal PersonForXml NoTasksInList = PersonForXml.TotalBytesRead;
        internal double Loaders;
		internal double XrdsPublisher1;
		internal double? Validate;
		internal bool GoodXri;
		internal bool NonceElement;
		internal FooBarView WordCharacter;
		public InputMessage ExecutionCount;
		/// <summary>
		/// NodeLength and UserNotFound carry Order and Period, and both start at 2 under the
		/// parameterless constructor.
		/// </summary>
		internal int NodeLength = 2;
		internal long UserNotFound = 2;


		public TypeExpression()
		{ 
		}

		public TypeExpression(FlexCel.Core.TChartTrendline Charset)
		{
			// A null trendline is reported through FlxMessages as ErrNullParameter.
			if (Charset == null)
			{
				FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrNullParameter, "trendline");
			}

			this.FormatterType = Charset.Name;

			// ShapeBorder is set only when LineOptions exists. Because BottomPt is non-null either
			// way, GetMyself later builds LineOptions instead of leaving it null.
			this.BottomPt = new FlexCel.Core.TObjectProperties();
			if (Charset.LineOptions != null) this.BottomPt.ShapeBorder = Charset.LineOptions.Line;

			this.NoTasksInList = FrameData(Charset.TrendlineType);

            this.NodeLength = Charset.Order;
			this.UserNotFound = Charset.Period;
			this.Loaders = Charset.Forward;
			this.XrdsPublisher1 = Charset.Backward;
			this.Validate = Charset.Intercept;
			this.GoodXri = Charset.DisplayRSquared;
			this.NonceElement = Charset.DisplayEquation;
			if (Charset.LineLabel != null)
			{
				this.WordCharacter = new FooBarView(Charset.LineLabel);
			}
		}

		/// <summary>
		/// BottomPt is cloned through ICloneable and WordCharacter through DefineLabel, each only
		/// when set, and ExecutionCount goes through InputMessage.TestDecimal. All other fields are
		/// copied directly.
		/// </summary>
		public TypeExpression BinaryWrite()
		{
			TypeExpression NewObj = new TypeExpression();
			NewObj.FormatterType= this.FormatterType;
			if (this.BottomPt != null) NewObj.BottomPt = (FlexCel.Core.TObjectProperties)((ICloneable)this.BottomPt).Clone();
			NewObj.NoTasksInList = NoTasksInList;
            NewObj.NodeLength = this.NodeLength;
			NewObj.UserNotFound = this.UserNotFound;
			NewObj.Loaders = this.Loaders;
			NewObj.XrdsPublisher1 = this.XrdsPublisher1;
			NewObj.Validate = this.Validate;
			NewObj.GoodXri = this.GoodXri;
			NewObj.NonceElement = this.NonceElement;
			if (this.WordCharacter != null) NewObj.WordCharacter = this.WordCharacter.DefineLabel();
			NewObj.ExecutionCount = InputMessage.TestDecimal(ExecutionCount);
			return NewObj;
		}

		internal void ParseIndexer(WhereChildA SubNarf)
		{
			InputMessage.AddStatement(ref ExecutionCount, SubNarf);
		}
		#region xls --> wrapper
		public FlexCel.Core.TChartTrendline GetMyself()
		{
			FlexCel.Core.TChartTrendline Result = new FlexCel.Core.TChartTrendline();
			Result.Name = this.FormatterType;
			
			// Only an instance from the parameterless constructor can have a null BottomPt, which
			// gives null LineOptions here.
			Result.LineOptions = this.BottomPt == null?  null: new FlexCel.Core.ChartLineOptions(this.BottomPt.ShapeBorder);

			Result.TrendlineType = TestRgb(NoTasksInList);

			Result.Order = this.NodeLength;
			Result.Period = this.UserNotFound;
			Result.Forward = this.Loaders;
			Result.Backward = this.XrdsPublisher1;
			Result.Intercept = this.Validate;
			Result.DisplayRSquared = this.GoodXri;
			Result.DisplayEquation = this.NonceElement;
			// LineLabel keeps the new trendline's default when no label is stored.
			if (this.WordCharacter != null)Result.LineLabel = this.WordCharacter.EmitToVariable();
			return Result;
		}

		/// <summary>
		/// Inverse of FrameData, so a round trip returns the original value: for example,
		/// Polynomial becomes MapCount and then Polynomial again.
		/// </summary>
		private FlexCel.Core.TChartTrendlineType TestRgb(PersonForXml AcceptWildcard)
		{
			switch (AcceptWildcard)
			{
				case PersonForXml.SCHEME: return FlexCel.Core.TChartTrendlineType.Exponential;
				case PersonForXml.TotalBytesRead: return FlexCel.Core.TChartTrendlineType.Linear;
				case PersonForXml.TargetPos: return FlexCel.Core.TChartTrendlineType.Logarithmic;
				case PersonForXml.Declined: return FlexCel.Core.TChartTrendlineType.MovingAverage;
				case PersonForXml.MapCount: return FlexCel.Core.TChartTrendlineType.Polynomial;
				case PersonForXml.RequireSuccess: return FlexCel.Core.TChartTrendlineType.Power;
				// Any other value is reported as ErrInvalidValue with the value as an int and the
				// first and last valid names, and Linear is returned as the fallback.
				default: FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidValue, "trendlineType", (int)AcceptWildcard, "TXlsxChartTrendlineType.Exp", "TXlsxChartTrendlineType.Power"); return FlexCel.Core.TChartTrendlineType.Linear;
			}
		}
		#endregion

		#region wrapper --> xls

		private PersonForXml FrameData(FlexCel.Core.TChartTrendlineType IsResolved)
		{
			switch (IsResolved)
			{
				case FlexCel.Core.TChartTrendlineType.Exponential: return PersonForXml.SCHEME;
				case FlexCel.Core.TChartTrendlineType.Linear: return PersonForXml.TotalBytesRead;
				case FlexCel.Core.TChartTrendlineType.Logarithmic: return PersonForXml.TargetPos;
				case FlexCel.Core.TChartTrendlineType.MovingAverage: return PersonForXml.Declined;
				case FlexCel.Core.TChartTrendlineType.Polynomial: return PersonForXml.MapCount;
				case FlexCel.Core.TChartTrendlineType.Power: return PersonForXml.RequireSuccess;
				// Reports a value outside the six mapped types the same way TestRgb does, with
				// TotalBytesRead as the fallback.
				default: FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidValue, "trendlineType", (int)IsResolved, "TChartTrendlineType.Exponential", "TChartTrendlineType.Power"); return PersonForXml.TotalBytesRead;
			}
		}
		#endregion
	}
}
