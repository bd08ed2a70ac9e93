/*
 * Keeps a list of UsingNamespace entries from the base class (read through this[], counted by
 * Changing and binary searched in MiniWeb). Alongside it are a name-to-entry dictionary that
 * ignores case and a cached reference to the entry whose Starting is 0. DeleteBranch and
 * GetRedirect keep the dictionary and the cache in step with the list. The lookup, rename, add and
 * delete methods all work through that dictionary or through MarkErrorLines. GotIndexes records
 * whether ContainsNo has run since the last registration or rename, and MarkErrorLines reruns it
 * before searching.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class SoftEncoder : ChildPrivate<UsingNamespace>
	{
		/// <summary>
		/// False after DeleteBranch or a rename. MarkErrorLines and CreateBindings then call
		/// ContainsNo before relying on MiniWeb.
		/// </summary>
		private bool GotIndexes; 
		/// <summary>
		/// Caches the entry with Starting 0, so Int128Mul can answer id 0 without scanning.
		/// </summary>
		[Borrower]
		private UsingNamespace TimeoutTimer;
		/// <summary>
		/// Keys are entry names compared ordinally with case ignored. A later entry with the same
		/// name replaces the earlier one.
		/// </summary>
		private readonly Dictionary<string, UsingNamespace> StateMouseOver;

		internal SoftEncoder(): base()
		{
            GotIndexes = true;
            StateMouseOver = new Dictionary<string, UsingNamespace>(StringComparer.OrdinalIgnoreCase);
		}



        internal override void DeleteBranch(UsingNamespace NIndexesWas, int EventMinute)
        {
            // An entry with Starting 0 becomes the cached one. The dictionary is updated for every
            // entry.
            if (NIndexesWas.Starting == 0) TimeoutTimer = NIndexesWas;
            StateMouseOver[NIndexesWas.Name] = NIndexesWas;
            if (GotIndexes) GotIndexes = false;
        }

        internal override void GetRedirect(UsingNamespace ExecutingQuery, int IsDistinct)
        {
            // Undoes DeleteBranch: the cache is cleared when an entry with Starting 0 goes, and
            // the name is removed from the dictionary.
            if (ExecutingQuery.Starting == 0) TimeoutTimer = null;
            StateMouseOver.Remove(ExecutingQuery.Name);
        }

		private bool Rotate(string CompensationId, out UsingNamespace InnerScheduler) 
		{
			return StateMouseOver.TryGetValue(CompensationId, out InnerScheduler);
		}


		internal virtual void ContainsNo()
		{
			FlexCel.Core.Supplier.WithGeolocator<UsingNamespace>(MiniWeb);

			GotIndexes = true;
		}

		internal void CreateBindings()
		{
			if (!GotIndexes) ContainsNo();
		}


		internal bool MarkErrorLines(UsingNamespace EncodedName, out int Headliner)
		{
			if (!GotIndexes) ContainsNo();

			// A miss gives the bitwise complement of the insertion point. For example, -3 becomes
			// 2, the position where the entry would keep MiniWeb in order.
			Headliner = MiniWeb.BinarySearch(EncodedName);

			bool found;
			if (found = (Headliner >= 0))
			{
				return true;
			}
			else
				Headliner = ~Headliner;

			return found;
		}


		internal void GetSubSystem(AddressType ChildSpaces)
		{
			UsingNamespace style;
			// The matching entry copies its flags, category, builtin index and trailing bytes from
			// the record. GetLastError also requires the name to match exactly.
			if (this.Rotate(ChildSpaces.ImageName, out style))
			{
				style.GetLastError(ChildSpaces);
			}
		}

		internal string SetRefValue(int ToolItem)
		{
			if (ToolItem < 0 || ToolItem >= this.Changing) 
				FlxMessages.ThrowException(FlxErr.ErrStyleDoesntExists, new object[]{ToolItem});

			return this[ToolItem].Name;
		}

		internal string Int128Mul(int RouteType)
		{
			// Id 0 is answered from the cache. Other ids are scanned from the end, so the last
			// entry holding that id wins.
			if (RouteType == 0) //Normal style
			{
				if (TimeoutTimer != null) return TimeoutTimer.Name;
				return null;
			}

			//slow but very seldom used
			for (int i = Changing - 1; i >= 0; i--)
			{
				UsingNamespace style = (UsingNamespace)this[i];
				if (style.Starting == RouteType) return style.Name;
			}
			return null;
		}


		internal int DefineDocument(int IsFamily)
		{
			if (IsFamily < 0 || IsFamily >= this.Changing) 
				FlxMessages.ThrowException(FlxErr.ErrStyleDoesntExists, new object[]{IsFamily});

			return ((UsingNamespace)this[IsFamily]).Starting;
		}



		/// <summary>
		/// Returns the position of the style Name
		/// </summary>
		/// <returns>-1 if not found.</returns>
		internal int FileCopy(String ImageFormats)
		{
			// MoveFocus returns null for a null, empty or over-255-character name instead of
			// throwing, so those names give -1.
			String Name = UsingNamespace.MoveFocus(ImageFormats);
			if (Name == null) return -1;

			UsingNamespace style;
			if (this.Rotate(Name, out style))
			{
				return style.Starting;
			}
			else
				return -1;
		}

		internal void SeqToTypeArray(String MergeLayerDown, String TextMarkers)
		{
			// Order of the rename checks: both names are validated, the new name must be free, the
			// old one must exist, the new name must not parse as a builtin name, and the old entry
			// must not be builtin. Only then is the dictionary re-keyed and GotIndexes cleared,
			// because the name order has changed.
			MergeLayerDown = UsingNamespace.EndDocument(MergeLayerDown);
			TextMarkers = UsingNamespace.EndDocument(TextMarkers);
			UsingNamespace style;
			if (this.Rotate(TextMarkers, out style))
			{
				FlxMessages.ThrowException(FlxErr.ErrStyleAlreadyExists, new object[]{TextMarkers});
			}

			if (!Rotate(MergeLayerDown, out style))
			{
				FlxMessages.ThrowException(FlxErr.ErrStyleDoesntExists, new object[]{MergeLayerDown});
			}

			int DefaultFormat;
			if (HmacAlgorithms.SplitLines(TextMarkers, out DefaultFormat) >= 0) 
			{
				FlxMessages.ThrowException(FlxErr.ErrCantRenameBuiltInStyle, new object[]{TextMarkers});
			}

			if (style.AreEquivalent())
			{
				FlxMessages.ThrowException(FlxErr.ErrCantRenameBuiltInStyle, new object[]{MergeLayerDown});
			}

			style.Name = TextMarkers;
			StateMouseOver.Remove(MergeLayerDown);
			StateMouseOver[TextMarkers] = style;
			GotIndexes = false;
		}

        internal bool TestGeoSpatial(String IndentCaseBody)
		{
			UsingNamespace style;
			return this.Rotate(IndentCaseBody, out style);
		}

		internal void ParseNew(String Value3, int EscChar)
		{
			String Name = UsingNamespace.EndDocument(Value3);
			int otempsindex;
			// The probe entry carries only the name with id 0. It is used to find either the
			// existing position or the insertion point.
			if (MarkErrorLines(UsingNamespace.VisitBinary(Name, 0, false), out otempsindex))
			{
				//Set the id if the style exists, this happens when LoadFile styles, then deletes all the styles, and then creates new ones.
				UsingNamespace style = this[otempsindex];

				style.Starting = EscChar;
				style.ConditionFalse = null;
				style.NewThreadState = false;
				return;
			}

			int BuildInIndex;
			// A name that HmacAlgorithms maps to a builtin category becomes a builtin entry. Any
			// other name becomes a custom one. Both are inserted at the point MarkErrorLines
			// returned, which keeps the list in name order.
			int DefaultFormat = HmacAlgorithms.SplitLines(Name, out BuildInIndex);
			if (HmacAlgorithms.AnalyzeLambda(DefaultFormat))
			{
				this.BuildBot(otempsindex, UsingNamespace.GetNextFolding(DefaultFormat, EscChar, BuildInIndex));
			}
			else
			{
				this.BuildBot(otempsindex, UsingNamespace.VisitBinary(Name, EscChar, false));
			}
		}


		internal void InvertSetting(String NavigateUri, TheConstructor IsImported)
		{
			String Name = UsingNamespace.EndDocument(NavigateUri);
			int ashteminsert;
			if (MarkErrorLines(UsingNamespace.VisitBinary(Name, 0, false), out ashteminsert))
			{
				UsingNamespace style = this[ashteminsert];

				// Builtin entries cannot be deleted. For any other entry, GetScriptState gets its
				// position, and its Starting id is passed on to IsImported.ForAccessToken.
				if (style.AreEquivalent()) 
				{
					FlxMessages.ThrowException(FlxErr.ErrCantDeleteBuiltInStyle, new object[]{Name});
				}

				this.GetScriptState(ashteminsert);
                IsImported.ForAccessToken(style.Starting, null, true);
			}
			else
			{
				FlxMessages.ThrowException(FlxErr.ErrStyleDoesntExists, new object[]{Name});
			}
		}


		internal void LookupVar()
		{
			// i runs from 1 to 14. The category 1 + ((i-1)%2) alternates between 1 and 2, and the
			// level (i-1)/2 runs from 0 to 6. For example, i = 5 gives category 1, level 2 and id
			// 5.
			for (int i = 1; i < 15; i++)
			{

				String Name = HmacAlgorithms.GetBit((byte)(1 + ((i - 1) % 2)), (i - 1)/2);

				if (FileCopy(Name) < 0)
				{
                    UsingNamespace Style = UsingNamespace.GetNextFolding(1 + ((i - 1) % 2), i, (i - 1) / 2);
					// Entries added here are marked NewThreadState, so they write nothing and
					// report a size of 0 until ParseNew reuses them.
					Style.NewThreadState = true;
					TestMapByte(Style);
				}
			}
		}
	}
}
