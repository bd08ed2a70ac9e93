/*
 * Ordered, append-only collection of FakeConsumer values. MatchReference adds at the end, the
 * indexer reads by position, and IsConstructor returns the count, so valid indexes run from 0 to
 * IsConstructor - 1.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class CountDownLatch
	{
		private List<FakeConsumer> HasRootClass;

		internal CountDownLatch()
		{
			HasRootClass = new List<FakeConsumer>();
		}

		public void MatchReference(FakeConsumer Actual)
		{
			HasRootClass.Add(Actual);
		}

        public FakeConsumer this[int Summary] { get { return HasRootClass[Summary]; } }

        public int IsConstructor { get { return HasRootClass.Count; } }
	}
}
