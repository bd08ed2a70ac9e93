/*
 * Holds one quad tree root of rectangles, replaced as inserts grow it, and forwards cell lookups
 * and range visits to it; while empty these return null or do nothing.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region Index

	internal class GatherVisitor<T>
		 where T:FakeReadIndex
	{
		private MongoFixture<T> Root;

		public void AskToCancel(T Obj)
		{
			if (Root == null)
				Root = new MongoFixture<T>(Obj);
			else
				Root = Root.InitClass(Obj);
		}

        public List<T> ReadModules(int Col, int Row, out FakeReadIndex Bounds)
		{
			if (Root == null) { Bounds = null; return null;}
            return Root.StripXriScheme(Col, Row, out Bounds);
		}


		internal void Given1()
		{
			Root = null;
		}

        internal void TestFormatJ(int Col1, int Row1, int Col2, int Row2, bool Flag, Action<T> Visitor)
		{
			if (Root == null) return;
            Root.GetBody(Col1, Row1, Col2, Row2, Flag, Visitor);
		}
	}
	#endregion


}
