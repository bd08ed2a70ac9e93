namespace FlexCel.Core
{
	internal class DoubleConstant: ActionOption
	{
		internal DoubleConstant(int ptgPos, LoggerCacheKey wwAnotherThing, GtkExtensions wwNewListName)
			: base(ptgPos, wwAnotherThing, wwNewListName, 0, true, false)
		{
		}

		/// <summary>
		/// Passes EncodeMethod.SchemaChngd and true to BindBlob; this mode value is the only
		/// difference from MvxSingleton.
		/// </summary>
		internal override object ReadUInt16(CommandScript wwChrome, LeafMethodList wwDirectionToken, DataReportBase wwCompensateId, PintaCore wwActiveDocument, Manifest wwSendEmail)
		{
			return BindBlob(wwChrome, wwDirectionToken, EncodeMethod.SchemaChngd, wwActiveDocument, wwSendEmail, true);
		}
	}
}
