using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.IO;
using System.Linq;

#if MONOANDROID
using Android.Content.Res;
using Android.App;
#endif

namespace FlexCel.Pdf
{
	internal class Montgomery
	{
	    private AssignSeat FnDo1;
	    private AssignSeat Feature;

	    internal Montgomery()
		{
			FnDo1 = new AssignSeat(true);
			Feature = new AssignSeat(false);
		}

        #region StartA
        private static string CreatePoco(string ImplicitAuth, TUIFontStyle OffsetLayer)
        {
            string Local_TFaceName = ImplicitAuth;
            if ((OffsetLayer & TUIFontStyle.Bold) != 0) 
                Local_TFaceName += "\x01";
            else
                Local_TFaceName += "\0";
            
            if ((OffsetLayer & TUIFontStyle.Italic) != 0) 
                Local_TFaceName += "\x01";
            else
                Local_TFaceName += "\0";

			return Local_TFaceName;
        }

        private static readonly TUIFontStyle[] Coloring = { TUIFontStyle.Bold, TUIFontStyle.Italic, TUIFontStyle.Bold | TUIFontStyle.Italic};

        private static readonly TUIFontStyle[] PendingKeys = { TUIFontStyle.Bold | TUIFontStyle.Italic, TUIFontStyle.Regular, TUIFontStyle.Italic};
        private static readonly TUIFontStyle[] ThisCall = { TUIFontStyle.Bold | TUIFontStyle.Italic, TUIFontStyle.Regular, TUIFontStyle.Bold};
        private static readonly TUIFontStyle[] WidthSpinner = { TUIFontStyle.Bold, TUIFontStyle.Italic, TUIFontStyle.Regular};
        internal string ItemQuestion1(string AccessCode, string IsBsonDocument, TUIFontStyle EventParsing)
        {
			string FaceName = FnDo1[CreatePoco(IsBsonDocument, EventParsing)];

            if (FaceName == null)
            {
#if MONOANDROID
				if (AccessCode.StartsWith(TPdfTokens.GetString(TPdfToken.AssetId), StringComparison.Ordinal)) //New method using Assets.
				{
					CreateEventB(AccessCode, IsBsonDocument);
				}
				else //Old method using plain files.
#endif
				{
					Reset1(AccessCode, IsBsonDocument);
				}

				FaceName = FnDo1[CreatePoco(IsBsonDocument, EventParsing)];
            }

            if (FaceName == null)
            {
                TUIFontStyle[] OtherMappings;
				if ((EventParsing & (TUIFontStyle.Bold | TUIFontStyle.Italic)) == (TUIFontStyle.Bold | TUIFontStyle.Italic))
                    OtherMappings = WidthSpinner;
                else if ((EventParsing & TUIFontStyle.Italic) != 0)
                    OtherMappings = ThisCall;
                else if ((EventParsing & TUIFontStyle.Bold) != 0)
                    OtherMappings = PendingKeys;
                else
                    OtherMappings = Coloring;
                

                foreach (TUIFontStyle style in OtherMappings)
                {
					FaceName = FnDo1[CreatePoco(IsBsonDocument, style)];
                    if (FaceName != null) return FaceName;            
                }
            }

			return FaceName;
        }
        #endregion

        private DateTime InstanceVar = DateTime.MinValue;
        private string StructKeyword = null;
        private void Reset1(string ValueTwo, string GetIsSpecified)
        {
            if (DateTime.Now - InstanceVar < TimeSpan.FromSeconds(1500)
                && string.Equals(ValueTwo, StructKeyword, StringComparison.OrdinalIgnoreCase)) return;
            ReadTypeSpec(ValueTwo, TPdfTokens.GetString(TPdfToken.TTFExtension), true);
			ReadTypeSpec(ValueTwo, TPdfTokens.GetString(TPdfToken.TTCExtension), false);
            InstanceVar = DateTime.Now;
            StructKeyword = ValueTwo;
        }

