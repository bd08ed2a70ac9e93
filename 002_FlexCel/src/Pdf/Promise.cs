/*
 * Keeps an int-to-int map in PTableFile with lookup, insert, count and maximum-key helpers. It can
 * also invert the map into an array, or copy its keys into a FakeProcessor. GetMaximaPair inserts
 * a pair and then reports the value to the shared JsonSerializer.
 */
namespace FlexCel.Pdf
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Security;

    using FlexCel.Core;

    internal class Promise
    {
        /// <summary>
        /// Builds an array indexed by value that holds the keys, so the values must form exactly
        /// the range 0 to Count-1. For example, {7→0, 3→1} gives [7, 3]. A value at Count or above
        /// throws, and duplicate values leave holes of 0.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1007:UseGenericsWhereAppropriate")]
        internal int[] TemplateFor()
        {
            int[] a = new int[PTableFile.Count];
            foreach (int i in PTableFile.Keys)
            {
                a[PTableFile[i]] = i;
            }
            return a;
        }

        internal bool TrimLeft(int PluginsPath)
        {
            return PTableFile.ContainsKey(PluginsPath);
        }

        public int AllowEmpty
        {
            get
            {
                return PTableFile.Count;
            }
        }

        internal bool CloseClick(int ArrayRank, out int DrawFrame)
        {
            return PTableFile.TryGetValue(ArrayRank, out DrawFrame);
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so each key can be mapped only once.
        /// </summary>
        internal void DoEdge2(int BoolProperty, int Partition)
        {
            PTableFile.Add(BoolProperty, Partition);
        }

        /// <summary>
        /// The map insert comes first, so a duplicate key throws before the serializer is called.
        /// </summary>
        internal void GetMaximaPair(int LastKey, int ImageLoader, int InXmlMode)
        {
            DoEdge2(LastKey, ImageLoader);
            PrettyPrinter.GenLetFnInits(ImageLoader, InXmlMode);
        }

        internal Dictionary<int, int> PTableFile = new Dictionary<int, int>();

        internal JsonSerializer PrettyPrinter = new JsonSerializer();

        /// <summary>
        /// The result starts at 0, so an empty map or one with only negative keys gives 0.
        /// </summary>
        internal int EnumProcesses()
        {
            int result = 0;
            foreach (int i in PTableFile.Keys)
                if (i > result)
                    result = i;

            return result;
        }

        internal void Constantify(FakeProcessor PassedModules)
        {
            // Each key is cast to uint, so a negative key wraps to a large value; the order
            // follows dictionary enumeration.
            foreach (int i in PTableFile.Keys)
            {
                PassedModules.Add((uint)i);
            }
        }
    }
}
