/*
 * Groups three string lists, a map from int keys to HtmlElement, and a BooleanAuto, each created
 * empty with the instance.
 */
using System.Collections.Generic;

namespace FlexCel.Core
{
    internal class TypeSearchMode
    {

        public List<string> Ldflda = new List<string>();

        public List<string> Compilation = new List<string>();

        public List<string> Nanosecond = new List<string>();

        public Dictionary<int, HtmlElement> LeafRoutes = new Dictionary<int, HtmlElement>();

        internal BooleanAuto RuleBuilder = new BooleanAuto();
    }
}
