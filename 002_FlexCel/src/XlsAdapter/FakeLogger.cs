/*
 * Wraps an optional TProtection and exposes some of its members behind null checks. With no
 * TProtection, PagesUsed is empty, TildeToken is null, GetJobDetail does nothing and ConcatLines
 * returns false. IsNotDynamic returns CommentParser.ModifyRoute(), or 0 while no CommentParser is
 * assigned.
 */
using FlexCel.Core;
using FlexCel.Render;
using FlexCel.Pdf;

namespace FlexCel.XlsAdapter
{
	internal class FakeLogger
	{
		[Borrower]
		private readonly FlexCel.Core.TProtection ImagePath;

		internal string PagesUsed;

		internal MultiIndexBase CommentParser;

		internal int ReadSide;


		internal FakeLogger(FlexCel.Core.TProtection IsDeferred)
		{
			ImagePath = IsDeferred;
			if (ImagePath == null)
			{
				PagesUsed = string.Empty;
			}
			else
			{
				// Copied once here, so a later change to OpenPassword does not show in PagesUsed.
				PagesUsed = ImagePath.OpenPassword;
			}
		}

		internal int IsNotDynamic()
		{
			if (CommentParser != null)
			{
				return CommentParser.ModifyRoute();
			}

			return 0;
		}

		public FlexCel.Core.ExcelFile TildeToken
		{
			get
			{
				if (ImagePath == null)
				{
					return null;
				}
				return ImagePath.ExceptionText;
			}
		}

		public void GetJobDetail(FlexCel.Core.OnPasswordEventArgs IsDocumentType)
		{
			if (ImagePath == null)
			{
				return;
			}
			ImagePath.Unsubscribe(IsDocumentType);
		}


		public bool ConcatLines()
		{
			if (ImagePath == null)
			{
				return false;
			}
			return ImagePath.AssignedOnPassword();
		}
	}
}
