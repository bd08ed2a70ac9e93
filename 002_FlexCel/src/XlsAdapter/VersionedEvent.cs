/*
 * VersionedEvent keeps up to four HoganServices in a fixed array, one slot per TPanePosition value
 * cast to int. Slots are created lazily by OpenSCManager and GetInt16, and lookups treat a null
 * slot as empty. TestOfTypeB decides which slots apply for a given ActionSource. MakeRequestFor
 * and SetPath iterate the slots in AuthOffset order, acting only on slots that pass that test.
 * ApplyToHelper moves a single slot between positions 0 and 3.
 */
using System;
using FlexCel.Core;

#pragma warning disable 1591
namespace FlexCel.XlsAdapter
{
	#region CondFormatList
	internal class VersionedEvent
	{
		/// <summary>
		/// Four slots, indexed by the int value of a TPanePosition.
		/// </summary>
		readonly HoganServices[] FixedSysString;

		internal VersionedEvent()
		{
			FixedSysString = new HoganServices[4];
		}

		/// <summary>
		/// A null source yields null. Otherwise each slot is copied through
		/// HoganServices.BuildAllRoutes.
		/// </summary>
		internal static VersionedEvent AreEqual(VersionedEvent DoubleN)
		{
			if (DoubleN == null) return null;

			VersionedEvent Result = new VersionedEvent();
			for (int i = 0; i < Result.FixedSysString.Length; i++)
			{
				Result.FixedSysString[i] = HoganServices.BuildAllRoutes(DoubleN.FixedSysString[i]);
			}
			return Result;
		}

		/// <summary>
		/// Adds GenerateProcId from each slot that passes TestOfTypeB. For example, if only two
		/// slots pass, the result is the sum of their two values.
		/// </summary>
		internal long MakeRequestFor(ActionSource LoadedAssembly)
		{
			long Result = 0;

			for (int i = 0; i < FixedSysString.Length; i++)
			{
				if (TestOfTypeB(AuthOffset[i], LoadedAssembly))
					Result += FixedSysString[(int)AuthOffset[i]].GenerateProcId();
			}
			return Result;
		}

		/// <summary>
		/// A missing slot or a null ActionSource gives false. When WriteHandlers.HasValues, only
		/// the pane returned by CbSyms.BoxedArguments matches. Without CbSyms, the choice is left
		/// to CbSyms.GetMethodProps.
		/// </summary>
		internal bool TestOfTypeB(TPanePosition Object2, ActionSource StartTag)
		{
			if (FixedSysString[(int)Object2] == null || StartTag == null) return false;
			if (StartTag.WriteHandlers.HasValues)
			{
				if (StartTag.CbSyms == null) return false;
				return Object2 == StartTag.CbSyms.BoxedArguments();
			}
			if (StartTag.CbSyms == null)
			{
				//If there is no pane information, assume the upper left pane.
				if (Object2 == TPanePosition.UpperLeft) return true;
				return false;
			}
			return (StartTag.CbSyms.GetMethodProps(Object2));
		}

		/// <summary>
		/// Headliner values outside 0..3 are ignored. A missing slot is created before its data is
		/// added.
		/// </summary>
		internal void OpenSCManager(ReturnStrings HasChildNodes)
		{
			int Index = (int)HasChildNodes.Headliner;
			if (Index < 0 || Index > 3) return;
			if (FixedSysString[Index] == null) FixedSysString[Index] = new HoganServices();
			FixedSysString[Index].BeginExists(HasChildNodes);
		}

		/// <summary>
		/// Same bounds rule and lazy creation as OpenSCManager.
		/// </summary>
		internal void GetInt16(TPanePosition OldPlan, TXlsCellRange[] PaidDate, int DeviceInfo, int ClientUsername, int MovedItems)
		{
			int Index = (int)OldPlan;
			if (Index < 0 || Index > 3) return;
			if (FixedSysString[Index] == null) FixedSysString[Index] = new HoganServices();
			FixedSysString[Index].JsonBody(PaidDate, DeviceInfo, ClientUsername, MovedItems);
		}

		/// <summary>
		/// Fixes the order in which MakeRequestFor and SetPath visit the four panes.
		/// </summary>
		internal static readonly TPanePosition[] AuthOffset = {TPanePosition.UpperLeft, TPanePosition.UpperRight, TPanePosition.LowerLeft, TPanePosition.LowerRight};

		private HoganServices GetDirective(TPanePosition IdHack)
		{
			int Index = (int)IdHack;
			if (Index < 0 || Index > 3) return null;
			if (FixedSysString[Index] == null) return null;
			return FixedSysString[Index];
		}

		internal TXlsCellRange[] TestWhere(TPanePosition CanInvoke)
		{
			HoganServices Condition = GetDirective(CanInvoke);
			if (Condition == null) return null;
			return Condition.UpsertData();
		}

		internal TCellAddress SessionEnded(TPanePosition DivisibleBy)
		{
			HoganServices Item = GetDirective(DivisibleBy);
			if (Item == null) return null;
			return Item.AssertRegister();
		}

		internal int LoadImage(TPanePosition GitRepoRoot)
		{
			HoganServices Item = GetDirective(GitRepoRoot);
			if (Item == null) return 0;
			return Item.TestMaxUtc();
		}

		/// <summary>
		/// Writes each applicable slot, passing the pane value as a byte.
		/// </summary>
		internal void SetPath(ProductsModule EventSourcing, DockToolButton ListStore, ActionSource SequenceNumber)
		{
			for (int i = 0; i < FixedSysString.Length; i++)
			{
				if (TestOfTypeB(AuthOffset[i], SequenceNumber))
				{
					byte Id = (byte)AuthOffset[i];
					FixedSysString[(int)AuthOffset[i]].SwitchOut(EventSourcing, ListStore, Id);
				}
			}
		}

		/// <summary>
		/// Only slot 3 is used here, and nothing happens when it is empty.
		/// </summary>
		internal void OpenFiles(TextAnalysis LoginLinkText, CaptureNetwork CacheKey)
		{
			HoganServices LowerRight = FixedSysString[3];
			if (LowerRight == null)
				return;

			LowerRight.ReadEvents(LoginLinkText, CacheKey);
		}


		/// <summary>
		/// In the true case, slot 3 becomes slot 0 and slots 1 to 3 are cleared. In the false case,
		/// slot 0 becomes slot 3 and slots 0 to 2 are cleared.
		/// </summary>
		internal void ApplyToHelper(bool CurrentProcess)
		{
			if (CurrentProcess) //double to single
			{
				FixedSysString[0] = FixedSysString[3];
				for (int i = 1; i < 4; i++)
				{
					FixedSysString[i] = null;
				}
				return;
			}
			//single to double
			FixedSysString[3] = FixedSysString[0];
			for (int i = 0; i < 3; i++)
			{
				FixedSysString[i] = null;
			}
		}
	}
	#endregion
}
