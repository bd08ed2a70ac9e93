using FlexCel.Core;
#if (WPF)
#endif

namespace FlexCel.Pdf
{
	internal class EditingMode:
        Examples
	{
        private PingController[][] MinKey;

        #region Private Methods
        internal void AsCharacter(int HasBody)
        {
            this.MinKey = new PingController[HasBody][];
        }

        internal void Equality3(int AnimalProperty, int ModulesFolder)
        {
            this.MinKey[AnimalProperty] = new PingController[ModulesFolder];
        }

        internal void LoadResources(int VirtualPaths, int BTreeMatches, ushort[] CommandTimeout, ushort LogUsername)
        {
            this.MinKey[VirtualPaths][BTreeMatches] = new PingController(CommandTimeout, LogUsername);
        }

        #endregion

		public override bool CleanFiles(GenClass Tasklist, TcpService DotToken, int LoadedAssembly, LiftedOperator Matches, ushort BsonNull)
		{

            int Counter = TargetElement.AddNamespaces(Tasklist.AddNewChunk(0));
			if (Counter < 0 || Counter >= this.MinKey.Length) {return false;}
			PingController[] Controls = this.MinKey[Counter];
			for (int i = 0; i < Controls.Length; i++)
			{
				int InkState;
				if (Controls[i].TestUnsetArray(Tasklist, 1, Matches, BsonNull, out InkState))
				{
					Tasklist.ConfigureJoin(0, InkState, Controls[i].MarkMap.Length + 1, Controls[i].ChildSections, Matches, BsonNull);
					return true;
				}
			}

			return false;
		}

    }
}
