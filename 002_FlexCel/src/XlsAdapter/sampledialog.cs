/*
 * Copies are made by creating an empty instance and passing it to the inherited IsBaseMethod; the
 * InSearch3 override returns such a copy.
 */
namespace FlexCel.XlsAdapter
{
    internal class SampleDialog : RuntimeVersion
    {
        public SampleDialog CopyItemsTo()
        {
            var Result = new SampleDialog();

            IsBaseMethod(Result);

            return Result;
        }


        public override OutlineEffect InSearch3()
        {
            return CopyItemsTo();
        }

    }
}
