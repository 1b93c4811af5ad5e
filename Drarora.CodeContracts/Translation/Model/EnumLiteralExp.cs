/*
 * Turns a Type::literal expression into a member access of the form EnumName.LiteralName, using
 * the names chosen by the Enumeration translation. The result is never wrapped, and it copies its
 * old-value need from the context.
 */
using Drarora.CodeContracts.Code;
using Drarora.Model.OCL.AST;
using Drarora.Model.OCL.Bridge;
using Drarora.Model.OCL.Types;

namespace Drarora.CodeContracts.Translation.Model
{
    ///<summary>
    /// [ <i>type</i> <code>::</code> <i>enumLiteral</i> ]
    ///</summary>
    class EnumLiteralExp : OclExpression<Drarora.Model.OCL.AST.EnumLiteralExp>
    {
        public EnumLiteralExp(Translation t, Drarora.Model.OCL.AST.EnumLiteralExp node, IOclExpressionContext context) : base(t, node, context)
        {
        }

        public override void SolveAttributes()
        {
            IsOldValue = Context.NeedOldValue;
            IsWrapped = false;
        }

        protected override Expression CreateExpressionCode()
        {
            var t = Node.Type;
            // The cast requires FindType to return an Enumeration for the literal's type;
            // otherwise it throws InvalidCastException. The literal is then resolved by name
            // within that enumeration.
            var enumeration = (Enumeration)Translation.FindType(t);
            var literal = enumeration.FindLiteral(Node.ReferredEnumLiteral);
            return new MemberAccess(enumeration.UsedName, literal.UsedName);
        }
    }
}
