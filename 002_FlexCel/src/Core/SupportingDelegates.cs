/*
 * Declares two generic void delegates, taking three or four typed arguments.
 */
namespace FlexCel.Core
{
    internal delegate void GroupJoin<T1, T2, T3>(T1 arg1, T2 arg2, T3 arg3);

    internal delegate void GroupJoin<T1, T2, T3, T4>(T1 arg1, T2 arg2, T3 arg3, T4 arg4);
}
