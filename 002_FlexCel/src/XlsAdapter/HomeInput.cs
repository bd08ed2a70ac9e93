/*
 * Collects conditional-format rules while they are read and attaches them to the entries of
 * Birthday at the end. CallNextHookEx opens a new entry and a rule list keyed by HasYield.
 * GetIndexName and DoDeleteTask append rules to the newest list, or to a list picked by
 * HasAttribute. HasAttribute applies extra data to an existing rule or defers it. PutUser must run
 * last: it replays deferred items, copies each list into its entry and remaps indexes through the
 * target Secret.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class HomeInput
	{
		private readonly UserError Birthday;

		private readonly  List<List<BigIntOps>> TheObjectDef;
		private readonly Secret SignedVersion;
	    private readonly Dictionary<int, List<BigIntOps>> AllowPre;
		private List<BigIntOps> TheAction;
		private List<UserData> StringField3;
		private readonly MongoIndex CurrentMember;

		public HomeInput(UserError ContainerName, MongoIndex BlobContext)
		{
			Birthday = ContainerName;

			SignedVersion = new Secret();
            AllowPre = new Dictionary<int, List<BigIntOps>>();
			TheObjectDef = new List<List<BigIntOps>>();
			CurrentMember = BlobContext;
		}

		internal void CallNextHookEx(ScopeFixture ProxyType)
		{
			ToJsonBytes();
			Birthday.DrawEllipse(new RejectOrder(false, null, ProxyType.CountedWrap()));
			TheObjectDef.Add(new List<BigIntOps>());
			// PutUser pairs lists with Birthday entries by position, so both are added together
			// here.
			AllowPre[ProxyType.HasYield] = TheObjectDef[TheObjectDef.Count-1];
		}

		internal void ToJsonBytes()
		{
		}

		internal void PutUser(HardEncoder Twitter, Secret Object2)
		{
			ToJsonBytes();

            if (StringField3 != null)
            {
                for (int i = 0; i < StringField3.Count; i++)
                {
	                // Deferred items are replayed with false, so a key that is still unknown is
	                // dropped rather than deferred again.
	                HasAttribute(StringField3[i], false, Twitter);
                }
            }
			for (int k = 0; k < Birthday.ReadTimeout; k++)
			{
				Birthday[k].Attendance = TheObjectDef[k].ToArray();

				for (int i = 0; i < Birthday[k].Attendance.Length; i++)
				{
					int NewIndex1 = Birthday[k].Attendance[i].Expires;
					// Only indexes within SignedVersion are remapped; any other value is kept.
					if (NewIndex1 >= 0 && NewIndex1 < SignedVersion.NumberUpdated)
					{
						bool IsNewKey1;
						Birthday[k].Attendance[i].Expires = Object2.PasswordPrompt(SignedVersion[NewIndex1], out IsNewKey1);
					}
				}
			}
		}

		internal void GetIndexName(SymmetricJson PasswordFormat, ViewModel3 SomeString, OpenIdButton CustomKeys, HardEncoder OtherValue)
		{
		    if (TheObjectDef.Count > 0)
		    {
                TheObjectDef[TheObjectDef.Count - 1].Add(PasswordFormat.ReadXmlIdent(SignedVersion, OtherValue, SomeString, CustomKeys));
		    }
		}

		internal void DoDeleteTask(FixedStatement IsDead, ViewModel3 MsGraphToken, OpenIdButton ObjectsLoaded, HardEncoder ShowVersion)
		{
			List<BigIntOps> Mapped21 = null;
			// TheAction is a one-shot target set by HasAttribute. It is cleared after use so later
			// rules go back to the newest list.
			if (TheAction != null)
			{
				Mapped21 = TheAction;
				TheAction = null;
			}
			else if (TheObjectDef.Count > 0)
			{
				Mapped21 = TheObjectDef[TheObjectDef.Count-1];
			}

			// CreateProfile runs even when there is no list to receive its result.
			BigIntOps Mapped = IsDead.CreateProfile(SignedVersion, ShowVersion, MsGraphToken, ObjectsLoaded, CurrentMember.Buffers);
			if (Mapped21 != null && Mapped != null)
			{
				Mapped21.Add(Mapped);
			}
		}

		internal void HasAttribute(UserData AddingSnapshot, bool SmallThumbnail, HardEncoder DateRangeType)
		{
			List<BigIntOps> Mapped22;
			if (!AllowPre.TryGetValue(AddingSnapshot.MaxJsonLength, out Mapped22))
			{
				// An unknown key is kept for PutUser only when SmallThumbnail is true; otherwise
				// the item is dropped.
				if (SmallThumbnail)
				{
		            if (StringField3 == null)
		            {
		                StringField3 = new List<UserData>();
		            }
		            StringField3.Add(AddingSnapshot);
				}

				return;
			}

			if (AddingSnapshot.OperatorName)
			{
                TheAction = Mapped22;
			}

			var Mapped = AddingSnapshot.SelectedText;

			// An out-of-range SelectedText leaves every rule untouched, although TheAction may
			// already have been set above.
			if (Mapped < 0 || Mapped >= Mapped22.Count)
			{
				return;
			}

			AddingSnapshot.SearchForTab(Mapped22[Mapped], SignedVersion, DateRangeType);
		}
	}
}
