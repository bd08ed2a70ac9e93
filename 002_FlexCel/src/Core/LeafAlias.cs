namespace FlexCel.Core
{
    internal sealed class LeafAlias : ConvCast
    {
        private readonly string NormalizedPath;
        private readonly string Forwarded;

        public LeafAlias(string Importer, string Creator):base(0) 
        {
            this.NormalizedPath = Importer;
            this.Forwarded = Creator;
        }

        internal override Hresult IsEverAssigned
        {
            get { return Hresult.NodeSize; }
        }

        /// <summary>
        /// This token cannot be evaluated and always yields #N/A.
        /// </summary>
        internal override object PrimitiveType(TimerData IsReplicaSet, Product ShowMinimized, GetQuery NonceLength, SettingsModule AreSame, CV_SourceFile PagePos)
        {
            return TFlxFormulaErrorValue.ErrNA;
        }

        internal override Hresult ToolToolBar
        {
            get { return Hresult.Referenced; }
        }

        internal override Hresult AssemblyList
        {
            get { return Hresult.Referenced; }
        }

        public string AcceptsHtml()
        {
            // Produces the first text followed by the second in square brackets, for example "a"
            // and "b" give "a[b]".
            return NormalizedPath + "[" + Forwarded + "]";
        }
    }
}
