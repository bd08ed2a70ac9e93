/*
 * Gives each distinct HtmlElement one clip name: CreateFSM reuses the id of an element already
 * stored, or else appends it with ids counted from 1, and CreateRevert turns an id into Prefix
 * plus "clip" plus at least two digits. The indexer reads from 0, so id n is this[n - 1].
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Render
{
	internal class ActionFilter
	{
		private readonly string Prefix;
		private readonly Dictionary<HtmlElement, int> ClipIndex = new Dictionary<HtmlElement, int>();
		private readonly List<HtmlElement> Clips = new List<HtmlElement>();

		internal ActionFilter(string Diagnostics)
		{
			// A null prefix becomes empty, so names begin with "clip".
			if (Diagnostics == null)
			{
				Prefix = "";
				return;
			}
			Prefix = Diagnostics;
		}

		internal string CreateFSM(HtmlElement IsLocked)
		{
			int existing;
			if (ClipIndex.TryGetValue(IsLocked, out existing)) return CreateRevert(existing);
			Clips.Add(IsLocked);
			ClipIndex[IsLocked] = Clips.Count;
			return CreateRevert(Clips.Count);
		}

		public string CreateRevert(int QueueCount)
		{
			return Prefix + "clip" + QueueCount.ToString("00");
		}

		public int ReadLocalTime
		{
			get { return Clips.Count; }
		}

		public HtmlElement this[int Parents]
		{
			get { return Clips[Parents]; }
		}
	}
}
