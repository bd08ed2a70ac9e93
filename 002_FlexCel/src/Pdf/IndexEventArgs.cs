/*
 * LocalVariable subclass that holds a jagged AdoConstants array and two SendOverHttp references.
 * Passivate must run before BlogCodeSample, which sizes a single row.
 */
namespace FlexCel.Pdf
{
    internal class IndexEventArgs : LocalVariable
    {
        public AdoConstants[][] Adress;
        private SendOverHttp CreatedTime;
        private SendOverHttp Editing;

        internal void Passivate(int InDocument)
        {
            // Each row stays null until BlogCodeSample allocates it, so reading an unsized row
            // throws.
            Adress = new AdoConstants[InDocument][];
        }

        internal void BlogCodeSample(int DBDatabase, int Account)
        {
            Adress[DBDatabase] = new AdoConstants[Account];
        }

        /// <summary>
        /// DefineBuilders and GetEntry each overwrite one field, and the last call wins.
        /// </summary>
        internal void DefineBuilders(SendOverHttp Longitude)
        {
            CreatedTime = Longitude;
        }

        internal void GetEntry(SendOverHttp SecurePassword)
        {
            Editing = SecurePassword;
        }
    }
}
