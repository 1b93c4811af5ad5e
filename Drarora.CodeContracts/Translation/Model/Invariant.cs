/*
 * Turns an OCL class invariant, with an optional message, into a call of the form
 * Contract.Invariant(condition) or Contract.Invariant(condition, message). The condition is a root
 * expression expected as Boolean, and the message is one expected as String. Both are unwrapped,
 * so they produce plain values for the call. Whether this can be accessed is delegated to the
 * owning type. Code creation builds the inner expression code first and then passes each part
 * through AdjustThis with the owner's used name.
 */
using Drarora.CodeContracts.Code;
using Drarora.Model.OCL.AST;

namespace Drarora.CodeContracts.Translation.Model
{
    /// <summary>
    /// Represents a class invariant translation.
    /// </summary>
    class Invariant : Constraint<InvariantWithMessage>
    {
        /// <summary>
        /// Message for the invariant if there was any specified in the model.
        /// </summary>
        public ExpressionContext Message { get; private set; }

        /// <summary>
        /// Context type the invariant was created for.
        /// </summary>
        public IType Owner { get; private set; }

        /// <summary>
        /// Always false.
        /// </summary>
        public override bool IsStatic
        {
            get { return false; }
        }

        /// <summary>
        /// Not applicable - invariants do not have parameters.
        /// </summary>
        public override bool IsParametersWrapped
        {
            get { throw new System.InvalidOperationException(); }
        }

        public override bool CanAccessThis
        {
            get { return Owner.CanAccessThis; }
        }

        public Invariant(Translation t, InvariantWithMessage invariant, Namespace ownerNamespace, IType owner)
            : base(t, invariant, ownerNamespace)
        {
            Owner = owner;

            // Expected type Boolean and unwrapped, so the condition's code is a plain bool
            // suitable as Contract.Invariant's first argument.
            Expression = ExpressionContext.UnwrappedRoot(t, invariant.Constraint, t.Library.TypesLibrary.Boolean, Drarora.Model.OCL.Types.PropertyType.Unset, this, Namespace);

            // When the model gives no message, Message stays null. Every later use checks for
            // that.
            if (invariant.Message != null)
                Message = ExpressionContext.UnwrappedRoot(t, invariant.Message, t.Library.TypesLibrary.String, Drarora.Model.OCL.Types.PropertyType.Unset, this, Namespace);
        }

        public override void SolveAttributes()
        {
            // The base class solves the condition; only the optional message is solved here.
            base.SolveAttributes();
            if (Message != null)
                Message.SolveAttributes();
        }

        protected override Expression CreateConstraintCode()
        {
            // Both expressions must create their code before AdjustThis reads it below.
            Expression.CreateCode();
            if (Message != null)
                Message.CreateCode();

            var contractInvariantMethod = new MemberAccess(new Identifier("Contract"), new Identifier("Invariant"));
            var invariant = AdjustThis(Owner.UsedName, Expression);
            var call = new Call(contractInvariantMethod, invariant);
            // The message becomes the second argument only when present. For example, an invariant
            // with message m yields Contract.Invariant(cond, m), and one without yields
            // Contract.Invariant(cond).
            if (Message != null)
            {
                var message = AdjustThis(Owner.UsedName, Message);
                call.Arguments.Add(message);
            }
            return call;
        }
    }
}
