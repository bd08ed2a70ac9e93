/*
 * A TFChunkWriter that carries one MainForm and exposes it through CleanShutdown. GetAppDomain
 * puts a new MainForm into this same instance and returns it, rather than creating a new writer.
 * UpdateOffsets never computes a value: it reports FormulaTooComplex and yields ErrNA.
 */
namespace FlexCel.Core
{
	internal sealed class QuartzServer : TFChunkWriter
	{
		#region Variables
		private MainForm ControlType;
		#endregion

        internal QuartzServer(int previousRecord, MainForm page)
			: base(previousRecord)
		{
			ControlType = page;
        }

        internal override MainForm CleanShutdown
		{
			get
			{
				return ControlType;
			}
		}

        internal override TFChunkWriter GetAppDomain(MainForm page, ParameterData annotation)
		{
			ControlType = page;
			return this;
		}

        internal override object UpdateOffsets(QueryMessage obj, Nominator cs, SassServices access, WritePrepares continuation, MessageHeader cstore)
        {
            cs.StepRange(TUnsupportedFormulaErrorType.FormulaTooComplex, string.Empty);
			return TFlxFormulaErrorValue.ErrNA;
		}

        internal override bool VisitParameter(TFChunkWriter f)
        {
            if (!base.VisitParameter(f)) return false;
            QuartzServer other = f as QuartzServer;
            if (other == null) return false;
            // Two writers match only if the base check passes, the other is also a QuartzServer,
            // their WriteHandlers are equal and their ControlType values are equal under ==.
            return other.WriteHandlers == WriteHandlers 
                && ControlType == other.ControlType;
		}
	}
}
