/*
 * Keeps a list of AuthInfo entries that is addressed by position through the base loader, together
 * with a case-insensitive dictionary from name to entry and a cached reference to the entry whose
 * SelectMeeting is 0. HasOverrides registers an entry in the dictionary and the cache, and
 * WriteFooter unregisters it, so the two stay in step with the list. Name lookups all go through
 * PreProcessLine. The rename, set and delete methods check names with AuthInfo helpers and throw
 * FlxMessages errors for missing, duplicate or built-in entries before they change the list and
 * the dictionary.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Render;
using System.Numerics;

#pragma warning disable 162,219      // Disable assigned but value never used and unreachable code.
namespace FlexCel.XlsAdapter
{
    internal class ColdObservable : V1Loader<AuthInfo>
    {
        #region Variables
        /// <summary>
        /// Holds the entry with SelectMeeting 0, which lets ShowNode(0) answer without a scan; it
        /// is cleared when that entry is removed.
        /// </summary>
        [Borrower]private AuthInfo GmailEmail;
        /// <summary>
        /// Keys ignore case, so "Good" and "GOOD" are the same entry.
        /// </summary>
        readonly Dictionary<string, AuthInfo> StringType;
        #endregion

        #region Constructors
        internal ColdObservable()
        {
            StringType = new Dictionary<string, AuthInfo>(StringComparer.OrdinalIgnoreCase);
        }
        #endregion

        internal override void HasOverrides(AuthInfo ValueToCompare, int NodeData)
        {
            if (ValueToCompare.SelectMeeting == 0) GmailEmail = ValueToCompare; 
            // Assigning through the indexer means a duplicate name replaces the earlier entry
            // instead of throwing.
            StringType[ValueToCompare.Name] = ValueToCompare;
        }

        internal override void WriteFooter(AuthInfo InitialCatalog, int SpaRoom14)
        {
            if (InitialCatalog.SelectMeeting == 0) GmailEmail = null; 
            StringType.Remove(InitialCatalog.Name);
        }

        #region Internal Implementation

        private bool PreProcessLine(string ColonToken, out AuthInfo SkipLockedRows)
        {           
            return StringType.TryGetValue(ColonToken, out SkipLockedRows);
        }

        internal void NewCommand(GenClass IsCustom)
        {
            AuthInfo fi;
            // An unknown name does nothing here, and AuthInfo.IsDigit1 also ignores the data
            // unless the names match exactly, case included.
            if (PreProcessLine(IsCustom.Sprites, out fi)) fi.IsDigit1(IsCustom);
        }

        internal string AddCssAsset(int TooltipText)
        {
            // StringB is the upper bound on positions, so valid indexes run from 0 to StringB - 1.
            if (TooltipText < 0 || TooltipText>= StringB) FlxMessages.ThrowException(FlxErr.ErrStyleDoesntExists, TooltipText);
            return this[TooltipText].Name;
        }

        internal string ShowNode(int FavoriteCheese)
        {
            if (FavoriteCheese == 0)
            {
                if (GmailEmail != null) return GmailEmail.Name;
                return null;
            }

            // Scans from the end, so when several entries share the id, the one with the highest
            // index wins; the result is null when none match.
            for (int i = StringB - 1; i >= 0; i--)
            {
                AuthInfo fi = this[i];
                if (fi.SelectMeeting == FavoriteCheese) return fi.Name;
            }

            return null;
        }
        internal int Test1x2x0(int Models)
        {
            if (Models < 0 || Models >= StringB) FlxMessages.ThrowException(FlxErr.ErrStyleDoesntExists, Models);
            return this[Models].SelectMeeting;
        }

        internal int BoxIfNeeded(string BrushWidth)
        {           
            string upperCase = AuthInfo.DoSerialize(BrushWidth);
            
            // Unlike CutRange, DoSerialize returns null for a null, empty or over-255-character
            // name, so an invalid name gives -1 instead of throwing.
            if (upperCase == null) return -1;

            AuthInfo fi;
            if (PreProcessLine(upperCase, out fi)) return fi.SelectMeeting;
            return -1;
        }

        internal void ToMongoCommit(string AccessorSecond, string IsoDateLocal)
        {
            AccessorSecond = AuthInfo.CutRange(AccessorSecond);
            IsoDateLocal = AuthInfo.CutRange(IsoDateLocal);

            AuthInfo fi;
            // The lookup ignores case, so renaming "Good" to "GOOD" throws "already exists"
            // because it finds the source entry itself.
            if (PreProcessLine(IsoDateLocal, out fi))
            {
                FlxMessages.ThrowException(FlxErr.ErrStyleAlreadyExists, IsoDateLocal);
            }

            if (!PreProcessLine(AccessorSecond, out fi))
            {
                FlxMessages.ThrowException(FlxErr.ErrStyleDoesntExists, AccessorSecond);
            }

            int junk;
            // Any name that RegisterSkills maps to a non-negative value is reserved and can't be
            // the target of a rename.
            if (FatalException.RegisterSkills(IsoDateLocal, out junk) >= 0)
            {
                FlxMessages.ThrowException(FlxErr.ErrCantRenameBuiltInStyle, IsoDateLocal);
            }

            if (fi.IsElement())
            {
                FlxMessages.ThrowException(FlxErr.ErrCantRenameBuiltInStyle, AccessorSecond);
            }
            
            fi.Name = IsoDateLocal;
            StringType.Remove(AccessorSecond); //the name is stored in the fi, so we have to remove it before adding the new name.
            StringType[IsoDateLocal] = fi; 
            LastValueSent = false;
        }

        internal bool CallMoveNext(string MaxLines)
        {
            AuthInfo fi;
            return (PreProcessLine(MaxLines, out fi));
        }


        internal void TraceException(string ClassOrder, int BoolValue)
        {
            string upper = AuthInfo.CutRange(ClassOrder);
            int Index;
            // Searches with a temporary custom entry that carries only the name; the search
            // reports in Index the position it found or was given.
            if (BlendColorsWFP(AuthInfo.GetStackDepth(upper, 0, false), out Index))
            {                
                AuthInfo Info = this[Index];
                // For an existing name, this replaces the id and drops the extra bytes, and
                // clearing JobFiles makes the entry serialize again.
                Info.SelectMeeting = BoolValue;
                Info.FileExtension = null;
                Info.JobFiles = false;
            }
            else
            {
                int Type;
                int ID = FatalException.RegisterSkills(upper, out Type);
                // New names that are recognised built-ins become built-in entries with the type
                // from RegisterSkills; the rest become custom entries. Both are inserted at the
                // Index that the failed search returned.
                if (FatalException.ResolveAsType(ID))
                    VisitParameter(Index, AuthInfo.AppendRow(ID, BoolValue, Type));
                else
                    VisitParameter(Index, AuthInfo.GetStackDepth(upper, BoolValue, false));
            }
        }

        internal void IsNotNull(string MapPathsToWeb, HostBase IsPaused)
        {
            string upper = AuthInfo.CutRange(MapPathsToWeb);
            int Index;
            if (BlendColorsWFP(AuthInfo.GetStackDepth(upper, 0, false), out Index))
            {
                AuthInfo Info = this[Index];

                if (Info.IsElement())
                {
                    FlxMessages.ThrowException(FlxErr.ErrCantDeleteBuiltInStyle, upper);
                }

                ComputeFlags(Index);
                // Info was read before ComputeFlags ran, so its SelectMeeting is still available
                // to pass on here.
                IsPaused.GetExpression(Info.SelectMeeting, null, true);
            }
            else
            {
                FlxMessages.ThrowException(FlxErr.ErrStyleDoesntExists, upper);
            }
        }

        internal void CreateAllman()
        {
            // i runs from 1 to 14, so the type alternates 1, 2 and the level is (i-1)/2: for
            // example, i=1 gives type 1 level 0, and i=14 gives type 2 level 6 with SelectMeeting
            // 14.
            for (int i = 1; i < 15; i++)
            {
                string name = FatalException.MarkAsInvalid((byte)(1 + (i - 1) % 2), (i - 1) / 2);
                if (BoxIfNeeded(name) < 0)
                {
                    AuthInfo Info = AuthInfo.AppendRow(1 + (i - 1) % 2, i, (i - 1) / 2);
                    // With JobFiles set, ScrollDown writes nothing and both size methods return 0,
                    // so these defaults add no bytes.
                    Info.JobFiles = true;
                    AddToUri(Info);
                }
            }
        }
        #endregion


    }
}
