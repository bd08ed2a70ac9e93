/*
 * An ordered, growable list of TableOperation records that adds nothing beyond List behavior.
 */
using System.Collections.Generic;

namespace FlexCel.XlsAdapter;

internal class SuperClassA : List<TableOperation>
{
    public SuperClassA() { }
}
