/*
 * Three public flags. AsyncStepInto returns the preset with CommonGitPaths and ShuttingDown true
 * and ExceptionRef false.
 */
namespace FlexCel.Core
{
    internal struct XorBlendOp
    {
        public bool CommonGitPaths;
        public bool ShuttingDown;
        public bool ExceptionRef;



        internal static XorBlendOp AsyncStepInto()
        {
            return new XorBlendOp() { CommonGitPaths = true, ShuttingDown = true, ExceptionRef = false };
        }

    }
}
