/*
 * Runs the registered handlers over a registry: for each code in PurgingStore, Friction gives a
 * list of table indexes. For every index the walk starts with Absolute() and continues while
 * EscapeUnicode() holds, offering each position to that entry's handlers through DequeueAsync and
 * stepping on with Escape(). PersonTwo only stores the values its callers set.
 */
using System.Security.AccessControl;
using System.ComponentModel.Design;

namespace FlexCel.Pdf
{
    internal class BsonClassMap : ViewModel3
    {
        internal void GetFullPath(RegistryImport UtcInstance, int[] ChunksCount, int DummyProp, NotNullAdapter SecondOne)
        {
            XmlNamespace[] InstancesNoOverlap = UtcInstance.PurgingStore;
            if (InstancesNoOverlap == null || InstancesNoOverlap.Length == 0) return;

            for (int i = 0; i < InstancesNoOverlap.Length; i++)
            {
                ushort[] GroupCount = Friction.DoFlush(InstancesNoOverlap[i]);
                if (GroupCount != null)
                {
                    for (int j = 0; j < GroupCount.Length; j++)
                    {
                        UtcInstance.Absolute();
                        while (UtcInstance.EscapeUnicode())
                        {
                            PowerSetting tmp = Scales[GroupCount[j]];
                            for (int k = 0; k < tmp.DarkGoldenrod.Length; k++)
                            {
                                ActivityBase Item = tmp.DarkGoldenrod[k];
                                // Handlers are tried in order, and the first that returns true
                                // ends the search for this position; nesting depth starts at 0
                                // here.
                                if (Item != null && Item.DequeueAsync(UtcInstance, Scales, 0, ChunksCount, DummyProp, SecondOne, tmp.IsSending))
                                {
                                    break;
                                }
                            }
                            UtcInstance.Escape();
                        }
                    }
                }
            }
        }
    }
    internal class PersonTwo
    {
        public uint Session;
        internal ushort SnOmapToSrc;
        private ushort[] GoBack;

        internal void EndOpWithCatch(ushort[] CreatedOn)
        {
            GoBack = CreatedOn;
        }
    }
}
