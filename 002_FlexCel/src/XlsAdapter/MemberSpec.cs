/*
 * Holds an XshdRegexType value and a link to another MemberSpec, so instances can form a chain.
 */
using System;
using FlexCel.Core;
using WorkIterator = System.Func<FlexCel.Core.ExcelFile, FlexCel.XlsAdapter.MemberSpec, int, FlexCel.XlsAdapter.MemberSpec>;
namespace FlexCel.XlsAdapter
{
	internal class MemberSpec
	{
		public XshdRegexType Transport;
		public MemberSpec CurveR;
	}
}
