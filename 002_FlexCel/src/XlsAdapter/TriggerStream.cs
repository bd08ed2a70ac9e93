/*
 * Maps sheet names to sheet indexes and keeps those indexes in step as sheets are added, removed
 * or renamed. Adding or removing a sheet shifts by one the indexes of the names read from the
 * RequestFixture entries after the given position. Name lookups either return -1 or report an
 * error when the name is unknown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class TriggerStream
	{
		protected TableQuery IsRunningDebug;

		internal TriggerStream()
		{
			IsRunningDebug = new TableQuery();
		}

		/// <summary>
		/// An unknown name gives -1 instead of an error.
		/// </summary>
		internal int this[string DataSize]
		{
			get
			{
				int sheet;
				if (!IsRunningDebug.TryGetValue(DataSize, out sheet)) return -1;
				return sheet;
			}
		}

		internal void ReceiveAsync()
		{
			IsRunningDebug.Clear();
		}

		internal int StartYear
		{ get { return IsRunningDebug.Count; } }

		/// <summary>
		/// The later sheets are shifted before the new name is added, so the new entry itself is
		/// not shifted.
		/// </summary>
		internal void UpdateRotation(RequestFixture IsStaticCall, int IncrementValue, string BreakAfter, int InMainThread)
		{
			if(IsRunningDebug.ContainsKey(BreakAfter))
				PartialInvoker.BinaryGcd(XlsErr.ErrDuplicatedSheetName, BreakAfter);

			EscapeHtml(IsStaticCall, IncrementValue, 1);
			IsRunningDebug.Add(BreakAfter, InMainThread);
		}

		/// <summary>
		/// Applies Excel's sheet name rules: at most 31 characters, none of / \ ? [ ] *, a colon
		/// turned into a dot, and no apostrophe at either end. An empty name becomes a single
		/// space, and "'" becomes "_".
		/// </summary>
		internal static string NewPartition(string UseSsl)
		{
			string s = UseSsl.Substring(0, Math.Min(31, UseSsl.Length));
            s = s.Replace("/", "_").Replace("\\", "_").Replace("?", "_").Replace("[", "_").Replace("]", "_").Replace("*", "_").Replace(":", ".");
			if (s.Length == 0) s = " ";
			if (s.EndsWith("'", StringComparison.Ordinal)) s = s.Substring(0, s.Length - 1) + "_";
            if (s.StartsWith("'", StringComparison.Ordinal)) s = "_" + s.Substring(1, s.Length - 1);
			return s;
		}

		/// <summary>
		/// Starts at count + 1. For example, with three names and the prefix "Sheet", it tries
		/// "Sheet4", then "Sheet5", and so on until one is free.
		/// </summary>
		internal string TestBadDivides(RequestFixture DefaultOffset, int ContainerPath, string ConfigLock, int IsBsonArray)
		{
			int n = IsRunningDebug.Count + 1;
			string NewContent;
			do
			{
				NewContent = ConfigLock + n.ToString(CultureInfo.InvariantCulture);
				n++;
			} while (IsRunningDebug.ContainsKey(NewContent));

			UpdateRotation(DefaultOffset, ContainerPath, NewContent, IsBsonArray);
			return NewContent;
		}

		internal void SmartParse(string DeviceInfo, RequestFixture Extends, int ButtonText)
		{
			IsRunningDebug.Remove(DeviceInfo);
			// Sheets after the removed one move down by one.
			EscapeHtml(Extends, ButtonText + 1, -1);
		}

		private void EscapeHtml(RequestFixture OnSerialized, int UserErrorIcon, int ToPath)
		{
			if (OnSerialized == null) return;
			for (int i = UserErrorIcon; i < OnSerialized.InvalidScheme; i++)
			{
				string name = OnSerialized[i].RequestedSeats;
				IsRunningDebug[name] += ToPath;
			}
		}

		/// <summary>
		/// A rename keeps the index. Passing null to UpdateRotation adds the new name back without
		/// shifting any other sheet.
		/// </summary>
		internal void InOrder(string IsInDesignTool, string MinLevel)
		{
			if (IsInDesignTool == MinLevel) return;
			int n = IsRunningDebug[IsInDesignTool];

			int sheet;
			if (IsRunningDebug.TryGetValue(MinLevel, out sheet)) 
			{
				if (sheet != n)
				    PartialInvoker.BinaryGcd(XlsErr.ErrDuplicatedSheetName, MinLevel);
			}

			IsRunningDebug.Remove(IsInDesignTool);
			UpdateRotation(null, 0, MinLevel, n);
		}

		internal int DidTagsChange(string SpecialsBag)
		{
			int sheet;
			if (!IsRunningDebug.TryGetValue(SpecialsBag, out sheet)) FlxMessages.ThrowException(FlxErr.ErrInvalidSheet, SpecialsBag);
			return sheet;
		}
	}
}
