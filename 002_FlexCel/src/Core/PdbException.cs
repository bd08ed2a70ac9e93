using System;

namespace FlexCel.Core
{
	internal sealed class PdbException : BooksService
	{
		internal PdbException(int IsReadonly, MouseLLHook AuthorCountry, ThreadScope Patterns): base(IsReadonly, AuthorCountry, Patterns)
		{
		}

		/// <summary>
		/// Truncates x toward zero, where b defaults to 0.
		/// </summary>
		internal override object ConsoleOutTest(BsonTypeMapper CancelDelegate, SimpleList ScanInterval, TypeConverter IncludeNdc, ModelDto3 DirectionToken, Migration RootElement)
		{
			double b = 0;
			if (FakeControl > 1)
			{
				var ao = CancelDelegate.OnKeyInputEnd(ScanInterval, DirectionToken, RootElement);
				if (ao is TFlxFormulaErrorValue) return ao;
				if (!StatusCode.CompoundTest(ao, out b, ScanInterval.CurrentName))
					return TFlxFormulaErrorValue.ErrValue;
			}
			var ax = CancelDelegate.OnKeyInputEnd(ScanInterval, DirectionToken, RootElement);
			if (ax is TFlxFormulaErrorValue) return ax;
			double x;
			if (!StatusCode.CompoundTest(ax, out x, ScanInterval.CurrentName))
				return TFlxFormulaErrorValue.ErrValue;

			decimal digits = StatusCode.Select(b);

			// With a zero factor this drops the fraction, so -2.7 gives -2.
			if (digits == 0) return Math.Floor(Math.Abs(x))*Math.Sign(x);
			// The work is done on the absolute value in decimal and the sign is restored
			// afterwards, so truncation always goes toward zero.
			return (double)(Decimal.Floor((decimal)Math.Abs(x)*digits)/digits)*Math.Sign(x);
		}
	}
}
