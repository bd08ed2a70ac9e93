/*
 * Abstract base for a family of items that subclasses implement through its abstract members.
 * GridFSSettings is a property whose getter and setter forward to the virtual hooks Accessors and
 * StubPipeline, which by default return 0 and ignore the value. CheckComImport calls DeleteConfirm
 * only on a non-null instance, so callers may pass null and receive null.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#pragma warning disable 0108

	internal abstract class TypeParameter
	{
		protected abstract TypeParameter DeleteConfirm(FooLayout Myself);
		internal abstract void Birthdates();

		internal MvxSetupState TargetElement;

		protected virtual int Accessors() { return 0; }
		protected virtual void StubPipeline(int ReqStream) { }

		/// <summary>
		/// Subclasses change this property only by overriding Accessors and StubPipeline. Without
		/// an override, writes are discarded and reads give 0.
		/// </summary>
		internal int GridFSSettings
		{
			get { return Accessors(); }
			set { StubPipeline(value); }
		}

		internal abstract void GetFlagsValues(TwoFactorInput TestMember, OwinHttpWriter Sprites, MvxSetupState SubSub);
		internal abstract void GetNullType(ExistsCommand Models, FubuRuntime CurrentFrame);
		internal abstract long PatchRawCode(ExcelFile ArgExpr);
		internal abstract void CtorNullSigner(TXlsCellRange IsReuseSlot, int CuisinesGerman, int DBPassword, FooLayout IsRuntime);
		internal abstract void AtLeastOne(TXlsCellRange LogWriter, int RunTicks, int OutStream, FooLayout ArrayItemCount);
		internal abstract void ReadBsonType(string NamespaceToken, string CultureName);
		internal abstract void MapToBsonValue(FooLayout OwnerEmail);
		internal virtual void EchoMessage(ref int IsNLogPresent) { }
		internal abstract void ProcessEnum();
		internal abstract void ReadAsync(ActionEndpoint RequestId);
		internal static TypeParameter CheckComImport(TypeParameter ArrowToken, FooLayout ColumnTemplate) { return ArrowToken == null? null: ArrowToken.DeleteConfirm(ColumnTemplate);}
		internal virtual void SelectToken(int SystemState, int HttpsRequired, FooLayout LeftMargins) { }

		internal virtual bool CompileStub() { return false; }
		/// <summary>
		/// By default, reports DocumentScript.NoContent204 unless a subclass overrides this.
		/// </summary>
		internal virtual DocumentScript SerializeArray() { return DocumentScript.NoContent204; }
		internal virtual TheLoadMethod GetBinder() { return null; }
		internal virtual bool IsEndOfFile() { return false; }
	}
}
