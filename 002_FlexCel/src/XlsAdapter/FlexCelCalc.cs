/*
 * Declares eleven internal subclasses that add no fields or behaviour. Each constructor passes its
 * int, byte array and DebuggerObject to its base unchanged and in the same order. Ten extend
 * OAuthToken directly. CommonTypes extends MyBinaryReader, so its arguments reach OAuthToken
 * through MyBinaryReader's constructor.
 */
namespace FlexCel.XlsAdapter {
    internal class UnionEnitity : OAuthToken {

        /// <summary>
        /// The body is empty, so an instance holds only what OAuthToken's constructor does with
        /// these three arguments.
        /// </summary>
        internal UnionEnitity(int showLines, byte[] translator, DebuggerObject isCovariant) : base(showLines, translator, isCovariant) {
        }
    }
}

namespace FlexCel.XlsAdapter {
    internal class ScriptPack : OAuthToken {
        internal ScriptPack(int hierarchical, byte[] serverVersion, DebuggerObject expando) : base(hierarchical, serverVersion, expando) { }
    }
}

namespace FlexCel.XlsAdapter {
    internal class ReactiveObject : OAuthToken {
        internal ReactiveObject(int isLocked, byte[] elementNames, DebuggerObject originalName) : base(isLocked, elementNames, originalName) {}
    }
}

namespace FlexCel.XlsAdapter {
    internal class AppRoutes : OAuthToken {
        internal AppRoutes(int isSized, byte[] verifyText, DebuggerObject oldPlan): base(isSized, verifyText, oldPlan) {}
    }
}

namespace FlexCel.XlsAdapter {
    internal class FakeSkill : OAuthToken {
        internal FakeSkill(int int64Property, byte[] cssResponse, DebuggerObject asNullableGuid) : base(int64Property, cssResponse, asNullableGuid) { }
    }
}

namespace FlexCel.XlsAdapter {
    internal class ReadPage : OAuthToken {
        internal ReadPage(int orderType, byte[] comboBox, DebuggerObject values5) : base(orderType, comboBox, values5) { }
    }
}

namespace FlexCel.XlsAdapter {
    internal class OAuthElement : OAuthToken {
        internal OAuthElement(int preComments, byte[] indexFilePath, DebuggerObject firstname) : base(preComments, indexFilePath, firstname) {}
    }
}

namespace FlexCel.XlsAdapter {
    internal class CreateDelegate : OAuthToken {
        internal CreateDelegate(int maxDisplaySize, byte[] datetimeV2, DebuggerObject boolValue) : base(maxDisplaySize, datetimeV2, boolValue) { }
    }
}

namespace FlexCel.XlsAdapter {
    /// <summary>
    /// CommonTypes derives from this class, so changing this constructor's parameters means
    /// changing CommonTypes' constructor too.
    /// </summary>
    internal class MyBinaryReader : OAuthToken {
        internal MyBinaryReader(int isAbsolute, byte[] counter8, DebuggerObject eventParsing) : base(isAbsolute, counter8, eventParsing) {}
    }
}

namespace FlexCel.XlsAdapter {
    internal class NullDispatcher : OAuthToken {
        internal NullDispatcher(int aString, byte[] typeRequested, DebuggerObject isVector) : base(aString, typeRequested, isVector) { }
    }
}

namespace FlexCel.XlsAdapter {
    /// <summary>
    /// Because the arguments pass through MyBinaryReader, a CommonTypes instance also matches type
    /// checks for MyBinaryReader and OAuthToken.
    /// </summary>
    internal class CommonTypes : MyBinaryReader {
        internal CommonTypes(int tokenGenerator, byte[] stringA, DebuggerObject offsetWidth) : base(tokenGenerator, stringA, offsetWidth) { }
    }
}
