/*
 * Evaluates a function that reduces an array to its distinct items. It reads two optional boolean
 * flags, then the array from the evaluation stack, and collects items in first-seen order keyed by
 * DraftOrder, whose equality decides which items match. One flag chooses whether items are taken
 * as columns or rows, and the other keeps only the items that occur once. The kept items are
 * copied into a new two-dimensional array, or ErrCalc is returned when none remain.
 */
using System.Collections.Generic;

namespace FlexCel.Core
{
	internal sealed class FuncBuilder : TFunctionToken
	{
        /// <summary>
        /// Sentinel that GetStackValue returns when it found no error; any other value is passed
        /// straight back as the result.
        /// </summary>
        private const TFlxFormulaErrorValue NoStackError = (TFlxFormulaErrorValue)255;

        internal FuncBuilder(int firstVolumeLabel, TParsedTokenKind hitTestCanvas, TFunctionAndCache hasModified)
            : base(firstVolumeLabel, hitTestCanvas, hasModified)
		{
		}

        /// <summary>
        /// Optional arguments are read before the array, so the third is taken before the second. A
        /// null or TMissingArg value leaves the default false.
        /// </summary>
        internal override object Evaluate(TParsedTokenList context, TFormulaCellContext coord, TRangeAggregator cast, TEvalState proxy, TEvaluationId watcher)
        {
            bool exactlyOnce = false;
            if (ArgCount > 2)
            {
                var value = context.EvaluateNext(coord, proxy, watcher);	
                if (value is TFlxFormulaErrorValue) return value;
                if (value != null && !(value is TMissingArg) && !UpdateSeats(value, out exactlyOnce)) return TFlxFormulaErrorValue.ErrValue;
            }

            bool byColumn = false;
            if (ArgCount > 1)
            {
                var value = context.EvaluateNext(coord, proxy, watcher);	
                if (value is TFlxFormulaErrorValue) return value;
                if (value != null && !(value is TMissingArg) && !UpdateSeats(value, out byColumn)) return TFlxFormulaErrorValue.ErrValue;
            }

            var errValue = GetStackValue(context, coord, proxy, watcher, out var typesInStack, out var contTypesInStack, out var listOfArrays, TFlxFormulaErrorValue.ErrRef, true, true, false);
            if(errValue != NoStackError) return errValue;

            ArrayContainer container = new ArrayContainer(coord, proxy, watcher, listOfArrays, typesInStack, contTypesInStack, byColumn);
            return IsSelectedPage(container, exactlyOnce);
        }

        private object IsSelectedPage(ArrayContainer container, bool exactlyOnce)
        {
            var entries = new List<HelloJob>();
            var positions = new Dictionary<DraftOrder, int>();
            // One probe key is reused for every lookup by changing its index, while a fresh
            // DraftOrder is stored whenever an item is recorded, so the probe itself is never a
            // dictionary key.
            DraftOrder key = new DraftOrder(container, 0);
            {
                int count = container.AskTaskIndex(0);
                for (int i = 0; i < count; i++)
                {
                    key.AudioGreeting = i;
                    if (positions.TryGetValue(key, out var position))
                    {
                        // Example with items A, B, A, A: A maps to entry 0 and B to entry 1; the
                        // second A marks entry 0 and sets its position to -1, so the third A
                        // changes nothing and only B is counted.
                        if (exactlyOnce && position >= 0)
                        {
                            entries[position].StartXPos = true;
                            positions[new DraftOrder(container, key.AudioGreeting)] = -1;
                        }
                    }
                    else
                    {
                        positions[new DraftOrder(container, i)] = entries.Count;
                        entries.Add(new HelloJob(i, false));
                    }
                }
            }

            // Without the flag every distinct item is returned; with it, marked entries are
            // skipped here and in the copy loop below.
            int resultCount = exactlyOnce ? ToJsonRaw(entries) : entries.Count;
            if (resultCount == 0) return TFlxFormulaErrorValue.ErrCalc;

            // AskTaskIndex(0) is the item count walked above; the kept items run along the second
            // dimension when CraPortTextBox is set, otherwise along the first.
            object[,] result = container.CraPortTextBox ? new object[container.AskTaskIndex(1), resultCount] : new object[resultCount, container.AskTaskIndex(1)];
            int resultIndex = 0;
            for (int j = 0; j < entries.Count; j++)
            {
                if (!exactlyOnce || !entries[j].StartXPos)
                {
                    entries[j].GetMetaData(result, container, resultIndex);
                    resultIndex++;
                }
            }
            return result;
        }

        private int ToJsonRaw(List<HelloJob> entries)
        {
            int count = 0;
            for (int i = 0; i < entries.Count; i++)
            {
                if (!entries[i].StartXPos)
                {
                    count = checked(count + 1);
                }
            }
            return count;
        }
    }
}
