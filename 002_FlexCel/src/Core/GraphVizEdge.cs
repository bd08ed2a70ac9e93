/*
 * Holds small data types that are copied and carried between objects. GraphVizEdge and
 * DateTimeParser clone through the virtual AddWidget. SetRemove forms a tree that AtomHeadOfWord
 * copies deeply. ConfigLog keeps a set of values whose CreateMono gives an independent copy of its
 * flag array. CompletionList writes its stored values onto a TObjectProperties.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
	#region Types
	internal class GraphVizEdge
	{
		internal string EmptyEdit;
		internal FileTable PowerSaver;

		/// <summary>
		/// MemberwiseClone makes a shallow copy, so EmptyEdit and PowerSaver are shared with the
		/// clone.
		/// </summary>
		internal virtual GraphVizEdge AddWidget()
		{
			return (GraphVizEdge)MemberwiseClone();
		}
	}

	internal class DateTimeParser : GraphVizEdge
	{
		internal SetRemove Trailer;

		internal DateTimeParser(SetRemove CurrentTool)
		{
			Trailer = CurrentTool;
		}

		internal override GraphVizEdge AddWidget()
		{
			// The base call returns a DateTimeParser because MemberwiseClone keeps the runtime
			// type.
			DateTimeParser ts = (DateTimeParser)base.AddWidget();

			// Trailer is replaced by a deep copy so the clone's tree does not share nodes with the
			// source.
			if (Trailer != null) ts.Trailer = Trailer.AtomHeadOfWord();
			return ts;
		}
	}

	internal class SortBy
	{
		public TCellAddress ListenPrefixes;
		public TRichString Events;
		public string MessageLength;

		public SortBy(TCellAddress IdCodeKey, TRichString Callstack, string NotBetween)
		{
			this.ListenPrefixes = IdCodeKey;
			this.Events = Callstack;
			this.MessageLength = NotBetween;
		}

	}

	/// <summary>
	/// A dictionary from XmlContentType to TObjectProperties that also carries a separate map of
	/// SortBy entries keyed by int.
	/// </summary>
	internal class BulkInserter : Dictionary<XmlContentType, TObjectProperties>
	{
		public Dictionary<int, SortBy> FakeControl = new Dictionary<int, SortBy>();
	}

	internal class ConfigLog
	{
		/// <summary>
		/// Defaults to 8 when the parameterless constructor is used.
		/// </summary>
		private int Policy = 8;
		private string XmlData2;
		private int InvalidToken;
		internal bool[] Webhook;
		private TListBoxSelectionType StdInReader;

		public ConfigLog()
		{
		}


		public ConfigLog(int UserErrorIcon, string RemoveMethod, int VaryByType, bool[] IsAggregate, TListBoxSelectionType Writable)
		{
			this.Policy = UserErrorIcon;
			this.XmlData2 = RemoveMethod;
			this.InvalidToken = VaryByType;
			this.Webhook = IsAggregate;
			this.StdInReader = Writable;
		}

		public int NewRangeStop
		{
			get
			{
				return Policy;
			}
			set
			{
				Policy = value;
			}
		}

		internal string SpaPackage1
		{
			get
			{
				return XmlData2;
			}
			set
			{
				XmlData2 = value;
			}
		}

		internal int LanguageVendor
		{
			get
			{
				return InvalidToken;
			}
			set
			{
				InvalidToken = value;
			}
		}

		internal bool[] JobStore
		{
			get
			{
				return Webhook;
			}
			set
			{
				Webhook = value;
			}
		}

		internal TListBoxSelectionType OffsetTable
		{
			get
			{
				return StdInReader;
			}
			set
			{
				StdInReader = value;
			}
		}

		internal ConfigLog CreateMono()
		{
			// The flag array is copied element by element so the copy owns it; a null array stays
			// null. The other fields are passed as they are.
			bool[] lt = this.Webhook == null ? null : new bool[Webhook.Length];
			if (lt != null) Array.Copy(Webhook, lt, lt.Length);
			return new ConfigLog(this.Policy, this.XmlData2, this.InvalidToken, lt, this.StdInReader);
		}
	}


	internal class SetRemove
	{
		internal List<SetRemove> Three = new List<SetRemove>();
		internal byte[] Signatures;
		internal string MessageElement;
		internal SpecialPolicy Radius;

		/// <summary>
		/// Builds a deep copy. Signatures is copied byte by byte, the children in Three are copied
		/// recursively, and MessageElement and Radius are assigned as they are.
		/// </summary>
		internal SetRemove AtomHeadOfWord()
		{
			SetRemove t = new SetRemove();
			if (Signatures != null)
			{
				t.Signatures = new byte[Signatures.Length];
				Array.Copy(Signatures, t.Signatures, t.Signatures.Length);
			}
			t.MessageElement = MessageElement;
			t.Radius = Radius;
			// A null Three leaves the copy with the new empty list from its field initializer.
			if (Three != null)
			{
				for (int i = 0; i < Three.Count; i++)
				{
					t.Three.Add(Three[i].AtomHeadOfWord());
				}
			}
			return t;
		}
	}

	internal class CompletionList : TBaseImageProperties
	{
		internal byte[] EmailNotFound;
		internal string Change;
		internal string SkipWhile;
		internal string ParamArray;
		internal string Setter;
		internal string OutVar;
		internal bool Description;
		internal bool RegistryUrlKey;
		internal bool ExpectedType;

		internal bool UpdateAccount;
		public string Choice;
		public TClientAnchor Library;

		/// <summary>
		/// Copies this object's values onto LabelText.
		/// </summary>
		internal void ResetSelection(TObjectProperties LabelText)
		{
			LabelText.TypeDefOrRef = this.UpdateAccount;
			// A blip fill is built only when image bytes exist, with no compression and SkipWhile
			// as its last argument. Otherwise the existing fill is left unchanged.
			if (EmailNotFound != null) LabelText.SchedSignaler = new TBlipFill(0, false, new TBlip(TBlipCompression.None, EmailNotFound, null, this.SkipWhile), null, null);
			LabelText.Lock = Description;
			LabelText.DefaultSize = DefaultSize;
			LabelText.Print = Print;
			LabelText.Disabled = Disabled;
			LabelText.ScopeCompleted = ScopeCompleted;
			LabelText.IsFixedSize = IsFixedSize;
			LabelText.Orders = Orders;
			LabelText.Macro = Macro;
			LabelText.AltText = ParamArray;
			LabelText.FLinkedFmla = Choice;
			// OutVar is written only when LabelText already has an IdCounter.
			if (LabelText.IdCounter != null) LabelText.IdCounter.SpaPackage1 = OutVar;
			// The anchor is replaced only when both this Library and LabelText's current anchor
			// are non-null.
			if (Library != null && LabelText.Anchor != null) LabelText.Anchor = Library;
		}
	}

	#endregion

}
