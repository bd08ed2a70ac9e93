/*
 * A table with no columns whose only payload is the integer given to the constructor. CreateState
 * ignores its name, links and split arguments and hands that integer with this table to KeyType.
 * Every column lookup, whether by name, index or caption, throws an invalid-column error, so the
 * trailing return values are never reached.
 */
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class CountComparer: VirtualDataTable
	{
		/// <summary>
		/// Passed unchanged to each new KeyType state.
		/// </summary>
		internal int Rsclean;

		public CountComparer(string RequestFormat, VirtualDataTable RenderThreads, int ReadState): base(RequestFormat, RenderThreads)
		{
			Rsclean = ReadState;
		}

		public override VirtualDataTableState CreateState(string SomeBoolean, TMasterDetailLink[] Pooled, TSplitLink BinaryValue)
		{
			return new KeyType(this, Rsclean);
		}

		public override CultureInfo Locale
		{
			get {return CultureInfo.CurrentCulture;}
		}

		public override int ColumnCount
		{
			get { return 0; }
		}

		public override int GetColumn(string RuntimeValue)
		{
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, RuntimeValue);
			return 0;
		}

		public override string GetColumnName(int LastExtentSize)
		{
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, LastExtentSize);
			return string.Empty;
		}

		public override string GetColumnCaption(int DoubleN)
		{
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, DoubleN);
			return string.Empty;
		}


	}
}
