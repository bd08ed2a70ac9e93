/*
 * Keeps two lists of RedFixture items. Manager holds every item, and TreeView holds only those
 * added through TestProjection with its flag set. Removal drops an item from Manager, and also
 * from TreeView when the item's ParseElement returns true. SetUser calls NoEvents2 on both lists.
 */
namespace FlexCel.XlsAdapter
{
    internal class DeleteMessage
    {
        private readonly OptionsBase Manager = new OptionsBase();
        private readonly OptionsBase TreeView = new OptionsBase();

        public void SafeGetData(RedFixture DefaultObject)
        {
            Manager.AsComplete(DefaultObject);
            if (DefaultObject.ParseElement()) TreeView.AsComplete(DefaultObject);
        }

        public void TestProjection(RedFixture StrokeShape, bool XamlSource)
        {
            Manager.GenerateDigest(StrokeShape);
            if (XamlSource) TreeView.GenerateDigest(StrokeShape);
        }

        public int Param2
        {
            get { return Manager.Integer; }
        }

        public int CausesDirty
        {
            get { return TreeView.Integer; }
        }

        public RedFixture GetVisualLine(int NoConflicts)
        {
            return TreeView[NoConflicts];
        }

        public RedFixture DeleteIndices(int InnerText)
        {
            return Manager[InnerText];
        }

        public void SetUser()
        {
            Manager.NoEvents2();
            TreeView.NoEvents2();
        }
    }
}
