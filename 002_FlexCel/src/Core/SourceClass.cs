/*
 * Wraps a stack of strings, exposing its depth, a depth check, push, pop and peek; BuildTag is
 * virtual so it can be overridden.
 */
using System.Collections.Generic;

namespace FlexCel.Core
{
	#pragma warning disable 1591

	#region StackClass
	internal class SourceClass
	{
        public SourceClass()
        {
            ShowFullPaths = new Stack<string>();
        }

        public int EncodeMessage => ShowFullPaths.Count;

        /// <summary>
        /// For example, a depth of 3 and an argument of 3 give true.
        /// </summary>
        public bool GetBlock(int nSpellCheck) => ShowFullPaths.Count >= nSpellCheck;

        public virtual void BuildTag(string s) => ShowFullPaths.Push(s);

        public string PauseJob() => ShowFullPaths.Pop();

        public string OnBeginRequest() => ShowFullPaths.Peek();

        private readonly Stack<string> ShowFullPaths;
    }
	#endregion StackClass
	#pragma warning restore 1591
}
