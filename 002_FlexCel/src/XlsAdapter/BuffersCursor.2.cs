/*
 * Forwards work across a two-level collection: BuffersCursor keeps a list of MockVimBuffer items,
 * and each item keeps its own list of script children. Each forwarding method on the cursor calls
 * the matching method on every non-null item, which then calls the mapped method on every non-null
 * child. Each item also keeps an optional attribute array, filled by ErrorMsg and written out by
 * UpdateAnchors together with its children. Deep copies go through GuessHintType, then IsElseIf,
 * then the subclass factory CompareField.
 */
using System.Collections.Generic;
using System.Linq;

namespace FlexCel.XlsAdapter
{
	#region BuffersCursor

	internal class BuffersCursor<K, T>
		where K : CompiledScript
		where T : MockVimBuffer<K>
	{
		/// <summary>
		/// Backing list, exposed as the same instance through TooltipText, so items added through
		/// that property are the ones the forwarding loops visit.
		/// </summary>
		private readonly List<T> TfEofPosition;

		/// <summary> Creates a new BuffersCursor </summary>
		internal BuffersCursor()
		{
			TfEofPosition = new List<T>();
		}
			internal List<T> TooltipText	{	get { return TfEofPosition; } }

		/// <summary>
		/// Passes the range and counts to ConvertTo on each non-null item, which passes them on to
		/// StoreCalendar on each of that item's non-null children.
		/// </summary>
		internal void GetOwner(FlexCel.Core.TXlsCellRange UseXmlEncoding, int UpdateDelay, int Occupied, TConditionalFormatList CurrentPC)
		{
			for (int i = 0; i < TooltipText.Count; i++)
			{
				T VimBuffer = TooltipText[i];
				if (VimBuffer != null) VimBuffer.ConvertTo(UseXmlEncoding, UpdateDelay, Occupied, CurrentPC);
			}
		}

		internal void WhenAnyDynamic(FlexCel.Core.TXlsCellRange RawValues, int IsLcid, int LastResult, TConditionalFormatList IncludeOutput)
		{
			for (int i = 0; i < TooltipText.Count; i++)
			{
				T VimBuffer = TooltipText[i];
				if (VimBuffer != null) VimBuffer.IsInline(RawValues, IsLcid, LastResult, IncludeOutput);
			}
		}

		internal void WriteZero(string IsExpando, string ReadCallCount)
		{
			for (int i = 0; i < TooltipText.Count; i++)
			{
				T VimBuffer = TooltipText[i];
				if (VimBuffer != null) VimBuffer.ModelDirective(IsExpando, ReadCallCount);
			}
		}

		/// <summary>
		/// Appends deep copies to the target list, which is not cleared first. Null items
		/// are copied as null.
		/// </summary>
		internal virtual void GuessHintType(BuffersCursor<K, T> DataType, TConditionalFormatList RewriteHtml)
		{
			for (int i = 0; i < TfEofPosition.Count; i++)
			{
				// The cast to T only succeeds if the subclass's CompareField returns an instance
				// of the same concrete type as the item being copied.
				DataType.TfEofPosition.Add(TfEofPosition[i] == null ? default(T) : (T)TfEofPosition[i].IsElseIf(RewriteHtml));
			}
		}

		internal void WriteUserEvent(int Param1, int IsLast, UnixUtils PresetValues)
		{
			for (int i = 0; i < TooltipText.Count; i++)
			{
				T VimBuffer = TooltipText[i];
				if (VimBuffer != null) VimBuffer.OnContinue(Param1, IsLast, PresetValues);
			}
		}
	}
	#endregion

	#region MockVimBuffer
	internal abstract class MockVimBuffer<T> where T : CompiledScript
	{
		/// <summary>
		/// Stays null until ErrorMsg runs, and UpdateAnchors writes nothing while it is null.
		/// </summary>
		private SparkleBackend[] BaseClassMap;

		protected List<T> TokenScope;

		/// <summary>
		/// Written as the value of any "cacheId" attribute in place of the stored value.
		/// </summary>
		internal abstract long Stylesheet
		{ get; }

		/// <summary>
		/// Factory for an empty instance of the concrete subclass, which IsElseIf fills with the
		/// copied children and attributes.
		/// </summary>
		internal abstract MockVimBuffer<T> CompareField();

		protected MockVimBuffer()
		{
			TokenScope = new List<T>();
		}


