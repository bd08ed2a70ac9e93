/*
 * Writes a link annotation whose action is held in a separate object built from a text.
 * Disconnected reserves both the annotation number and the action number. LookupVar writes the
 * annotation pointing at the action, and EnsureSize then writes the action object.
 */
using System;
using System.Globalization;
using TPoint = System.Drawing.Point;
using TSize = System.Drawing.Size;
using TRect = System.Drawing.Rectangle;

namespace FlexCel.Pdf
{
	internal class UnCheckedExpr: OidExtensions
	{
		private string Lookup36;
		private string NewIdentity;

		internal UnCheckedExpr(double IsCSSHack, double CurrentPC, double IsNullableType, double IsAbsoluteUrl, string MinRange)
			:base(IsCSSHack, CurrentPC, IsNullableType, IsAbsoluteUrl)
		{
            // The text is encoded to bytes, passed through RgbFunction.SendOk, decoded with the
            // same encoding and wrapped in PDF string delimiters; the raw text is kept for
            // Contents.
            byte[] UrlBytes = RgbFunction.SendOk(FlexCel.Core.FakeTimer.IsResuming.GetBytes(MinRange));
			Lookup36 = TPdfTokens.GetString(TPdfToken.OpenString) + FlexCel.Core.FakeTimer.IsResuming.GetString(UrlBytes, 0, UrlBytes.Length) + TPdfTokens.GetString(TPdfToken.CloseString);
			NewIdentity = MinRange;
		}

		/// <summary>
		/// Object number of the action, valid only after Disconnected has run.
		/// </summary>
		private int Function;


		internal override int Disconnected(Destructor FileBasename)
		{
			base.Disconnected(FileBasename);
			
			Function = FileBasename.SetStrictMode();
			return BracketRegex;
		}
		
		internal override void LookupVar(ExitKind FileSize, Destructor HasReturnLabel, _COR_VERSION SelectionBrush)
		{
			this.GetMethod(FileSize, HasReturnLabel);
            JsonTextWriter.EnableShutdown(FileSize, TPdfToken.SubtypeName, TPdfToken.LinkName);
            JsonTextWriter.ReadLeb128(FileSize, TPdfToken.AName, RedFixture.ParsePaths(Function));
            JsonTextWriter.SetLogFactory(FileSize, TPdfToken.ContentsName, NewIdentity);
            this.Dereference(FileSize, HasReturnLabel);
            // Runs after Dereference, so the action object starts only once the annotation and its
            // appearance object are ended.
            this.EnsureSize(FileSize, HasReturnLabel);
		}

        private void EnsureSize(ExitKind Quoting, Destructor MapPath)
        {
            RedFixture.InNamespace(MapPath, Quoting, Function);
            JsonTextWriter.SetDeleteRoles(Quoting);
            // LinkData is a format string whose placeholder receives the delimited string built in
            // the constructor.
            Vector.StubBundle(Quoting, String.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.LinkData), Lookup36));
            JsonTextWriter.TestFindById(Quoting);
            RedFixture.SetToolTip(Quoting);
        }
	}
}
