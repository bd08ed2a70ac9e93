using System;

namespace FlexCel.Core
{
    /// <summary>
    ///  A coderule hint attribute that marks symbol as explicitly used in code.
    /// </summary>
    /// <remarks>
    /// <para>
    ///  This attribute is used to suppress unused symbol warnings.
    /// </para>
    /// 
    ///  <para>
    ///  Apply this attribute to a symbol when you want the coderule engine to ignore it in
    ///  the unused symbol analysis; for example, implementation of a service called using
    ///  reflection can be marked with this attribute to remove false warning about the
    ///  class being never instantiated.
    /// </para>    /// 
    /// </remarks>
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class KeepAttribute : Attribute
    {
    }
}