		/// <summary>
		/// Builds the attribute list from the source's attributes, leaving out those whose Request
		/// is id, invalid, refreshOnLoad or upgradeOnRefresh; with IsWindows an invalid="true"
		/// entry goes first. Example: source attributes id, name and invalid with IsWindows true
		/// are stored as invalid (true) and then name.
		/// </summary>
		protected void ErrorMsg(SecureData IsAbsoluteUri, bool IsWindows)
		{
			List<SparkleBackend> IsValidBooleanValue = new List<SparkleBackend>();
			if (IsWindows) IsValidBooleanValue.Add(new SparkleBackend(string.Empty, "invalid", "true", string.Empty));

			foreach (SparkleBackend c in IsAbsoluteUri.IsBetterMatch())
				if (c.Request != "id" && c.Request != "invalid" && c.Request != "refreshOnLoad" && c.Request != "upgradeOnRefresh")
					IsValidBooleanValue.Add(c);
			
			BaseClassMap = IsValidBooleanValue.ToArray();
		}

		internal void UpdateAnchors(ModuleRefProps ExecutablePath, string AdditionalKeys, bool DefaultCreator)
		{
			// Returning before RedrawAll means no call at all reaches ExecutablePath for an item
			// that never had attributes set.
			if (BaseClassMap == null) return;

			ExecutablePath.RedrawAll(AdditionalKeys, true);
			foreach (SparkleBackend c in BaseClassMap)
			{
				// Attributes whose namespace is the standard XML namespace-declaration URI are
				// skipped and not written.
				if (c.PrintStats == "http://www.w3.org/2000/xmlns/") continue;
				if (c.Request == "cacheId") ExecutablePath.ResetLastError("cacheId", Stylesheet);
				else ExecutablePath.EnumModuleRefs(c.NumLineNumbers, c.PrintStats, c.Request, c.UpdateUrl);
			}

			// The two flags dropped in ErrorMsg are written back, always as true, only when
			// DefaultCreator is set.
			if (DefaultCreator)
			{
				ExecutablePath.InitEntities("refreshOnLoad", true);
				ExecutablePath.InitEntities("upgradeOnRefresh", true);
			}

			// Children are written after every attribute, and OnNormalize is the last call made on
			// ExecutablePath.
			foreach (T ScriptElement in TokenScope) ScriptElement.RequestDone(ExecutablePath);
			ExecutablePath.OnNormalize();
		}

		internal void ConvertTo(FlexCel.Core.TXlsCellRange SupportedTypes, int ServicePath, int TenantType, TConditionalFormatList ExpiresColumn)
		{
			for (int i = 0; i < TokenScope.Count; i++)
			{
				T VimBuffer = TokenScope[i];
				if (VimBuffer != null) VimBuffer.StoreCalendar(SupportedTypes, ServicePath, TenantType, ExpiresColumn);
			}
		}

		internal void IsInline(FlexCel.Core.TXlsCellRange Cusine, int MsDateUtc, int AThing, TConditionalFormatList Renderer)
		{
			for (int i = 0; i < TokenScope.Count; i++)
			{
				T VimBuffer = TokenScope[i];
				if (VimBuffer != null) VimBuffer.LogOff(Cusine, MsDateUtc, AThing, Renderer);
			}
		}

		internal void ModelDirective(string BagType, string IsPublished)
		{
			for (int i = 0; i < TokenScope.Count; i++)
			{
				T VimBuffer = TokenScope[i];
				if (VimBuffer != null) VimBuffer.NoCache(BagType, IsPublished);
			}
		}

		internal void OnContinue(int MethodHandle, int PageEnumerator, UnixUtils StoreColor)
		{
			for (int i = 0; i < TokenScope.Count; i++)
			{
				T VimBuffer = TokenScope[i];
				if (VimBuffer != null) VimBuffer.SetWindowPos(MethodHandle, PageEnumerator, StoreColor);
			}
		}

		/// <summary>
		/// Unlike GuessHintType, which keeps null items as null, this copy drops null children. The
		/// attribute array is rebuilt as a new array, so later slot assignments in one copy do not
		/// show in the other.
		/// </summary>
		internal virtual MockVimBuffer<T> IsElseIf(TConditionalFormatList ShouldValidate)
		{
			MockVimBuffer<T> Result = CompareField();
			for (int i = 0; i < TokenScope.Count; i++)
			{
				T VimBuffer = TokenScope[i];
				if (VimBuffer != null) Result.TokenScope.Add((T)OrderDtoString.WithDefault(VimBuffer, ShouldValidate));
			}
			if (BaseClassMap != null)
			{
				Result.BaseClassMap =  new SparkleBackend[BaseClassMap.Length];
				for (int i = 0; i < BaseClassMap.Length; i++) Result.BaseClassMap[i] = BaseClassMap[i];
			}
			return Result;
		}

	}
	#endregion
}
