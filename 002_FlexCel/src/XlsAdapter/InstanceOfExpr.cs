/*
 * Typed list of TBlackWhiteMode items kept in HttpUserAgent. Items can be added, read by index,
 * removed by position and counted through CultureNames, and ResolveLValue makes a copy by calling
 * UnsetPrelight on each item.
 */
using System;
namespace FlexCel.XlsAdapter
{
    internal class InstanceOfExpr<T>  where T : TBlackWhiteMode
    {
        public int CultureNames  {get  { return(HttpUserAgent.Count);}}
        public InstanceOfExpr<T> ResolveLValue()
        {
        InstanceOfExpr<T> copy = new InstanceOfExpr<T>();
        if (HttpUserAgent != null)
        {for (int index = 0; index < HttpUserAgent.Count; index++)
            copy.HttpUserAgent.Add((T)HttpUserAgent[index].UnsetPrelight());
        }
        return copy;
        }
        public T this[int PackageVersion]
        {
        get{return HttpUserAgent[PackageVersion];}
        }
        public T AllTriggers(T ShouldIgnore)
        {
        HttpUserAgent.Add(ShouldIgnore);
        return ShouldIgnore;
        }
        public void ParseScript(Int32 IsFooBarred)
        {
        HttpUserAgent.RemoveAt(IsFooBarred);
        }
        internal readonly System.Collections.Generic.List<T> HttpUserAgent = new System.Collections.Generic.List<T>();
    }
}
