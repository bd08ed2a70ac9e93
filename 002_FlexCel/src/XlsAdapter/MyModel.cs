/*
 * MyModel pairs an int level with any object. EofReached maps uint keys to such pairs and adds no
 * members of its own.
 */
using System.Collections.Generic;
namespace FlexCel.XlsAdapter
{
    internal struct MyModel
    {
        public readonly int Level;
        public readonly object MyRuntime;


        public MyModel(int IsDeferred, object HasCookies)
        {
            Level = IsDeferred;
            MyRuntime = HasCookies;
        }
    }

    internal sealed class EofReached: Dictionary<uint, MyModel>
    {

    }
}
