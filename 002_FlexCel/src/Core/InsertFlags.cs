/*
 * Base for two-argument functions whose result comes from two long integers through GetNamespace.
 * Each argument has its own pair of long settings and a bool flag, kept at index 0 and 1 of three
 * parallel arrays. SetPinvokeMap turns each argument into either a scalar in m1 or m2 or an array.
 * When either argument is an array, the function is applied cell by cell over a result array sized
 * by ResetVisited; otherwise GetNamespace is called once.
 */
using FlexCel.Core;



using System.Runtime.ExceptionServices;

namespace FlexCel.Core
{
    /// <summary>
    /// This class is not part of the public API. It can change or be removed without notice.
    /// </summary>
    internal abstract class InsertFlags: TFunctionToken
    {
        protected abstract object GetNamespace(long OldPassword, long SuperProp);
        /// <summary>
        /// Equals 2^48 - 1, the largest value that fits in 48 bits.
        /// </summary>
        internal const long ActionIds = 281474976710655L; //"0000FFFFFFFFFFFF"; 

        internal long[] TestRunTime;
        internal long[] SourceUrl;
        internal bool[] OldNode;

        internal InsertFlags(TParsedTokenKind TimeLocked, TFunctionAndCache WatermarkText, long TypeMaps, long FinishTask, long DeletedCount, long Queues, bool MD5Checksum, bool BindableWidth)
            : base(2, TimeLocked, WatermarkText)
        {
            // Parameters are interleaved per argument: TypeMaps and FinishTask belong to the first
            // argument, DeletedCount and Queues to the second.
            SourceUrl = new long[] { TypeMaps, DeletedCount };
            TestRunTime = new long[] { FinishTask, Queues };
            OldNode = new bool[] { MD5Checksum, BindableWidth };
        }

        internal override object Evaluate(TParsedTokenList BufferedEvents, TFormulaCellContext NewItems, TRangeAggregator PrecedingQuery, TEvalState LoginRequired, TEvaluationId Counter9)
        {
            object[][,] Values = new object[2][,];

            long m1 = 0;
            object RetErr = TParsedToken.SetPinvokeMap(BufferedEvents, NewItems, LoginRequired, Counter9, OldNode[0], SourceUrl[0], TestRunTime[0], ref m1, out Values[0]);
            if (RetErr != null) return RetErr;

            long m2 = 0;
            RetErr = TParsedToken.SetPinvokeMap(BufferedEvents, NewItems, LoginRequired, Counter9, OldNode[1], SourceUrl[1], TestRunTime[1], ref m2, out Values[1]);
            if (RetErr != null) return RetErr;

            if (Values[0] != null || Values[1] != null)
            {
                int Visited = 1;
                int Limit = 1;

                // The result size starts at 1 by 1 and is widened by ResetVisited from both arrays
                // and scalars.
                TParsedToken.ResetVisited(ref Values[0], ref Values[1], m1, m2, ref Visited, ref Limit);

                object[,] Total = new object[Visited, Limit];
                long[] mU = new long[2];

                for (int i = 0; i < Total.GetLength(0); i++)
                {
                    for (int j = 0; j < Total.GetLength(1); j++)
                    {
                        bool IsEmpty = true;
                        for (int k = 0; k < Values.Length; k++)
                        {
                            // When ToSpinOrbitals returns false for an argument, the remaining
                            // arguments are skipped and GetNamespace is not called. That cell
                            // keeps whatever ToSpinOrbitals left in Total.
                            if (!TParsedToken.ToSpinOrbitals(OldNode[k], SourceUrl[k], TestRunTime[k], ref Total, ref Values[k], i, j, out mU[k]))
                            {
                                IsEmpty = false;
                                break;
                            }
                        }

                        if (IsEmpty)
                        {
                            Total[i, j] = GetNamespace(mU[0], mU[1]);
                        }
                    }
                }
                return TParsedToken.SetFullName(Total);
            }
            return GetNamespace(m1, m2);
        }

    }
}
