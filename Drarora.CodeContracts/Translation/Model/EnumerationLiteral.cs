/*
 * Models an enumeration literal as a member of its owning enumeration and registers an upper-cased
 * form of its name with the owner namespace. UsedName stays null until that Name receives an
 * identifier through Set.
 */
using Drarora.Model.OCL.Bridge;

namespace Drarora.CodeContracts.Translation.Model {
    class EnumerationLiteral : TypeMember<PIMBridgeEnumerationLiteral> {
        private readonly Name name;

        public Code.Identifier UsedName {
            get { return name.Used; }
        }

        public EnumerationLiteral(Translation t, PIMBridgeEnumerationLiteral o, Namespace ownerNamespace, Enumeration owner) : base(t, o, ownerNamespace, owner) {
            this.name = new Name(ownerNamespace, Code.CSharpHelpers.UpperCaseName(this.Node.Name));
        }

        /// <summary>
        /// There is nothing to solve, since the literal holds no expressions.
        /// </summary>
        public void SolveAttributes() { }
    }
}
