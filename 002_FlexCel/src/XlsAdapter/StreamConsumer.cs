/*
 * Bundles settings for one object with two optional SourceRecorder members, Retryex and LogsCmd.
 * ClearOrderBy builds a copy: plain fields are assigned, each recorder comes from its own
 * SetupFixtures, the properties object is cloned and RecoverField goes through
 * OneExtension.ToNumber. Most other methods hand their arguments unchanged to each recorder that
 * is not null, Retryex first and then LogsCmd, so a missing recorder is skipped. Rewrite reports
 * true if either recorder's GetLastLine does.
 */
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
    internal class StreamConsumer
    {
        internal FloorFunction StateEquals;
        internal FakeTimer CommandGet;
        internal ChromeManager Prelude = ChromeManager.DetailColumn;
        internal bool DeleteQuery;
        internal SourceRecorder Retryex;
        internal SourceRecorder LogsCmd;
        internal double ThreadAgnostic;
        internal TObjectProperties MotionTimer;
        public OneExtension RecoverField;


        internal StreamConsumer ClearOrderBy()
        {
            var Result = new StreamConsumer();

            // StateEquals and CommandGet are copied by plain assignment, with no copy method
            // called on them.
            Result.StateEquals = StateEquals;
            Result.CommandGet = CommandGet;
            Result.Prelude = Prelude;
            Result.DeleteQuery = DeleteQuery;
            // A null recorder stays null in the copy rather than being created.
            if (Retryex != null) Result.Retryex = Retryex.SetupFixtures();
            if (LogsCmd != null) Result.LogsCmd = LogsCmd.SetupFixtures();
            Result.ThreadAgnostic = ThreadAgnostic;
            if (MotionTimer != null) Result.MotionTimer = (TObjectProperties)MotionTimer.Clone();
            // Unlike the recorders, there is no null check here; the static ToNumber receives
            // RecoverField as it is.
            Result.RecoverField = OneExtension.ToNumber(RecoverField);

            return Result;
        }

        internal void KeyDown1(Assumes TestAnswers)
        {
            // Passed by ref, so SetLineLength can replace the RecoverField reference itself, not
            // only change the object it points to.
            OneExtension.SetLineLength(ref RecoverField, TestAnswers);
        }


        internal void TestVersion(TXlsCellRange CanPage, int Oridinal, int IsAssembly, OperatorCast RunCommandFunc)
        {
            if (Retryex != null) Retryex.OptionsAsync(CanPage, Oridinal, IsAssembly, RunCommandFunc);
            if (LogsCmd != null) LogsCmd.OptionsAsync(CanPage, Oridinal, IsAssembly, RunCommandFunc);
       }

        internal void BuildCommit(TXlsCellRange PrivateData, int TestDatabase, int BirthYear, OperatorCast Invoked)
        {
            if (Retryex != null) Retryex.IsCapped(PrivateData, TestDatabase, BirthYear, Invoked);
            if (LogsCmd != null) LogsCmd.IsCapped(PrivateData, TestDatabase, BirthYear, Invoked);
        }

        internal void ExecuteHooks(string ImportAction, string MaximumItems)
        {
            if (Retryex != null) Retryex.ClearInternal(ImportAction, MaximumItems);
            if (LogsCmd != null) LogsCmd.ClearInternal(ImportAction, MaximumItems);
        }

        internal void CleanName(OperatorCast ColorReference)
        {
			if (Retryex != null) Retryex.ResetEnum(ColorReference);
			if (LogsCmd != null) LogsCmd.ResetEnum(ColorReference);
		}

        internal void ListBranches()
        {
            if (Retryex != null) Retryex.SetTags();
            if (LogsCmd != null) LogsCmd.SetTags();
        }

        internal void AddToSetEach(int NumberMoved, int Inches, OperatorCast IsGroupJoin)
        {
            if (Retryex != null) Retryex.RotateImage180(NumberMoved, Inches, IsGroupJoin);
            if (LogsCmd != null) LogsCmd.RotateImage180(NumberMoved, Inches, IsGroupJoin);
        }

        internal bool Rewrite()
        {
            // Short-circuits: if Retryex returns true, LogsCmd.GetLastLine is never called; with
            // both recorders null the result is false.
            if (Retryex != null && Retryex.GetLastLine()) return true;
            if (LogsCmd != null && LogsCmd.GetLastLine()) return true;

            return false;
        }

    }
}
