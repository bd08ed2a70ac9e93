/*
 * Writes a transparency graphics state into PDF output. This is a resource entry naming the state,
 * a dictionary object holding an alpha value and, when mask content is present, a luminosity soft
 * mask whose group is a separate form object. GetIsEnabled reserves the state's object id on first
 * use and writes a reference to it. AsPostAsync later writes that object, then calls BeginArray
 * for the mask form, whose id AsPostAsync reserves itself. CompareTo orders states so that equal
 * ones sort together.
 */
using System;
using FlexCel.Core;
namespace FlexCel.Pdf
{
	internal partial class AttrSlotSym: IComparable
	{
		private readonly int OnceOnly;
		private int TreeNodes;
		[ShouldBeReadOnly]
		private ShortParser AlwaysVisible;
		private readonly string FormData;

		/// <summary>
		/// Object id of the mask form, set only in AsPostAsync, so BeginArray must run after it.
		/// </summary>
		private int CharRight;
		private readonly int Conical;
		private readonly TPdfToken Filter4;

		public AttrSlotSym(int OhlohUser, int MyCollection, TPdfToken AnythingElse, ShortParser IsComment, string PreviewLink)
		{
			OnceOnly = OhlohUser;
			Conical = MyCollection;
			Filter4 = AnythingElse;
			AlwaysVisible = IsComment;
			FormData = PreviewLink;
		}

		public void TestMinusZero(SimpleObjectC MagicDate)
		{
			TableItem.FindModelType(MagicDate, LogFactory + " " + TPdfTokens.GetString(TPdfToken.Commandgs));
		}

		public void GetIsEnabled(SimpleObjectC Unchecked, ArraySeq_bool ServerInstance)
		{
			TableItem.Authenticate(Unchecked, LogFactory + " ");
			// The id is reserved once and reused, so every reference and the object written by
			// AsPostAsync carry the same number.
			if (TreeNodes <= 0)
				TreeNodes = ServerInstance.VerifyToken();
			CV_fldattr.GetViewSource(Unchecked, TreeNodes);
		}

		public void AsPostAsync(SimpleObjectC Scalar, ArraySeq_bool MethodFlags)
		{
			CV_fldattr.SetIsChecked(MethodFlags, Scalar, TreeNodes);

			ReplayStorage.InferWithType(Scalar);
			ReplayStorage.CreateEventA(Scalar, TPdfToken.TypeName, TPdfToken.ExtGStateName);
			// Alpha is kept as 0 to 255 and written scaled to 0 to 1; for example 255 gives 1.0
			// and 51 gives 0.2.
			ReplayStorage.ShowNodes(Scalar, Filter4, OAuthProvider.FindBundle(Conical / 255.0));

			if (AlwaysVisible.Linked != null)
			{
				// A fresh id is reserved for the mask form each time this runs with mask content
				// present.
				CharRight = MethodFlags.VerifyToken();
				TableItem.FindModelType(Scalar, TPdfTokens.GetString(TPdfToken.SMaskName));

				ReplayStorage.InferWithType(Scalar);
				ReplayStorage.CreateEventA(Scalar, TPdfToken.TypeName, TPdfToken.MaskName);
				ReplayStorage.CreateEventA(Scalar, TPdfToken.SName, TPdfToken.LuminosityName);
				TableItem.Authenticate(Scalar, TPdfTokens.GetString(TPdfToken.GName) + " ");
				CV_fldattr.GetViewSource(Scalar, CharRight);
				ReplayStorage.ForwardEmail(Scalar);
			}
			// Closes the outer dictionary; the call above closed the nested mask dictionary.
			ReplayStorage.ForwardEmail(Scalar);
			CV_fldattr.TestBookmark(Scalar);

			// The form object is written only after this object is finished, because BeginArray
			// opens a new object.
			if (AlwaysVisible.Linked != null)
				BeginArray(Scalar, MethodFlags);
		}

		public void BeginArray(SimpleObjectC IsNonUserCode, ArraySeq_bool ResponseText)
		{
			CV_fldattr.SetIsChecked(ResponseText, IsNonUserCode, CharRight);
			ReplayStorage.InferWithType(IsNonUserCode);
			// Length is the character count of the mask content, which is written as the body
			// below.
			ReplayStorage.MultiLanguage(IsNonUserCode, TPdfToken.LengthName, AlwaysVisible.Linked.Length);
			ReplayStorage.CreateEventA(IsNonUserCode, TPdfToken.TypeName, TPdfToken.XObjectName);
			ReplayStorage.CreateEventA(IsNonUserCode, TPdfToken.SubtypeName, TPdfToken.FormName);
			ReplayStorage.ShowNodes(IsNonUserCode, TPdfToken.BBoxName, FormData);

			TableItem.FindModelType(IsNonUserCode, TPdfTokens.GetString(TPdfToken.GroupName));

			ReplayStorage.InferWithType(IsNonUserCode);
			ReplayStorage.CreateEventA(IsNonUserCode, TPdfToken.CSName, TPdfToken.DeviceGrayName);
			ReplayStorage.CreateEventA(IsNonUserCode, TPdfToken.SName, TPdfToken.TransparencyName);
			ReplayStorage.ForwardEmail(IsNonUserCode);

			if (AlwaysVisible.Timezone != null)
			{
				TableItem.FindModelType(IsNonUserCode, TPdfTokens.GetString(TPdfToken.ResourcesName));
				ReplayStorage.InferWithType(IsNonUserCode);
				// The callback receives the same writer and id source, and its returned text is
				// written inside the Resources dictionary.
				TableItem.Authenticate(IsNonUserCode, AlwaysVisible.Timezone(IsNonUserCode, ResponseText));
				ReplayStorage.ForwardEmail(IsNonUserCode);
			}

			ReplayStorage.ForwardEmail(IsNonUserCode);
			FieldAccessor.ColumnText(IsNonUserCode);
			TableItem.Authenticate(IsNonUserCode, AlwaysVisible.Linked);
			FieldAccessor.AddOnce(IsNonUserCode);
			CV_fldattr.TestBookmark(IsNonUserCode);
		}

		#region IComparable Members
		/// <summary>
		/// Orders by alpha, then key, then mask content and bounding box ordinally, so equal states sort together.
		/// Non-matching objects sort first.
		/// </summary>
		public int CompareTo(object CanTransform)
		{
			AttrSlotSym other = CanTransform as AttrSlotSym;
			if (other == null) return -1;

			int res = Conical.CompareTo(other.Conical);
			if (res != 0) return res;
			res = Filter4.CompareTo(other.Filter4);
			if (res != 0) return res;
			// CompareOrdinal places null before any string and treats two nulls as equal; object
			// ids are not compared, so states that differ only by id compare as 0.
			res = String.CompareOrdinal(AlwaysVisible.Linked, other.AlwaysVisible.Linked);
			if (res != 0) return res;
			res = String.CompareOrdinal(FormData, other.FormData);
			if (res != 0) return res;

			return 0;
		}
		#endregion
	}
}
