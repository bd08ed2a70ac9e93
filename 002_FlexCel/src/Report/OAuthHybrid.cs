/*
 * A report expression of value type Regex. It holds a compiled pattern, an input value and an
 * optional replacement value. UpdateNonce parses three or four tag arguments: an ignore-case flag
 * that must be "0" or "1", then the pattern, the input and the optional replacement. Evaluation
 * runs both values into fresh ErrorDialog holders and converts their results to text. With a
 * replacement present, every match in the input is replaced; otherwise the text of the first match
 * is returned.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class OAuthHybrid : WhitespaceNode
	{
		internal Regex Expiry;
		internal TOneCellValue Oauth2ScopeBox;
		internal TOneCellValue InsideGrip;

		internal OAuthHybrid(string Truncated, TOneCellValue Iterations, string Manifest, RegexOptions RequestHeaders, TOneCellValue BindingContext, TOneCellValue SecurePassword)
			: base(Truncated, TValueType.Regex, -1)
		{
			Expiry = new Regex(Manifest, RequestHeaders);
			Oauth2ScopeBox = BindingContext;
			InsideGrip = SecurePassword;
		}

		/// <summary>
		/// The arguments are split from NameKey and UsingScopes into TokenArgs. Only the count is
		/// checked before any argument is read.
		/// </summary>
		internal static OAuthHybrid UpdateNonce(ExcelFile CallbackUrl, RESTCommand Nonces, int SaveAll, Snippet BinaryData, FlexCelReport HasOutput, TOneCellValue Corlib, TRichString NameKey, TRichString UsingScopes)
		{
			List<TRichString> TokenArgs = new List<TRichString>();
			GenericContext.SimpleUri(NameKey, UsingScopes, TokenArgs);
			if (TokenArgs.Count < 3) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, NameKey);
			if (TokenArgs.Count > 4) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, NameKey);
			// The pattern is read once, at parse time, into a fixed string.
			string Manifest = PushOperation.ListBlobsImpl(GenericContext.ReadBinaryData(CallbackUrl, TokenArgs[1], ref SaveAll));
			RegexOptions RequestHeaders = RegexOptions.None;
			// AllowsGet is reset to -1 before each read because ReadBinaryData updates it by ref.
			int AllowsGet = -1;
			TOneCellValue BindingContext = GenericContext.LowestSetBit(GenericContext.ReadBinaryData(CallbackUrl, TokenArgs[2], ref AllowsGet),  CallbackUrl, Nonces, AllowsGet, BinaryData, HasOutput);
			TOneCellValue SecurePassword = null;
			AllowsGet = -1;
			if (TokenArgs.Count > 3)
				SecurePassword = GenericContext.LowestSetBit(GenericContext.ReadBinaryData(CallbackUrl, TokenArgs[3], ref AllowsGet),  CallbackUrl, Nonces, AllowsGet, BinaryData, HasOutput);

			// The flag is compared after trimming, so " 1 " also enables IgnoreCase. Any other
			// text throws with the accepted range 0 to 1.
			string S = TokenArgs[0].ToString(System.Globalization.CultureInfo.CurrentCulture).Trim();
			if (S == "1")
				RequestHeaders |= RegexOptions.IgnoreCase;
			else if (S != "0")
				FlxMessages.ThrowException(FlxErr.ErrInvalidValue, new object[] { FlxParam.IgnoreCase.ToString(), S, 0, 1 });

			return new OAuthHybrid(NameKey.ToString(), Corlib, Manifest, RequestHeaders, BindingContext, SecurePassword);
		}

		protected override void Dispose(bool SourcePath)
		{
			// The finally block lets base disposal run even if disposing a held value throws.
			try
			{
				if (SourcePath)
				{
					if (Oauth2ScopeBox != null) Oauth2ScopeBox.Dispose();
					if (InsideGrip != null) InsideGrip.Dispose();
				}
			}
			finally
			{
				base.Dispose(SourcePath);
			}
		}

		/// <summary>
		/// A new ErrorDialog is created for each value, so the input and replacement results do not
		/// overwrite each other or PropertyNotSet before the final text is stored.
		/// </summary>
		protected override void MatchStloc(int Friction, int FinallyToken, int ActionMethod, int SkipFrames, ErrorDialog PropertyNotSet)
		{
			string Title = null;

			ErrorDialog Text = new ErrorDialog(PropertyNotSet.InstanceName);
			Oauth2ScopeBox.ApiAsync(Friction, FinallyToken, ActionMethod, SkipFrames, Text);
			if (InsideGrip != null)
			{
				ErrorDialog Replacement = new ErrorDialog(PropertyNotSet.InstanceName);
				InsideGrip.ApiAsync(Friction, FinallyToken, ActionMethod, SkipFrames, Replacement);
				Title = Expiry.Replace(PushOperation.ListBlobsImpl(Text.GenericExecute), PushOperation.ListBlobsImpl(Replacement.GenericExecute));
			}
			else
				Title = Expiry.Match(PushOperation.ListBlobsImpl(Text.GenericExecute)).ToString();

			PropertyNotSet.GenericExecute = Title;
			PropertyNotSet.ExceptionType = CaretBrush;
		}
	}
}
