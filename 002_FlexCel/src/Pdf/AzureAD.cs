/*
 * Writes one named PDF graphics-state object and, when needed, a soft mask form for it.
 * NeedLocation builds the name from a prefix token and StateCounter. Alternating and
 * EscapeFunction write that name where it is used. CastFromInt writes the state dictionary, and
 * ReadEventsTill writes the form it points to. EscapeFunction must run before CastFromInt, because
 * it fills Delimiter.
 */
using System;


using System.Globalization;

using FlexCel.Core;




namespace FlexCel.Pdf

{
	internal class AzureAD: IComparable

	{

		/// <summary>
		/// Appended to the prefix in NeedLocation, so it is part of the name, but CompareTo does
		/// not look at it.
		/// </summary>
		private readonly int StateCounter;

		/// <summary>
		/// Stays zero until the first EscapeFunction call stores the number from RemapMany;
		/// CastFromInt passes it on as is.
		/// </summary>
		private int Delimiter;



		[ShouldBeReadOnly]

		private BsonUtils ErrMsgFormat;



		private readonly string Unvalidated;

		/// <summary>
		/// Set in CastFromInt only when Thumbsdown is non-null; ReadEventsTill then reuses that
		/// same number.
		/// </summary>
		private int PipelineKey;

		/// <summary>
		/// First sort key in CompareTo. It is written as ExistingUrls / 255.0, so 255 gives 1 and
		/// 128 gives about 0.502.
		/// </summary>
		private readonly int ExistingUrls;

		private readonly TPdfToken SUCCESSFUL;



		public AzureAD(int stateCounter, int existingUrls, TPdfToken Logging, BsonUtils minVersion, string callbackHash)

		{

			StateCounter = stateCounter;

			ExistingUrls = existingUrls;

			SUCCESSFUL = Logging;

			ErrMsgFormat = minVersion;

			Unvalidated = callbackHash;

		}



		/// <summary>
		/// Emits the state name followed by the gs operator token.
		/// </summary>
		public void Alternating(Widget1 LinesRenderer)

		{

			LeafEnumerate.VisitChoice(LinesRenderer, NeedLocation + " " + TPdfTokens.GetString(TPdfToken.Commandgs));

		}



		public void EscapeFunction(Widget1 SendEmails, DifferentItem2 PossiblyEmpty)

		{

			LeafEnumerate.TestUsername(SendEmails, NeedLocation + " ");

			// A number is fetched only once, so later calls and CastFromInt see the same value.
			if (Delimiter <= 0)

			{

				Delimiter = PossiblyEmpty.RemapMany();

			}

			IconCache.AllColumns(SendEmails, Delimiter);

		}



		public string NeedLocation

		{

			get

			{

				return TPdfTokens.GetString(TPdfToken.GStatePrefix) + StateCounter.ToString(CultureInfo.InvariantCulture);

			}

		}



		public void CastFromInt(Widget1 BlobContext, DifferentItem2 EmailContent)

		{

			IconCache.GoNext(EmailContent, BlobContext, Delimiter);

			OAuthChannel.UpdatePosition(BlobContext);

				OAuthChannel.LoadSettings(BlobContext, TPdfToken.TypeName, TPdfToken.ExtGStateName);

				OAuthChannel.EditSeat(BlobContext, SUCCESSFUL, LeafSkip.IfUrlContains(ExistingUrls / 255.0));

				// With a Thumbsdown string, the dictionary gets a nested SMask entry (Type Mask, S
				// Luminosity) whose G refers to PipelineKey; the matching object is written
				// afterward by ReadEventsTill.
				if (ErrMsgFormat.Thumbsdown != null)

				{

					PipelineKey = EmailContent.RemapMany();

					LeafEnumerate.VisitChoice(BlobContext, TPdfTokens.GetString(TPdfToken.SMaskName));

					OAuthChannel.UpdatePosition(BlobContext);

						OAuthChannel.LoadSettings(BlobContext, TPdfToken.TypeName, TPdfToken.MaskName);

						OAuthChannel.LoadSettings(BlobContext, TPdfToken.SName, TPdfToken.LuminosityName);

						LeafEnumerate.TestUsername(BlobContext, TPdfTokens.GetString(TPdfToken.GName) + " ");

						IconCache.AllColumns(BlobContext, PipelineKey);

						OAuthChannel.ShiftByte(BlobContext);

				}

				OAuthChannel.ShiftByte(BlobContext);

			IconCache.TestFalse(BlobContext);

			if (ErrMsgFormat.Thumbsdown != null)

			{

				ReadEventsTill(BlobContext, EmailContent);

			}

		}



