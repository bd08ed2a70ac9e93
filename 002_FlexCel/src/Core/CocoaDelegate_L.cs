/*
 * Copies stored drawing-object settings onto a TObjectProperties, and restores fonts from a stack.
 * _Source holds the values, and ClickHandler writes them onto the target, replacing the image fill
 * only when raw image bytes are present. ContextStrings keeps pushed TFlxFont values, and
 * SwapAnchors copies the most recent one back into a caller's font.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.Compression;


namespace FlexCel.Core
{
	internal class _Source : TBaseImageProperties
	{
		#region Variables
		internal byte[] Storey;
		internal string AddressTaken;
		internal string InternalIpJson;
		internal string ExpiresUtc;
		internal string Credential;
		internal string UserEmail;
		internal bool Idempotent;
		internal bool IsRolledBack;
		internal bool Median;
		internal bool LastPayload;
		public string UserInput;
		/// <summary>
		/// If this is set, this anchor will be used instead of the existing one.
		/// </summary>
		public TClientAnchor Event2;
		#endregion

		#region ITExcelOptionsState Members
		/// <summary>
		/// Target fields are overwritten unconditionally, except for three: the fill changes only
		/// when Storey is non-null, InsideBehavior only when ExportedType exists, and the anchor
		/// only when both Event2 and the target's current anchor are non-null.
		/// </summary>
		internal void ClickHandler(TObjectProperties SendEmail)
		{
			SendEmail.ConfirmDelete = LastPayload;

			if (Storey != null)
				SendEmail.Conditional = new TBlipFill(0, false, new TBlip(TBlipCompression.None, Storey, null, InternalIpJson), null, null);

			SendEmail.Lock = Idempotent;
			SendEmail.DefaultSize = DefaultSize;
			SendEmail.Print = Print;
			SendEmail.Disabled = Disabled;
			SendEmail.Divide = Divide;
			SendEmail.InvalidEmail = InvalidEmail;
			SendEmail.RoleName = RoleName;
			SendEmail.Macro = Macro;
			SendEmail.AltText = ExpiresUtc;
			SendEmail.FLinkedFmla = UserInput;
			if (SendEmail.ExportedType != null) SendEmail.ExportedType.InsideBehavior = UserEmail;
			if (Event2 != null && SendEmail.Anchor != null) SendEmail.Anchor = Event2;
		}

		#endregion

	}

	[ToStruct]internal class ContextStrings
	{
		#region Variables
		internal Stack<TFlxFont> Casesensitive;
		#endregion

		#region ITExcelOptionsState Members
		internal ContextStrings()
		{
			Casesensitive = new Stack<TFlxFont>();
		}

		/// <summary>
		/// Pops the newest font and copies it into Resource. An empty stack leaves Resource
		/// unchanged instead of throwing.
		/// </summary>
		internal void SwapAnchors(TFlxFont Resource)
		{
			if (Casesensitive.Count > 0) Casesensitive.Pop().CopyTo(Resource);
		}
		#endregion
	}
}
