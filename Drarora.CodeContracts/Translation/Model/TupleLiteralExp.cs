/*
 * Turns a tuple literal into a call of the form Ocl.Tuple(part1, part2, …) with one
 * TupleLiteralPart per entry. The result is always wrapped and copies its old-value need from the
 * context. Parts are solved and generated before their code is read, so argument order follows the
 * order of node.Parts.
 */
using System.Collections.Generic;
using Drarora.CodeContracts.Code;
using Drarora.Model.OCL.AST;
using Drarora.Model.OCL.Types;
using System.Linq;

namespace Drarora.CodeContracts.Translation.Model
{
    ///<summary>
    /// [ <code>Tuple {</code> <i>part</i> { <code>,</code> <i>part</i}<code>}</code> ]
    ///</summary>
    class TupleLiteralExp : OclExpression<Drarora.Model.OCL.AST.TupleLiteralExp>
    {
        public List<TupleLiteralPart> Parts { get; private set; }
        
        public TupleLiteralExp(Translation t, Drarora.Model.OCL.AST.TupleLiteralExp node, IOclExpressionContext context)
            :base(t, node, context)
        {
            Parts = new List<TupleLiteralPart>();

            foreach (var pair in node.Parts)
            {
                // Only each entry's Value is used here.
                Parts.Add(new TupleLiteralPart(t, pair.Value, this));
            }
            IsWrapped = true;
        }

        public override void SolveAttributes()
        {
            IsOldValue = Context.NeedOldValue;
            foreach (var part in Parts)
            {
                part.SolveAttributes();
            }
        }

        protected override Expression CreateExpressionCode()
        {
            foreach (var part in Parts)
            {
                part.CreateCode();
            }
            var method = new Call(new MemberAccess(new Identifier("Ocl"), new Identifier("Tuple")));
            // For example, a tuple with parts a = 1 and b = 'x' yields Ocl.Tuple(codeOfA,
            // codeOfB).
            method.Arguments.AddRange(Parts.Select(part => part.PartCode));
            return method;
        }
    }
}
