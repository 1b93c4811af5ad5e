/*
 * Turns an OCL expression that names a type into the type expression code from TypeUtils. The
 * result is always wrapped and copies its old-value need from the context.
 */
using Drarora.CodeContracts.Code;
using Drarora.Model.OCL.AST;
using Drarora.Model.OCL.Types;

namespace Drarora.CodeContracts.Translation.Model
{
    ///<summary>
    /// [ <i>String</i> | <i>Collection(Boolean)</i> ] 
    ///</summary>
    class TypeExp :  OclExpression<Drarora.Model.OCL.AST.TypeExp>
    {
        
        public TypeExp(Translation t, Drarora.Model.OCL.AST.TypeExp node, IOclExpressionContext context) : base(t, node, context)
        {
            IsWrapped = true;
        }

        public override void SolveAttributes()
        {
            IsOldValue = Context.NeedOldValue;
        }

        protected override Expression CreateExpressionCode()
        {
            // Uses the referred type, not Node.Type, which is the type of the expression itself.
            return Translation.TypeUtils.GetTypeExpressionCode(Node.ReferredType);
        }
    }
}