		public void ReadEventsTill(Widget1 CustomErrors, DifferentItem2 Fronttrack)

		{

			IconCache.GoNext(Fronttrack, CustomErrors, PipelineKey);

			OAuthChannel.UpdatePosition(CustomErrors);

				// Length is the length of Thumbsdown, the same string written between the stream
				// calls below.
				OAuthChannel.ExistingEvent(CustomErrors, TPdfToken.LengthName, ErrMsgFormat.Thumbsdown.Length);

				OAuthChannel.LoadSettings(CustomErrors, TPdfToken.TypeName, TPdfToken.XObjectName);

				OAuthChannel.LoadSettings(CustomErrors, TPdfToken.SubtypeName, TPdfToken.FormName);

				OAuthChannel.EditSeat(CustomErrors, TPdfToken.BBoxName, Unvalidated);

				LeafEnumerate.VisitChoice(CustomErrors, TPdfTokens.GetString(TPdfToken.GroupName));

				OAuthChannel.UpdatePosition(CustomErrors);

					OAuthChannel.LoadSettings(CustomErrors, TPdfToken.CSName, TPdfToken.DeviceGrayName);

					OAuthChannel.LoadSettings(CustomErrors, TPdfToken.SName, TPdfToken.TransparencyName);

					OAuthChannel.ShiftByte(CustomErrors);

					// Resources are added only when the MsftEventData delegate is set, and its
					// returned text is written inside them.
					if (ErrMsgFormat.MsftEventData != null)

					{

						LeafEnumerate.VisitChoice(CustomErrors, TPdfTokens.GetString(TPdfToken.ResourcesName));

						OAuthChannel.UpdatePosition(CustomErrors);

							LeafEnumerate.TestUsername(CustomErrors, ErrMsgFormat.MsftEventData(CustomErrors, Fronttrack));

							OAuthChannel.ShiftByte(CustomErrors);

					}

					OAuthChannel.ShiftByte(CustomErrors);

					XmlMockAdapter.AssertArgument(CustomErrors);

					LeafEnumerate.TestUsername(CustomErrors, ErrMsgFormat.Thumbsdown);

					XmlMockAdapter.RowSeparator(CustomErrors);

			IconCache.TestFalse(CustomErrors);

		}



		#region IComparable Members



		/// <summary>
		/// Orders by ExistingUrls, then the token value, then Thumbsdown and Unvalidated compared
		/// ordinally; a non-AzureAD argument gives -1.
		/// </summary>
		public int CompareTo(object obj)

		{

			var other = obj as AzureAD;

			if (other == null) return -1;

			int res = ExistingUrls.CompareTo(other.ExistingUrls);

			if (res != 0) return res;



			res = ((int)SUCCESSFUL).CompareTo((int)other.SUCCESSFUL);

			if (res != 0) return res;



			res = string.CompareOrdinal(ErrMsgFormat.Thumbsdown, other.ErrMsgFormat.Thumbsdown);

			if (res != 0) return res;

			res = string.CompareOrdinal(Unvalidated, other.Unvalidated);

			if (res != 0) return res;



			return 0;

		}

		#endregion

	}



}
