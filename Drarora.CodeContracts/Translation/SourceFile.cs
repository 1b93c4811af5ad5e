namespace Drarora.CodeContracts.Translation
{
    /// <summary>
    /// Trida reprezentujici vystupni soubor s kodem pro C#.
    /// </summary>
    public class SourceFile
    {
        /// <summary>
        /// Jmeno vystupniho souboru.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Vystupni kod.
        /// </summary>
        public string Code { get; private set; }

        /// <summary>
        /// Stores both values unchecked, so null or empty pass through; neither can change after
        /// construction.
        /// </summary>
        public SourceFile(string name, string code)
        {
            this.Name = name;
            this.Code = code;
        }
    }
}
