/*
 * Holds a property value captured when the tag is built and returns it for every cell. Carriage
 * returns in strings become spaces, so "a\r\nb" is stored as "a \nb".
 */
using System;
using System.Data.Common;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class TPropertyValue: TFormatDictionaries
	{
        internal  object ConstValue;


		internal TPropertyValue(string Value, TOneCellValue Data, object PropValue, int Index): base(Value, TValueType.Property, Index)
		{
			object result = PropValue;
			string s = result as string;
			if (s != null && s.IndexOf('\r') >= 0) result = s.Replace('\r', ' ');
			this.ConstValue = result;
		}

		protected override void Described(int Row, int Col, int RowOffset, int ColOffset, SingletonCache Result)
		{
			Result.ShouldHandle = this.ConstValue;
			Result.Allocation = FnDo13;
		}
	}
}
