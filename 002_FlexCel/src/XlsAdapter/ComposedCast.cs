/*
 * Record that holds one SqlObservable value and a TDrawingGroupCache, and writes them out as
 * record 4197. Both constructors start with an empty cache. GetCompiler fills the cache from a run
 * of following records. The size methods add fixed counts to the cache's own sizes.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class ComposedCast :SetUpFixture
	{
		#region Private Fields
		internal SqlObservable HoverLogic;
		internal TDrawingGroupCache AppNLogOutput;
		#endregion

		#region Constructors

		internal ComposedCast(SqlObservable first)
		{
			HoverLogic = first;
			AppNLogOutput = new TDrawingGroupCache();
		}

		/// <summary>
		/// Parses HoverLogic from offset 0 of buff1; identifier is not used.
		/// </summary>
		internal ComposedCast(int identifier, byte[] buff1)
			: this((SqlObservable)MergeResult.RunAndWait(buff1, 0))
		{
		}
		#endregion

		protected override SetUpFixture NeedsDummy(HorzJoinRec Arguments)
		{
			// The copy starts with its own new cache and UpdateWiki is given this record's cache,
			// so the two objects never hold the same cache instance.
			ComposedCast ret = new ComposedCast(HoverLogic);
			ret.AppNLogOutput.UpdateWiki(AppNLogOutput, Arguments);
			return ret;
		}

		internal override void IsMinima(RenderStatus DefaultCreator, BsonInfo BaseText, int ValueIndex)
		{
			DefaultCreator.ParseComment(4197, 2);
			// checked makes this throw OverflowException when HoverLogic is outside 0 to 65535.
			DefaultCreator.CalcChunkNum(checked((ushort)((int)HoverLogic)));
			AppNLogOutput.FromServiceXml(DefaultCreator, BaseText, null);
		}

		internal override int OnEndRequest()
		{
			return checked(6 + (int)AppNLogOutput.AddReader(null));
		}

		internal override int IndexOf()
		{
			return checked(2 + (int)AppNLogOutput.FromNewFormat());
		}

		#region Properties

		internal override int WaitingForLock
		{
			get { return 4197; }
		}
		#endregion

		internal void GetCompiler(DatePrompt SmtpPassword, LightenBlendOp MyAddress, CV_Line_Flags ByteProperty)
		{
			// Loops only while the id read through ByteProperty is one of the four accepted by
			// AddTopLevel; RightBalance has to move that id on, or the loop does not end.
			while (AddTopLevel((TXlsRecordId)ByteProperty.XmlObject.MenuCategory))
			{
				KayakRegistry sessionKeepAlive = ByteProperty.RightBalance(MyAddress);
				AppNLogOutput.BaseCtorCall(new Immortal(MyAddress.PriorityField, MyAddress.UsingScopes, sessionKeepAlive),
 MyAddress.HttpOnlyToken);
			}
		}

		private static bool AddTopLevel(TXlsRecordId PreviousPath)
		{
			switch (PreviousPath)
			{
				case TXlsRecordId.ResultSet:
					return true;
				case TXlsRecordId.InvalidClient:
					return true;
				case TXlsRecordId.AutoContinue:
					return true;
				case TXlsRecordId.CModOpt:
					return true;
				default:
					return false;
			}
		}

		internal void GetRoutes(int IsUnique)
		{
			AppNLogOutput.ReadFloat(IsUnique);
		}
	}
}
