 /*
  * Defines six int-backed named constants, explicitly numbered from -1 through 4.
  */
 namespace FlexCel.Core
 {

    enum ESConsts : int
    {
        ClientCallback = -1,
        MacroKey = 0,
        UiDispatcher = 1,
        CompletionList = 2,
        GenderEncoder = 3,
        Expected = 4,
    }
}
