/*
 * Plain holder of three public integer fields with no behavior.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class OptionsRoute
    {

        public int StatsPeriod;
        public int Captures;

        public int Orbital;


    }


}
