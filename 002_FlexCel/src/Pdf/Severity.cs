/*
 * Maps int keys to int values. EndNode also records each value with its FakeLogger in
 * XOffsetBasis.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class Severity
	{
		internal Dictionary<int, int> PaymentDaoMock = new Dictionary<int, int>();
		internal IsEvent XOffsetBasis = new IsEvent();

		/// <summary>
		/// Inverts the map so each value becomes an index into the result. The values must be
		/// exactly 0..Count-1; for example, {7:0, 3:1} gives [7, 3].
		/// </summary>
		internal int[] CheckTimeout()
		{
			int[] ret = new int[PaymentDaoMock.Count];
			foreach (int i in PaymentDaoMock.Keys)
			{
				ret[PaymentDaoMock[i]] = i;
			}
			return ret;
		}

		internal bool TestTwoSymbols(int Relation)
		{
			return PaymentDaoMock.ContainsKey(Relation);
		}

		public int Handle
		{
			get {return PaymentDaoMock.Count;}
		}

		internal bool GetRoomType(int QueueLimit, out int AddAnnotations)
		{
			return PaymentDaoMock.TryGetValue(QueueLimit, out AddAnnotations);
		}

		/// <summary>
		/// Dictionary.Add throws on a duplicate key.
		/// </summary>
		internal void TestConcat(int AnimalProperty, int AdminDistrict2) {PaymentDaoMock.Add(AnimalProperty, AdminDistrict2);}
		internal void EndNode(int IsSubClass, int MinifyOutput, FakeLogger FooBar)
		{
			this.TestConcat(IsSubClass, MinifyOutput);
			XOffsetBasis.InternalCreate(MinifyOutput, FooBar);
		}

		/// <summary>
		/// Returns the largest key, or 0 when the map is empty or no key is positive.
		/// </summary>
		internal int Test3655Case3()
		{
			int ret = 0;
			foreach (int i in PaymentDaoMock.Keys)
			{
				if (i > ret)
					ret = i;
			}

			return ret;
		}

		/// <summary>
		/// Keys are added in dictionary enumeration order, cast to UInt32.
		/// </summary>
		internal void InsertText(ActionCall HoistedThis)
		{
			foreach (int i in PaymentDaoMock.Keys)
			{
				HoistedThis.Add((UInt32)i);
			}
		}
	}
}
