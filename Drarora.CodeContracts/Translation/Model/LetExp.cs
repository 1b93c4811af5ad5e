/*
 * Turns an OCL let expression into code built by ExpressionUtils.LetExpressionCode from the
 * variable's name and type, its value, the expected type and the body. The variable's value is
 * expected as the variable's declared type. The body is expected as the context's expected type.
 * When the InvalidLet setting is on, the variable is marked deferred, its type becomes Func<T> and
 * its value becomes a parameterless lambda.
 */
using System;
using Drarora.CodeContracts.Code;
using Drarora.Model.OCL.AST;
using Drarora.Model.OCL.Types;
using Drarora.Model.OCL.Types.SystemTypes;

namespace Drarora.CodeContracts.Translation.Model
{
    ///<summary>
    /// [ <i>let</i> <i>variable</i> : <i>variableType</i> <code>=</code> <i>varExpression</i> <code>in</code> <i>inExpression</i> ]
    ///</summary>
    class LetExp : OclExpression<Drarora.Model.OCL.AST.LetExp>
    {
        private readonly Variable variable;

        public ExpressionContext InExp { get; private set; }

        public ExpressionContext VarExp { get; private set; }

        public LetExp(Translation t, Drarora.Model.OCL.AST.LetExp e, IOclExpressionContext context)
            :base(t, e, context)
        {
            variable = new Variable(t, e.Variable, context.Namespace);
            // The body uses the context's expected type, while the expectedType passed to
            // LetExpressionCode below uses the let node's own type.
            InExp = ExpressionContext.Wrapped(t, e.InExpression, Context.ExpectedType, context);
            VarExp = ExpressionContext.Wrapped(t, e.Variable.Value, e.Variable.PropertyType, context);
        }

        public override void SolveAttributes()
        {
            bool needOld = Context.NeedOldValue;
            IsOldValue = VarExp.NeedOldValue = InExp.NeedOldValue = variable.IsOldValue = needOld;
            // IsDeferred must be set before variable.SolveAttributes runs below. The same setting
            // must also be checked in CreateExpressionCode so that the type and the value change
            // together.
            if (Translation.Settings.InvalidLet)
                variable.IsDeferred = true;
            IsWrapped = true;
            VarExp.SolveAttributes();
            InExp.SolveAttributes();
            variable.SolveAttributes();
        }

        protected override Expression CreateExpressionCode()
        {
            VarExp.CreateCode();
            InExp.CreateCode();
            Expression type = Translation.TypeUtils.GetWrappedTypeCode(variable.Node.PropertyType);
            Expression expectedType = Translation.TypeUtils.GetWrappedTypeCode(Node.Type);
            Expression varCode = VarExp.ExpressionCode;
            if (Translation.Settings.InvalidLet)
            {
                // For example, an Integer variable with value x + 1 becomes the type Func<wrapped
                // Integer> with value () => x + 1.
                type = new Generic(new Identifier("Func"), type);
                varCode = new BinaryOperator(BinaryOperator.OperatorKind.Lambda, new ArgumentList(),
                                             varCode);
            }
            return Translation.ExpressionUtils.LetExpressionCode(variable.UsedName, type, varCode, expectedType, InExp.ExpressionCode);
        }
    }
}
