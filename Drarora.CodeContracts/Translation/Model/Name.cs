/*
 * Holds a suggested identifier and registers itself with a namespace when it is constructed. The
 * identifier actually used is assigned later through Set and is null until then.
 */
using Drarora.CodeContracts.Code;

namespace Drarora.CodeContracts.Translation.Model {
    class Name {
        private readonly string suggested;
        private Identifier used;

        public Name(Namespace n, string suggested) {
            this.suggested = suggested;
            n.AddName(this);
        }

        public Identifier Used { get { return this.used; } }

        /// <summary>
        /// The name, which was originally suggested (before any changes)
        /// </summary>
        public string Suggested { get { return this.suggested; } }

        /// <summary>
        /// Replaces any identifier set earlier; Suggested stays unchanged.
        /// </summary>
        internal void Set(string name) {
            this.used = new Identifier(name);
        }
    }
}
