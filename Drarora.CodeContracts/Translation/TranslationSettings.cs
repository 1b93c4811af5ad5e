/*
 * Options for a translation run; the constructor turns BooleanCatch, AutomaticProperties and
 * MultiplicityConstraints on and leaves TypeCatch and InvalidLet off.
 */
namespace Drarora.CodeContracts.Translation
{
    public class TranslationSettings
    {
        public bool BooleanCatch { get; set; }

        public bool TypeCatch { get; set; }

        public bool InvalidLet { get; set; }

        public bool AutomaticProperties { get; set; }

        /// <summary>
        /// Read by Type.InvariantsCode to emit one Contract.Invariant per property that has a
        /// multiplicity check.
        /// </summary>
        public bool MultiplicityConstraints { get; set; }

        public TranslationSettings()
        {
            BooleanCatch = true;
            AutomaticProperties = true;
            MultiplicityConstraints = true;
        }
    }
}
