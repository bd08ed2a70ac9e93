/*
 * Keeps a list of TConditionalFormatList entries together with a case-insensitive name dictionary,
 * so entries can be found by name, by position or by GlobalId, and added, renamed or deleted by
 * name. The AddTime and StartReceiving overrides update the dictionary and the cached GlobalId 0
 * entry for each entry passed in. NonSmoke records whether ReadTimePrompt has run since the last
 * add or rename. VaryByPolicies reruns it when needed before its binary search, and hands back the
 * insertion point that AddIndexer uses.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class BindingContext: ImageTag<TConditionalFormatList>
	{
		/// <summary>
		/// True means ReadTimePrompt has run since the last add or rename, so the binary search in
		/// VaryByPolicies can skip that step; an empty list starts out true.
		/// </summary>
		private bool NonSmoke;
		[Borrower]
		private TConditionalFormatList SuspendResume;

		/// <summary>
		/// Case-insensitive, so names differing only in case map to the same entry.
		/// </summary>
		private readonly Dictionary<string, TConditionalFormatList> ResourceDir;

		internal BindingContext(): base()
		{
			NonSmoke = true;
			ResourceDir = new Dictionary<string, TConditionalFormatList>(StringComparer.OrdinalIgnoreCase);
		}

		/// <summary>
		/// An entry with GlobalId 0 replaces the cached one, and a name already present is
		/// overwritten in the dictionary rather than throwing.
		/// </summary>
		internal override void AddTime(TConditionalFormatList ComboBox, Int32 Values5)
		{
			if (ComboBox.GlobalId == 0) SuspendResume = ComboBox;

			ResourceDir[ComboBox.Name]= ComboBox;
			if (NonSmoke) NonSmoke = false;
		}

		internal override void StartReceiving(TConditionalFormatList StatusLine, Int32 SensorType)
		{
			if (StatusLine.GlobalId == 0) SuspendResume = null;
			ResourceDir.Remove(StatusLine.Name);
		}

		private bool UpdateRotation(string Optimisation, out TConditionalFormatList EndRegex)
		{
			return ResourceDir.TryGetValue(Optimisation, out EndRegex);
		}

		internal virtual void ReadTimePrompt()
		{
			FlexCel.Core.CharacterClass.PutExpires<TConditionalFormatList>(DirectoryRoot);
			
			NonSmoke = true;
		}

		//needs to go before resorting (but after styles are changed)
		internal void GetVars()
		{
			if (!NonSmoke) ReadTimePrompt(); 
		}
				  
		/// <summary>
		/// Example: BinarySearch returning -3 means no match, and ~(-3) = 2 is the position where
		/// the probe would be inserted to keep the order.
		/// </summary>
		internal bool VaryByPolicies(TConditionalFormatList BuildLogger, out int PreComments)
		{
			if (!NonSmoke) ReadTimePrompt();
			PreComments = DirectoryRoot.BinarySearch(BuildLogger);
			bool Result = PreComments >= 0;
			if (PreComments < 0) PreComments = ~PreComments;
			return Result;
		}

		internal void CreateUser(ManyRegSym2 IndexFilePath)
		{
			if (UpdateRotation(IndexFilePath.SmtpServer, out var Result))
				Result.GetAttribute(IndexFilePath);
		}

        /// <summary>
        /// Throws ErrStyleDoesntExists for any index outside 0 to RestCMD - 1.
        /// </summary>
        internal string FindRulesets(int Firstname)
        {
            if (Firstname < 0 || Firstname >= RestCMD)
                FlxMessages.ThrowException(FlxErr.ErrStyleDoesntExists, Firstname);
                
            return this[Firstname].Name;
        }

        /// <summary>
        /// Scans from the end, so if several entries share an id the last one wins; returns null
        /// when nothing matches.
        /// </summary>
        internal string TestWriteTo(int IsFlaged)
        {
            if (IsFlaged == 0)
            {
                if (SuspendResume != null) return SuspendResume.Name;
                return null;
            }

            for (int i = RestCMD - 1; i >= 0; i--)
            {
                TConditionalFormatList Result = this[i];
                if (Result.GlobalId == IsFlaged) return Result.Name;
            }
            return null;
        }

        internal int OpenNextPage(int IsAutoLayout)
        {
            if (IsAutoLayout < 0 || IsAutoLayout >= RestCMD)
                FlxMessages.ThrowException(FlxErr.ErrStyleDoesntExists, IsAutoLayout);
            return this[IsAutoLayout].GlobalId;
        }
		
		/// <summary>
		/// Returns -1 both when GetTeamAdmins yields null and when the resulting name is not in the
		/// dictionary.
		/// </summary>
		internal int ReadText(string DatabaseReset)
		{
			string PreviousTime = TConditionalFormatList.GetTeamAdmins(DatabaseReset);
			if (PreviousTime == null) return -1;

			if (UpdateRotation(PreviousTime, out var Result))
				return Result.GlobalId;
			return -1;
		}

		/// <summary>
		/// Checks run in order: the new name must be free, the old name must exist, the new name
		/// must not be known to ThingTwo, and the entry must not report VariadicArgs1; only then
		/// are the name and the dictionary key changed.
		/// </summary>
		internal void GetHttpMethod(string Asserts, string RChevron)
		{
			Asserts = TConditionalFormatList.SetScriptSite(Asserts);
			RChevron = TConditionalFormatList.SetScriptSite(RChevron);
			if (UpdateRotation(RChevron, out var Result))
				FlxMessages.ThrowException(FlxErr.ErrStyleAlreadyExists, RChevron);
			if (!UpdateRotation(Asserts, out Result))
				FlxMessages.ThrowException(FlxErr.ErrStyleDoesntExists, Asserts);

			if (ThingTwo.RequestRestart(RChevron, out int Id) >= 0)
				FlxMessages.ThrowException(FlxErr.ErrCantRenameBuiltInStyle, RChevron);

			if (Result.VariadicArgs1()) FlxMessages.ThrowException(FlxErr.ErrCantRenameBuiltInStyle, Asserts);

			Result.Name = RChevron;
			ResourceDir.Remove(Asserts);
			ResourceDir[RChevron] = Result;
			// The renamed entry may now be out of place, so the next lookup reruns ReadTimePrompt.
			NonSmoke = false;
		}

		internal bool IsMapped(string ClientUsername) //doesnt check BuiltIn styles
		{
			return UpdateRotation(ClientUsername, out var _);
		}

		/// <summary>
		/// An existing entry keeps its place and only has its id and flags reset; a new one is put
		/// at the insertion point VaryByPolicies returned, built with OnClicked when ThingTwo maps
		/// the name, otherwise with DateToString.
		/// </summary>
		internal void AddIndexer(string CommandType, Int32 AllFolders)  //Normal font, dxfid not handled.
		{
			string tName = TConditionalFormatList.SetScriptSite(CommandType);

			if (VaryByPolicies(TConditionalFormatList.DateToString(tName, 0, false), out int Index))
			{
				var Style = this[Index];
				Style.GlobalId = AllFolders;
				Style.Navigation = null;
				Style.TryKeywordRole = false;
			}
			else
			{
				int BaseStyleId = ThingTwo.RequestRestart(tName, out int BaseId);
				if (ThingTwo.GetMappings(BaseStyleId))
					SetContent(Index, TConditionalFormatList.OnClicked(BaseStyleId, AllFolders, BaseId));
				else
					SetContent(Index, TConditionalFormatList.DateToString(tName, AllFolders, false));
			}
		}

        /// <summary>
        /// Throws ErrCantDeleteBuiltInStyle when VariadicArgs1 is true, and ErrStyleDoesntExists
        /// when the name is not found; after removal the id is passed to BeginExists.
        /// </summary>
        internal void TestEnumValues(string CountChanging, CV_PMFR32_NVMA DatetimeV2)
        {
            string sName = TConditionalFormatList.SetScriptSite(CountChanging);

            if (VaryByPolicies(TConditionalFormatList.DateToString(sName, 0, false), out int Index))
            {
                TConditionalFormatList RestId = this[Index];
                if (RestId.VariadicArgs1()) FlxMessages.ThrowException(FlxErr.ErrCantDeleteBuiltInStyle, sName);
                Restore(Index);
                DatetimeV2.BeginExists(RestId.GlobalId, null, true);
            }
            else
                FlxMessages.ThrowException(FlxErr.ErrStyleDoesntExists, sName);
        }
		
		/// <summary>
		/// For i from 1 to 14 the first argument alternates 1, 2, 1, 2 and the level is (i - 1) /
		/// 2, so i = 5 gives 1 and level 2; a pair already present by name is skipped.
		/// </summary>
		internal void DoRound()
		{
			for (int i = 1; i < 15; i++)
			{
				string Value = ThingTwo.TestArbiters((byte)(1 + ((i - 1) % 2)), (i - 1) / 2);
				if (ReadText(Value) >= 0) continue;

				TConditionalFormatList Field = TConditionalFormatList.OnClicked(1 + ((i - 1) % 2), i, (i - 1) / 2);
				Field.TryKeywordRole = true;
				UpdateRules(Field);
			}
		}	
	}
}
