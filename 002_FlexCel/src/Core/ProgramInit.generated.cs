using System;
#if FRAMEWORK40
using System.Numerics;
#endif

namespace FlexCel.Core
{
	/// <summary>
	/// Specifies the operation TAN with 1 argument
	/// </summary>
	internal sealed class Program : MessageBus
    {
        internal Program(HeapBuffer LineContent, TreeTraversal WorkersHandler)
            :base(LineContent, WorkersHandler)
        {
        }

        protected override object GetManagedCopy(double Supplier)
        {
            return Math.Tan(Supplier);
        }
    }
}
