using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class ServerThread : _default
	{
		private ServerThread() : base(1)
		{
		}

		internal override LoggerCacheKey DummyProp
		{
			get
			{
				return LoggerCacheKey.GenericTypes;
			}
		}

		/// <summary>
		/// Pass-through with one argument: the operand is evaluated in the caller's mode and its
		/// value is returned as is.
		/// </summary>
		internal override object ReadUInt16(CommandScript evaluator, LeafMethodList context, DataReportBase mode, PintaCore calcState, Manifest calcStack)
		{
			return evaluator.GetMode(context, mode, calcState, calcStack);
		}

		/// <summary>
		/// Resolves the single operand to a reference instead of a value, again without changing
		/// it.
		/// </summary>
		internal override object QuotedString(CommandScript evaluator, LeafMethodList context, PintaCore calcState, Manifest calcStack)
		{
			return evaluator.ResetLastError(context, calcState, calcStack);
		}

		internal static readonly ServerThread WordList = new ServerThread();
	}
}
