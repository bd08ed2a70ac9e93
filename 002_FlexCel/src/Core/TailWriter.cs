/*
 * Declares generic void delegates taking three or four arguments of caller-chosen types.
 */
namespace FlexCel.Core
{
	/// <summary> 
	/// Delegates
	/// </summary>
	delegate void TailWriter<T1,T2,T3>(T1 arg1, T2 arg2, T3  arg3);
	/// <summary>
	/// Sharing the name is legal because the type-parameter counts differ.
	/// </summary>
	delegate void TailWriter<T1,T2,T3,T4>(T1 arg1, T2 arg2, T3  arg3, T4 arg4);
}