        private void ReadTypeSpec(string UrlPathSegment, string IsCustom, bool Exponent)
        {
            var GetComponentNameField = new DirectoryInfo(UrlPathSegment);
			FileInfo[] SideSelector = GetComponentNameField.GetFiles(IsCustom, SearchOption.AllDirectories);

            if (Exponent && SideSelector.Length == 0) FlxMessages.ThrowException(FlxErr.ErrEmptyFolder, UrlPathSegment, IsCustom);

            foreach (FileInfo fl in SideSelector)
            {
                if (Feature.ContainsKey(fl.Name)) continue;

                Feature.Add(fl.Name, null);
                try
                {
                    CopyValues(fl.FullName);
                }
                catch (Exception ex)
                {
                    if (FlexCelTrace.DeletedSize)
                        FlexCelTrace.TestSkipWhile(new TPdfCorruptFontInFontFolderError(ex.Message, fl.FullName));
                }
            }
        }

        private void CopyValues(string Prefixes)
        {
            byte[] FileBits = RouteInput.GetUsedMethods(Prefixes);
            TestMerge(Prefixes, FileBits);
        }

#if MONOANDROID
		private void CreateEventB(string RankCode, string CollectionType)
		{
			if (string.Equals(RankCode, StructKeyword, StringComparison.OrdinalIgnoreCase)) return;

			InternalUpdate(RankCode, Application.Context.Assets, TPdfTokens.GetString(TPdfToken.TTFExtension), true);
			InternalUpdate(RankCode, Application.Context.Assets, TPdfTokens.GetString(TPdfToken.TTCExtension), false);
			StructKeyword = RankCode;
		}

		private void InternalUpdate(string UnsafeToken, AssetManager SetupState, string IsGetter, bool StateUrl)
		{
			string Local_FontExt = IsGetter;
			if (Local_FontExt.IndexOf("*.") >= 0) Local_FontExt = Local_FontExt.Substring(Local_FontExt.IndexOf("*.") + 1);

			IEnumerable<string> fntFiles = SetupState.List(UnsafeToken.Substring(TPdfTokens.GetString(TPdfToken.AssetId).Length))
				.Where(fnt => string.Equals(Path.GetExtension(fnt), Local_FontExt, StringComparison.OrdinalIgnoreCase));

		    if (StateUrl && fntFiles.Any() == false) FlxMessages.ThrowException(FlxErr.ErrEmptyFolder, UnsafeToken, IsGetter);

		    foreach (string fl in fntFiles)
			{
                if (Feature.ContainsKey(fl)) continue;

                Feature.Add(fl, null);
                try
                {
					OnCodeChanged(SetupState, Path.Combine(UnsafeToken, fl));
                }
                catch (Exception ex)
                {
                    if (FlexCelTrace.DeletedSize)
                        FlexCelTrace.TestSkipWhile(new TPdfCorruptFontInFontFolderError(ex.Message, Path.Combine(UnsafeToken, fl)));
                }
			}
		}

		private void OnCodeChanged(AssetManager SubProp, string CompareTo)
		{
			byte[] FileBits = null;
			using (Stream ms = SubProp.Open(CompareTo.Substring(TPdfTokens.GetString(TPdfToken.AssetId).Length)))
			{
				using (MemoryStream mem = new MemoryStream())
				{
					ms.CopyTo(mem);
					FileBits = mem.ToArray();
				}
			}
			TestMerge(CompareTo, FileBits);
		}
#endif


		private void TestMerge(string ILOffset, byte[] CustomType)
		{
			LeafProc[] Aux = CharLiteral.PartialScope(CustomType);

			foreach (LeafProc rf in Aux)
			{
				foreach (string st in rf.MinRadix)
				{
					FnDo1[CreatePoco(st, LeafProc.ValidateError(rf.OAKLEY1024))] = ILOffset;
				}
			}
		}
	}
}
