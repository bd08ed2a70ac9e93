/*
 * Immutable record of seventeen values: six ints, five strings, two flags, a size, a point, a
 * rectangle and an image format. Each value is fixed at construction and read through its own
 * readonly field.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class LevelsEffect
	{
		/// <summary>
		/// Parameters map to fields in order, except that the point BasePath goes to CachedLength
		/// and the rectangle WhileToken goes to ProtectThunk, even though the fields declare the
		/// rectangle first.
		/// </summary>
		internal LevelsEffect(int KnownKeys, int AllRules, int IsSynchronized, int CredentialData, string FooDependency, bool SubJoinQuery, bool NoEncryption, int NullTwo, TUISize FamilyName, TPointF BasePath, TUIRectangle WhileToken, string OnSerializing, string MovedItems, string Deletions, int Runner, THtmlImageFormat BufferState, string UserInfo)
		{
			this.Character = KnownKeys;
			this.DefaultPort = AllRules;
			this.Modifier = IsSynchronized;
			this.EnabledDefault = CredentialData;
			this.CopyId = FooDependency;
			this.LastCall = SubJoinQuery;
			this.EmptyVersion = NoEncryption;
			this.PromptTags = NullTwo;
			this.ReplayedOtp = FamilyName;
			this.ProtectThunk = WhileToken;
			this.CachedLength = BasePath;
			this.ModulusRole = OnSerializing;
			this.DarkResource = MovedItems;
			this.Replies = Deletions;
			this.BinFolder = Runner;
			this.MyType = BufferState;
			this.Delete3 = UserInfo;
		}

		/// <summary>
		/// Every field is readonly, so a different value needs a new instance built through this
		/// constructor.
		/// </summary>
		internal readonly int Character;

		internal readonly int DefaultPort;

		internal readonly int Modifier;

		internal readonly int EnabledDefault;

		internal readonly string CopyId;

		internal readonly bool LastCall;

		internal readonly bool EmptyVersion;

		internal readonly int PromptTags;

		internal readonly TUISize ReplayedOtp;

		internal readonly TUIRectangle ProtectThunk;

		internal readonly TPointF CachedLength;

		internal readonly string ModulusRole;

		internal readonly string DarkResource;

		internal readonly string Replies;

		internal readonly int BinFolder;

		internal readonly THtmlImageFormat MyType;

		internal readonly string Delete3;
	}
}
