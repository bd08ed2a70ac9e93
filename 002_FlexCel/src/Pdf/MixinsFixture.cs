using FlexCel.Core;
#if (WPF)
#endif

namespace FlexCel.Pdf
{
	internal class MixinsFixture:
        Examples
	{
        private PluginFixture[] EventId0;
        private PluginFixture[] OpenIdProvider;
        private ushort[] TheAction;

        #region Private Methods
        internal void CreateBlob(int NumPages)
        {
            this.EventId0 = new PluginFixture[NumPages];
        }

        internal void SetupInput(int Statuses)
        {
            this.OpenIdProvider = new PluginFixture[Statuses];
        }

        internal void GetPEKind(int DeclaredKeys, PluginFixture Mapped3)
        {
            this.EventId0[DeclaredKeys] = Mapped3;
        }

        internal void AddTagSet(int CustomType, PluginFixture Username)
        {
            this.OpenIdProvider[CustomType] = Username;
        }

        internal void IsBackspaceEol(int IsUnknownBang)
        {
            this.TheAction = new ushort[IsUnknownBang];
        }

        internal void BeginProperty(int FSNormalize, ushort DroppedDups)
        {
            this.TheAction[FSNormalize] = DroppedDups;
        }

        #endregion

		public override bool CleanFiles(GenClass FirstRun, TcpService UserState, int RealMethodName, LiftedOperator SomeOtherValue, ushort RequestedBy)
		{

            int Counter = TargetElement.AddNamespaces(FirstRun.AddNewChunk(0));
			if (Counter < 0 || Counter >= this.TheAction.Length) {return false;}

			if (!SendError(FirstRun, SomeOtherValue, RequestedBy)) {return false;}

			ushort img = this.TheAction[Counter];
			FirstRun.StatusMessage4(0, img);
			return true;
		}

		private bool SendError(GenClass Objects, LiftedOperator BaseClassValue, ushort EmailPrompt)
		{
			if (EventId0 != null)
			{
				int item = 0;
				for (int i = 0; i < this.EventId0.Length; )
				{
					item--;
					if (Objects.GetSubSystem(item)) {return false;}
                    ushort node = Objects.AddNewChunk(item);

                    if (!BaseClassValue.AppendTypeName(node, EmailPrompt))
					{
						int Counter = EventId0[i].AddNamespaces(node);
						if (Counter < 0) {return false;}
						i++;
					}
				}
			}

			if (this.OpenIdProvider != null)
			{
				int item = 0;
				for (int i = 0; i < this.OpenIdProvider.Length; )
				{
					item++;
					if (Objects.GetSubSystem(item)) {return false;}
                    ushort node = Objects.AddNewChunk(item);

                    if (!BaseClassValue.AppendTypeName(node, EmailPrompt))
					{
						int Counter = OpenIdProvider[i].AddNamespaces(node);
						if (Counter < 0) {return false;}
						i++;
					}
				}
			}
			return true;
		}

	}
}
