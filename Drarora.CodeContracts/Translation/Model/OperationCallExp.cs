/*
 * Translates an OCL operation call through an implementation object that the library chooses for
 * the call. The constructor builds contexts for the source and the arguments in the forms the
 * implementation asks for, then lets the implementation create the Call. SolveAttributes passes
 * the old-value requirement down to the children and then takes the wrapped and error state from
 * the Call. CreateExpressionCode generates the children first, then the call, and wraps the result
 * in OldValue where @pre starts.
 */
using System.Collections.Generic;
using System.Linq;
using Drarora.CodeContracts.Code;
using Drarora.Model.OCL.Types;

namespace Drarora.CodeContracts.Translation.Model
{
    ///<summary>
    /// [ <i>source</i> <code>.</code>|<code>-></code> <i>operation</i> ( <i>arguments</i> ) ]
    ///</summary>
    class OperationCallExp : OclExpression<Drarora.Model.OCL.AST.OperationCallExp>
    {
        public ExpressionContext Source { get; private set; }

        public List<ExpressionContext> Arguments { get; private set; }

        public IExpression Call { get; private set; }

        public OperationCallExp(Translation t, Drarora.Model.OCL.AST.OperationCallExp e, IOclExpressionContext context)
            : base(t, e, context)
        {
            var implementation = t.Library.GetOperationImplementation(e);
            // A type-expression source, as in a static call, gets no context unless the
            // implementation wants it wrapped; Source then stays null.
            if (!(e.Source is Drarora.Model.OCL.AST.TypeExp) || implementation.IsSourceWrapped)
                Source = implementation.IsSourceWrapped
                    ? ExpressionContext.Wrapped(t, e.Source, e.Source.Type, context)
                    : ExpressionContext.Unwrapped(t, e.Source, e.Source.Type, PropertyType.Unset, context);
            // Out parameters take no argument, so dropping them lines argument i up with parameter
            // i. For op(out a, b) called with one argument, that argument is matched with b.
            var parameters = e.ReferredOperation.Parameters.Where(p => p.Direction != ParameterDirection.Out).ToList();
            Arguments = new List<ExpressionContext>();
            for (int i = 0; i < e.Arguments.Count; i++)
            {
                var argument = e.Arguments[i];
                // Arguments past the declared parameters, or all arguments when the implementation
                // wants wrapped ones, are wrapped using their own type.
                if (implementation.IsArgumentsWrapped || i >= parameters.Count)
                    Arguments.Add(ExpressionContext.Wrapped(t, argument, argument.Type, context));
                else
                    Arguments.Add(ExpressionContext.Unwrapped(t, argument, parameters[i].Type, parameters[i].PropertyType, context));
            }
            Call = implementation.CreateCall(this);
        }

        public override void SolveAttributes()
        {
            // A call marked @pre, or one inside a context that already needs old values, makes its
            // whole subtree old-value, and each child context then checks that its node can
            // satisfy this.
            IsOldValue = Context.NeedOldValue || Node.IsPre;
            if (Source != null)
            {
                Source.NeedOldValue = IsOldValue;
                Source.SolveAttributes();
            }
            foreach (var argument in Arguments)
            {
                argument.NeedOldValue = IsOldValue;
                argument.SolveAttributes();
            }
            Call.SolveAttributes();
            IsWrapped = Call.IsWrapped;
            HasError = Call.HasError;
        }

        protected override Expression CreateExpressionCode()
        {
            if (Source != null)
                Source.CreateCode();
            foreach (var argument in Arguments)
            {
                argument.CreateCode();
            }
            Call.CreateCode();
            // OldValue is emitted only where @pre starts. Inside a postcondition, a.f@pre() wraps
            // the call once, while its children see NeedOldValue and add no OldValue of their own.
            if (Node.IsPre && !Context.NeedOldValue)
                return Translation.ExpressionUtils.OldValue(Call.ExpressionCode);
            return Call.ExpressionCode;
        }
    }
}
