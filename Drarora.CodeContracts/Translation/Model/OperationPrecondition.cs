/*
 * Turns one OCL precondition into a Contract.Requires call over an unwrapped Boolean root
 * expression, whose code is generated when the constraint code is requested.
 */
using Drarora.CodeContracts.Code;

namespace Drarora.CodeContracts.Translation.Model
{
    internal class OperationPrecondition : OperationConstraint<Drarora.Model.OCL.AST.OperationPrecondition>
    {
        public OperationPrecondition(Translation t, Drarora.Model.OCL.AST.OperationPrecondition precondition, Operation owner, Namespace ownerNamespace)
            : base(t, precondition, owner, ownerNamespace)
        {
            Expression = ExpressionContext.UnwrappedRoot(t, precondition.PreconditionExpression, t.Library.TypesLibrary.Boolean,
                                                         Drarora.Model.OCL.Types.PropertyType.Unset, this, Namespace);
        }

        protected override Expression CreateConstraintCode()
        {
            Expression.CreateCode();
            return new Call(new MemberAccess(new Identifier("Contract"), new Identifier("Requires")),
                            AdjustThis(Owner.Owner.UsedName, Expression));
        }
    }
}
