/*
 * Collects the resources used by a PDF content stream and writes them as one Resources dictionary.
 * Named entries go into a HashSetList; images, patterns and the other item kinds go into lists
 * kept sorted by their CompareTo, and each item is added only if no equal item is already present.
 * TerminatePacks writes the Resources key, opens a dictionary, and lets Substitute write the
 * entries, images, pattern-related lists and wrappers in that order before closing it.
 */
using System;
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Organizes instances of all the resources to be used in a PDF file.
	/// </summary>
	internal class PdbFunction
    {
        #region Variables
        private readonly HashSetList Entries = new HashSetList();

        /// <summary>
        /// The sorted list of images. It's a sorted list to
        /// avoid writing duplicated images when not needed.
        /// </summary>
        private readonly List<FooDto> Images = new List<FooDto>();

        private readonly List<IsAjaxRequest> AjaxRequests = new List<IsAjaxRequest>();

        /// <summary>
        /// The sorted list of patterns. It's a sorted list to
        /// avoid writing duplicated patterns when not needed.
        /// </summary>
        private readonly List<VersionInfo> Patterns = new List<VersionInfo>();

        private readonly List<ReadEventsBody> EventBodies = new List<ReadEventsBody>();

        private readonly List<GroupJoin> Joins = new List<GroupJoin>();

        private readonly List<SortByWrapper> Wrappers = new List<SortByWrapper>();
        #endregion

        #region Methods
        public void ValidateIndex(string name, EdgeDetectData value)
        {
            Entries[name] = value;
        }

        internal void CloseBrace(FooDto image)
        {
            // BinarySearch with a null comparer uses Comparer<FooDto>.Default, which calls
            // CompareTo. A miss returns the complement of the insertion point: in [A, C],
            // searching for B returns ~1 and B is inserted at 1. An equal item is found instead,
            // so the new one is dropped and the first instance is kept.
            int i = Images.BinarySearch(0, Images.Count, image, null);
            if (i < 0)
            {
                Images.Insert(~i, image);
            }
        }

        internal void EnumMembers(IsAjaxRequest item)
        {
            // The other add methods follow the same pattern, and their item types must compare
            // through IComparable or the default comparer throws.
            int i = AjaxRequests.BinarySearch(0, AjaxRequests.Count, item, null);
            if (i < 0)
            {
                AjaxRequests.Insert(~i, item);
            }
        }

        internal void GetObjectsSize(VersionInfo pattern)
        {
            int i = Patterns.BinarySearch(0, Patterns.Count, pattern, null);
            if (i < 0)
            {
                Patterns.Insert(~i, pattern);
            }
        }

        internal void FixupElement(ReadEventsBody item)
        {
            int i = EventBodies.BinarySearch(0, EventBodies.Count, item, null);
            if (i < 0)
            {
                EventBodies.Insert(~i, item);
            }
        }

        internal void Test3655Case3(SortByWrapper item)
        {
            int i = Wrappers.BinarySearch(0, Wrappers.Count, item, null);
            if (i < 0)
            {
                Wrappers.Insert(~i, item);
            }
        }

        internal void GetVars(GroupJoin item)
        {
            int i = Joins.BinarySearch(0, Joins.Count, item, null);
            if (i < 0)
            {
                Joins.Insert(~i, item);
            }
        }

        internal void TerminatePacks(ModuleWriter stw, ActivityDay pw, ref int index)
        {
            ListComparer.UpdateRelease(stw, TPdfTokens.GetString(TPdfToken.ResourcesName));

            DefaultSource.Invert(stw);
            Substitute.UrlEncode(stw, pw, Entries);
            Substitute.FromDirectory(stw, pw, Images);
            // index is passed by reference, so changes made by Substitute.SetSourceValue reach the
            // caller.
            Substitute.SetSourceValue(stw, pw, AjaxRequests, Patterns, EventBodies, ref index);
            Substitute.AssertValid(stw, pw, Wrappers);
            DefaultSource.ProcessSend(stw);
        }
        #endregion
    }
}
