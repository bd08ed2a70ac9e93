/*
 * Keeps the root of a MemberInfoDto tree and forwards inserts and queries to it. Each insert
 * stores the returned node as the new root, because an out-of-bounds item builds a parent. Queries
 * on an empty tree return null.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	internal class SomethingA<T> where T : AlphaFixture
	{
		private MemberInfoDto<T> ImageSep;

		public void AsArraySegment(T RChevronToken)
		{
			if (ImageSep == null)
			{
				ImageSep = new MemberInfoDto<T>(RChevronToken);
				return;
			}
			ImageSep = ImageSep.GetMessageById(RChevronToken);
		}

		public List<T> GetActiveFrame(int SpriteImage, int IsDistinct, out AlphaFixture WindowTitle)
		{
			if (ImageSep == null)
			{
				WindowTitle = null;
				return null;
			}
			return ImageSep.SetupWatchers(SpriteImage, IsDistinct, out WindowTitle);
		}

		internal void SimpleEdit1()
		{
			// The next insert starts a fresh leaf.
			ImageSep = null;
		}

		internal void RemoveInstance(int ResponseLength, int ImageLinks, int NotNullTwo, int MinifyOutput, bool OwnerName, Action<T> Modifier)
		{
			if (ImageSep == null) return;
			ImageSep.OpenAssembly(ResponseLength, ImageLinks, NotNullTwo, MinifyOutput, OwnerName, Modifier);
		}
	}
}
