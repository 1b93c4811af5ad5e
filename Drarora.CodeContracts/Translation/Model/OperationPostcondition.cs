/*
 * Turns one OCL postcondition into a Contract.Ensures call, or into
 * Contract.EnsuresOnThrow<Exception> when IsOnThrow is set. The expression is an unwrapped Boolean
 * root context in the constraint's own namespace.
 */
using Drarora.CodeContracts.Code;
using Drarora.Model.OCL.Types;

namespace Drarora.CodeContracts.Translation.Model
{
    internal class OperationPostcondition : OperationConstraint<Drarora.Model.OCL.AST.OperationPostcondition>
    {
        public bool IsOnThrow { get; private set; }

        public OperationPostcondition(Translation t, Drarora.Model.OCL.AST.OperationPostcondition postcondition, Operation owner, bool isOnThrow, Namespace ownerNamespace)
            : base(t, postcondition, owner, ownerNamespace)
        {
            Expression = ExpressionContext.UnwrappedRoot(t, postcondition.PostconditionExpression, t.Library.TypesLibrary.Boolean, default(PropertyType), this, Namespace);
            IsOnThrow = isOnThrow;
        }

        protected override Expression CreateConstraintCode()
        {
            // The expression's code is generated here, on demand, before it is passed to
            // AdjustThis with the owning type's name.
            Expression.CreateCode();
            Expression ensures;
            if (IsOnThrow)
                ensures = new Generic(new Identifier("EnsuresOnThrow"), new Identifier("Exception"));
            else
                ensures = new Identifier("Ensures");
            return new Call(new MemberAccess(new Identifier("Contract"), ensures),
                            AdjustThis(Owner.Owner.UsedName, Expression));
        }

    }
}
