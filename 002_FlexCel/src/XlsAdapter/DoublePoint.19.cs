/*
 * Holds a list of StreamPosition items together with a flag, a StartBuilder and a MemberRefProps.
 * Apart from the copy method and the MemberRefProps update, every method forwards one call, with
 * its arguments unchanged, to each non-null item in list order. PhaseOne combines the items'
 * answers into one result. FirstReadMore produces a deep copy by calling each part's own copy
 * method.
 */
using System.Collections.Generic;
using FlexCel.Core;
namespace FlexCel.XlsAdapter
{
	internal class DoublePoint
	{
		internal readonly List<StreamPosition> AngleValue = new List<StreamPosition>();
		internal bool FloatRect;
		internal StartBuilder ClientJoin;
		public MemberRefProps RoleId;


		/// <summary>
		/// ClientJoin must be non-null, because its copy method is called without a check. List
		/// capacity is preserved in the copy.
		/// </summary>
		internal DoublePoint FirstReadMore()
		{
			DoublePoint Result = new DoublePoint();
			Result.AngleValue.Capacity = AngleValue.Capacity;
			for (int i = 0; i < AngleValue.Count; i++)
			{
				Result.AngleValue.Add(AngleValue[i].PromptToHandle());
			}
			Result.FloatRect = FloatRect;
			Result.ClientJoin = ClientJoin.FindSegment();
			Result.RoleId = MemberRefProps.MaybeClrType(RoleId);
			return Result;
		}

		/// <summary>
		/// Passes the field by ref, so SendChange can replace the MemberRefProps instance itself.
		/// </summary>
		internal void HasNewUrl(TXlsxValueAxis ExpiresIn)
		{
			MemberRefProps.SendChange(ref RoleId, ExpiresIn);
		}

		internal void BindTake(TXlsCellRange RangeValidator, int AboutMe, int AnyChar, MessageSender AllValues)
		{
			for (int i = 0; i < AngleValue.Count; i++)
			{
				if (AngleValue[i] != null)
				{
					AngleValue[i].TestFindType(RangeValidator, AboutMe, AnyChar, AllValues);
				}
			}
		}

		internal void ConvertAlias(TXlsCellRange RetentionDays, int NewEventStatus, int IsDesktopWin32, MessageSender ReturnToUrl)
		{
			for (int i = 0; i < AngleValue.Count; i++)
			{
				if (AngleValue[i] != null)
				{
					AngleValue[i].OrderAndJoint(RetentionDays, NewEventStatus, IsDesktopWin32, ReturnToUrl);
				}
			}
		}

		internal void AppRelative(string IsSharedKey, string ParentProperty)
		{
			for (int i = 0; i < AngleValue.Count; i++)
			{
				if (AngleValue[i] != null)
				{
					AngleValue[i].GetOperator(IsSharedKey, ParentProperty);
				}
			}
		}

		internal void ToFullPath(MessageSender NSDiag)
		{
			for (int i = 0; i < AngleValue.Count; i++)
			{
				if (AngleValue[i] != null)
				{
					AngleValue[i].GetTrigger(NSDiag);
				}
			}
		}

		internal void FromSource()
		{
			for (int i = 0; i < AngleValue.Count; i++)
			{
				if (AngleValue[i] != null)
				{
					AngleValue[i].EncryptWith();
				}
			}
		}

		internal void DoInserts(int ResourceId, int NotMapped2, MessageSender IsDisplayClass)
		{
			for (int i = 0; i < AngleValue.Count; i++)
			{
				if (AngleValue[i] != null)
				{
					AngleValue[i].ObjectFromYaml(ResourceId, NotMapped2, IsDisplayClass);
				}
			}
		}
		/// <summary>
		/// Returns true as soon as one non-null item's CreateSeed reports true. Later items are
		/// then not asked, and an empty list gives false.
		/// </summary>
		internal bool PhaseOne()
		{
			for (int i = 0; i < AngleValue.Count; i++)
			{
				if (AngleValue[i] != null && AngleValue[i].CreateSeed())
				{
					return true;
				}
			}
			return false;
		}
	}
}
