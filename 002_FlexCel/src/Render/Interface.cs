/*
 * Holds a cell range and a rectangle, both set once by the constructor and exposed as plain
 * fields.
 */
#region Using directives



using FlexCel.Core;



#endregion



namespace FlexCel.Render

{
    internal class Interface

    {
        internal TUIRectangle Package;


        internal TXlsCellRange CreateHandler;


        public Interface(TXlsCellRange RequestQueue, TUIRectangle Values3)
        {
            Package = Values3;
            CreateHandler = RequestQueue;
        }
    }
}
