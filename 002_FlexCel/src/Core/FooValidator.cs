namespace FlexCel.Core
{
    /// <summary>
    /// Takes no arguments and always returns the logical constant false.
    /// </summary>
    internal sealed class FooValidator: BinderTarget
    {
        internal FooValidator(Hresult OptionalInt, SchemaHelper Dispatcher): base(0, OptionalInt, Dispatcher)
        {
        }

        internal override object PrimitiveType(TimerData OtherMethods, Product IsUnsafe, GetQuery MaxLength, SettingsModule Geography, CV_SourceFile NextActionTime)
        {
            return false;
        }
    }
}
