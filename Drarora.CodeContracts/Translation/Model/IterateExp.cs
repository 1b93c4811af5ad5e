/*
 * Turns an OCL iterate into a call of the form Source.Iterate<TIterator, TAccumulator>(init,
 * (iterator, accumulator) => body). The constructor creates the iterator and accumulator variables
 * in the context's namespace. It takes the initial value from the accumulator's declared value and
 * types both the body and the initial value as the accumulator's type. The old-value need is
 * pushed from the context into the source, body, init and both variables before each is solved.
 */
using System.Linq;
using Drarora.CodeContracts.Code;
using Drarora.Model.OCL.AST;
using Drarora.Model.OCL.Types;
using Drarora.Model.OCL.Types.SystemTypes;

namespace Drarora.CodeContracts.Translation.Model
{
    class IterateExp : OclExpression<Drarora.Model.OCL.AST.IterateExp>
    {
        private readonly Variable accumulatorVariable;
        private readonly Variable iteratorVariable;

        public ExpressionContext Source { get; private set; }

        public ExpressionContext Body { get; private set; }

        public ExpressionContext Init { get; private set; }

        public IterateExp(Translation t, Drarora.Model.OCL.AST.IterateExp e, IOclExpressionContext context)
            : base(t, e, context)
        {
            accumulatorVariable = new Variable(t, e.Result, context.Namespace);
            // Single allows exactly one iterator; an iterate with none or several throws
            // InvalidOperationException.
            iteratorVariable = new Variable(t, e.Iterator.Single(), context.Namespace);

            Source = ExpressionContext.Wrapped(t, e.Source, e.Source.Type, context);
            // The body is expected to have the accumulator's type, because each body result is the
            // accumulator value for the next step.
            Body = ExpressionContext.Wrapped(t, e.Body, e.Result.PropertyType, context);
            Init = ExpressionContext.Wrapped(t, e.Result.Value, e.Result.PropertyType, context);

            // Set in the constructor and never changed, so the result is always wrapped.
            IsWrapped = true;
        }

        public override void SolveAttributes()
        {
            bool needOldValue = Context.NeedOldValue;
            IsOldValue = Source.NeedOldValue = Body.NeedOldValue = Init.NeedOldValue = needOldValue;
            accumulatorVariable.IsOldValue = iteratorVariable.IsOldValue = needOldValue;

            Source.SolveAttributes();
            Body.SolveAttributes();
            Init.SolveAttributes();
            accumulatorVariable.SolveAttributes();
            iteratorVariable.SolveAttributes();
        }

        protected override Expression CreateExpressionCode()
        {
            // Source, body and init code must exist before their ExpressionCode is read below.
            Source.CreateCode();
            Body.CreateCode();
            Init.CreateCode();
            var args = new ArgumentList();
            // The lambda's parameters run iterator first and accumulator second, matching the
            // order of the generic arguments on Iterate.
            args.Arguments.Add(iteratorVariable.UsedName);
            args.Arguments.Add(accumulatorVariable.UsedName);
            var ma = new MemberAccess(Source.ExpressionCode, new Identifier("Iterate"));
            var generic = new Generic(ma, Translation.TypeUtils.GetWrappedTypeCode(iteratorVariable.Node.PropertyType), Translation.TypeUtils.GetWrappedTypeCode(accumulatorVariable.Node.PropertyType));
            var method = new BinaryOperator(BinaryOperator.OperatorKind.Lambda, args, Body.ExpressionCode);
            // For example, iterating with i over a sequence, using accumulator s of type Integer
            // with initial value 0 and body s + i, yields source.Iterate<Integer, Integer>(0, (i,
            // s) => s + i), with wrapped types and used names.
            return new Call(generic, Init.ExpressionCode, method);
        }
    }
}
