/*
 * Base type that holds an optional ModuleWriter in LabelWidth and an InputMessage in TheContainer,
 * and forwards range, name and tick calls to the writer. Every forwarding method does nothing when
 * LabelWidth is null, so a subclass may leave it unset. DocumentQuery fills another instance with
 * a fresh writer from ToBase64String and a container from InputMessage.TestDecimal.
 */
using FlexCel.Core;
using FlexCel.Render;

#pragma warning disable 1591

namespace FlexCel.XlsAdapter
{
	internal abstract class BigDecimalOps
	{
		internal ModuleWriter LabelWidth;

		public InputMessage TheContainer;
		internal abstract BigDecimalOps PeekMessage();

		/// <summary>
		/// When this instance has no writer, InMemory keeps whatever LabelWidth it already had, but
		/// TheContainer is always overwritten.
		/// </summary>
		internal void DocumentQuery(BigDecimalOps InMemory)
		{
			if (this.LabelWidth != null) InMemory.LabelWidth = LabelWidth.ToBase64String();
			InMemory.TheContainer = InputMessage.TestDecimal(TheContainer);
		}

		internal void GetInputQueue(WhereChildA Counter2)
		{
			InputMessage.AddStatement(ref TheContainer, Counter2 );
		}

		internal void SetToken(TXlsCellRange DivisibleBy, int AllEndpoints, int ExtraParam, CoreTick SerializedData)
		{
			if (LabelWidth != null) LabelWidth.StoreResult(DivisibleBy, AllEndpoints, ExtraParam, SerializedData);
		}

		internal void Explain(TXlsCellRange CompareToValue, int CultureName, int MsDateUtc, CoreTick Repeatinterval)
		{
			if (LabelWidth != null) LabelWidth.CreateDeco(CompareToValue, CultureName, MsDateUtc, Repeatinterval);
		}

		internal void TransferToCall(string GrandChildInt, string SmtpPort)
		{
			if (LabelWidth != null) LabelWidth.ReadX64Image(GrandChildInt, SmtpPort);
		}

		internal void ReaderSkip(CoreTick Counter7)
		{
			if (LabelWidth != null) LabelWidth.CreateNullable(Counter7);
		}

		internal void LayerPush()
		{
			if (LabelWidth != null) LabelWidth.OperName();
		}

		internal void GetBlobRequest(int CurrentChar, int Markdown, CoreTick Standalone)
		{
			if (this.LabelWidth != null) this.LabelWidth.TestBuildInfo(CurrentChar, Markdown, Standalone);
		}

		internal bool AssignRenderer()
		{
			// Gives false when there is no writer; otherwise it gives the writer's CharNoCast
			// result.
			if (this.LabelWidth != null && LabelWidth.CharNoCast()) return true;
			return false;
		}
	}
}
