/*
 * An immutable token carrying a name string and a flag. Evaluating it yields the name itself,
 * TestNoLock makes an equal copy, and two tokens are equal only when both fields match.
 */
namespace FlexCel.Core
{
	internal sealed class ObjChain1: TParsedToken
	{
		private readonly string StartLocation;
		private readonly bool UsernameTarget;

		#region Constructors
		internal ObjChain1(string IconFile, bool Confidence):base(0)
		{
			StartLocation = IconFile;
			UsernameTarget = Confidence;
		}
		#endregion

		internal string Processes {get {return StartLocation;}}
		internal bool TextBrush{get{return UsernameTarget;}}

		internal override object Evaluate(TParsedTokenList AutoHideDelay, TFormulaCellContext SendQueueSize, TRangeAggregator Threshold, TEvalState Keyword, TEvaluationId IsFolded)
		{
			return StartLocation;
		}

		internal override bool GetCursorPos(TParsedToken SomeSource)
		{
			if (!base.GetCursorPos(SomeSource)) return false;
			ObjChain1 ToStore = SomeSource as ObjChain1;
			if (ToStore == null) return false;
			return ToStore.Processes == Processes && ToStore.TextBrush == TextBrush;
		}

		internal override TParsedTokenKind TokenKind {get {return TParsedTokenKind.FlushCount;}}
		internal override TParsedTokenKind CommandNames {get {return TParsedTokenKind.Ldelema;}}
		internal override TParsedTokenKind CacheManager {get {return TParsedTokenKind.Ldelema;}}

		internal override TParsedToken TestNoLock()
		{
			return new ObjChain1(Processes, TextBrush);
		}

		/// <summary>
		/// When Evaluating is true the name gets a prefix: _xlop. if TextBrush is set, else _xlpm.
		/// Otherwise a flagged name is wrapped in brackets only when HasConstraints is also set.
		/// </summary>
		public string ParseTimeSpan(bool Evaluating, bool HasConstraints)
		{
			if (Evaluating)
			{
				if (TextBrush) return "_xlop." + Processes; else return "_xlpm." + Processes;
			}

			// For name X: TextBrush and HasConstraints both true give [X]; with either one false
			// the result is X.
			if (TextBrush & HasConstraints) return "[" + Processes + "]";
			return Processes;
		}
	}
}
