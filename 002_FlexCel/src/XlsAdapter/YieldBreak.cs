/*
 * Abstract base that declares seven operations for subclasses to implement and holds no state or
 * behavior of its own.
 */
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.XlsAdapter
{
	internal abstract class YieldBreak
	{
		/// <summary>
		/// Protected, so only subclasses can create instances.
		/// </summary>
		protected YieldBreak()
		{
		}

		internal abstract void RegisterFrame(TObjectProperties Myself);
		internal abstract FlexCel.Core.TParsedTokenKind AlterSettings();
		internal abstract void DwordDiv(MixFunction PropertyMapped, bool Protection);
		internal abstract MvxFileStore WriteAsync();
		internal abstract void NewDocument(MetadataSystem IsReadyForSend, int ListenPort, string NotBetween, Twitter ContentMD5);
		internal abstract void NameParameter(TTableTotalsFunction FillText);
		internal abstract void ShiftOverwrite(NodeList SelectedNodes, int BirthYear);
	}
}
