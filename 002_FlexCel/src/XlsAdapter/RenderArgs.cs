/*
 * Defines four small holders, each with a method that returns a duplicate of itself. EffectHelper
 * and ToolEventArgs copy their fields one by one and rebind their TCodeNameRecord through
 * DelayBind when given a RoundFixture. ServiceHelper and ObjectId pass the new instance to an
 * inherited helper, copy their single double, and return the copy from the NDCTest override.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class EffectHelper
	{
        internal TChartMarkerType InnerList;
        internal int RandomPart;
        internal TObjectProperties LoopContinue;
        public TCodeNameRecord AtLineStart;

        internal EffectHelper AddHorzJoin()
        {
            EffectHelper RS = new EffectHelper();
            // AvailablePorts is declared at the end of the class with a default of true, and it is
            // copied like the other value fields. Only LoopContinue needs a null check before
            // Clone.
            RS.AvailablePorts = AvailablePorts;
            RS.InnerList = InnerList;
            RS.RandomPart = RandomPart;
            if (LoopContinue != null) RS.LoopContinue = (TObjectProperties)LoopContinue.Clone();
            RS.AtLineStart = TCodeNameRecord.TryGetOneValue(AtLineStart);
            return RS;
        }

		internal void IsOverridden(RoundFixture CreatingStream)
		{
			TCodeNameRecord.DelayBind(ref AtLineStart, CreatingStream);
		}

        internal bool AvailablePorts = true;
    }

    internal class ToolEventArgs
    {
        internal EmailLU HscalespinBlue;
        internal double ToDoTask;
        internal ACCESS_MASK PROTECTED;
        public TCodeNameRecord ScoreProperty;
        internal ToolEventArgs FailConversion()
        {
            ToolEventArgs RS = new ToolEventArgs();
            RS.HscalespinBlue = HscalespinBlue;
            RS.ToDoTask = ToDoTask;
            // PROTECTED is copied through InferInPhases only when set; otherwise the duplicate
            // keeps null.
            if (PROTECTED != null) RS.PROTECTED = PROTECTED.InferInPhases();
			RS.ScoreProperty = TCodeNameRecord.TryGetOneValue(ScoreProperty);
            return RS;
        }

		internal void CreateAnswer(RoundFixture IsSslRequired)
		{
			TCodeNameRecord.DelayBind(ref ScoreProperty, IsSslRequired);
		}
    }

    internal class ServiceHelper : FlexCel.Core.BitAccess
    {
        public ServiceHelper AskForDate()
        {
            ServiceHelper RS = new ServiceHelper();
            PeekChar(RS);
            RS.ReferenceRegex = ReferenceRegex;
            return RS;
        }

        public override CommentBug NDCTest() 
        {return AskForDate();}

        /// <summary>
        /// New instances start at 1.5, and AskForDate copies the current value, so a changed value
        /// carries over.
        /// </summary>
        internal double ReferenceRegex = 1.5;
    }

    internal class ObjectId : OrderResponses
    {
        public ObjectId Prefers()
        {
            ObjectId RS = new ObjectId();
            TestManyPoints(RS);
            RS.FlagOff = FlagOff;
            return RS;
        }

        public override CommentBug NDCTest() 
        {return Prefers();}

        /// <summary>
        /// Same 1.5 default as ReferenceRegex, and Prefers carries it over.
        /// </summary>
        internal double FlagOff = 1.5;
    }
}
