/*
 * Runs lookups feature by feature. For each entry of HasOverrides.Checkpoint, CreateHmac gives a
 * list of feature indices, and a null list skips that entry. For each index, TestEditHue2 is
 * called once. Then, while CreateUser returns true, the entries of that TabControl feature are
 * tried in order at nesting depth 0 until one succeeds, and ComputeAlign is called after each
 * pass.
 */
using System;
using System.Security;
using System.Security.Permissions;
using ExtractNum = System.UIntPtr;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class ThingDto : JsonSchemaNode
	{

		#region ApplyBidiAlgorithmSubstitutions
        internal void TryFinally(ModelBind HasOverrides, int[] IsUndecided, int IsDebugging, CloudsData InnerFormat)
		{
			SocketArgsPool[] DataSets = HasOverrides.Checkpoint;
			if(DataSets == null || DataSets.Length ==0) return;

			for (int ci = 0; ci < DataSets.Length; ci++)
			{
				ushort[] SubsFeatures = InternalSet.CreateHmac(DataSets[ci]);
				if (SubsFeatures == null) continue;

				for (int fi = 0; fi < SubsFeatures.Length; fi++)
				{
					HasOverrides.TestEditHue2();
					while (HasOverrides.CreateUser())
					{
						BulkReadResult CurrentFeature = TabControl[SubsFeatures[fi]];

						for(int ui=0; ui <  CurrentFeature.EqualityMask.Length; ui++)
						{
							BlockStatement Element = CurrentFeature.EqualityMask[ui];
							if (Element !=null && Element.SetTimeRange(HasOverrides, TabControl, 0, IsUndecided, IsDebugging, InnerFormat, CurrentFeature.OffPad))
								break;
						}
                        HasOverrides.ComputeAlign();
					}
				}
			}
		}

		#endregion
	}
}
