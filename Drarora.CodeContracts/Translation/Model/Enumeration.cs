/*
 * Turns a model enumeration into a public C# enum. One EnumerationLiteral is created per model
 * literal in the constructor, inside the enumeration's member namespace, so literal names are
 * chosen within that namespace. Literals are solved after the base type attributes and emitted in
 * model order under their used names. FindLiteral is what EnumLiteralExp uses to map a model
 * literal back to its translation.
 */
using System.Linq;
using System.Collections.Generic;
using Drarora.CodeContracts.Code;
using Drarora.Model.OCL.Bridge;

namespace Drarora.CodeContracts.Translation.Model
{
    class Enumeration : Type<PIMBridgeEnumeration>
    {
        public List<EnumerationLiteral> Literals { get; private set; }
        
        public Enumeration(Translation t, PIMBridgeEnumeration en, Namespace ownerNamespace)
            :base(t, en, ownerNamespace)
        {
            Literals = en.PIMBridgeLiterals.Select(x => new EnumerationLiteral(t, x, memberNamespace, this)).ToList();
        }

        public override void SolveTypeAttributes()
        {
            base.SolveTypeAttributes();
            foreach (var lit in Literals)
            {
                lit.SolveAttributes();
            }
        }

        protected override ICodeGenerator CreateTypeCode()
        {
            var code = new Drarora.CodeContracts.Code.Enum();
            code.Access = Access.Public;
            code.Name = name.Used;
            foreach (var literal in Literals)
            {
                code.Members.Add(literal.UsedName);
            }
            return code;
        }

        internal EnumerationLiteral FindLiteral(Drarora.Model.OCL.Types.EnumerationLiteral enumLiteral)
        {
            // The match is by name, not by reference. Single throws when no literal has the name
            // and also when more than one does.
            return Literals.Single(lit => lit.Node.Name == enumLiteral.Name);
        }
    }
}
