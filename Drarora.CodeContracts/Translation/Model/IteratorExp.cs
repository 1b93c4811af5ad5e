/*
 * Turns OCL iterator expressions such as source->name(it | body) into code. The library supplies
 * the call's shape, chosen by the iterator name and the source's collection type. The constructor
 * builds the iterator variables, the wrapped source, and the body context, whose expected type
 * comes from the iterator operation. Last, it creates the iterator call from this object. The
 * old-value need goes from the context into the source, the body and every iterator variable.
 * Solving and code creation visit the source, the body, the variables and then the call.
 */
using System.Collections.Generic;
using System.Linq;
using Drarora.CodeContracts.Code;
using Drarora.Model.OCL.AST;
using Drarora.Model.OCL.Types;
using Drarora.Model.OCL.Types.SystemTypes;

namespace Drarora.CodeContracts.Translation.Model
{
    ///<summary>
    /// [ <i>source</i> -> <i>iteratorName</i>( <i>iterator : iteratorType</i> | <i>body</i>)]
    ///</summary>
    class IteratorExp : OclExpression<Drarora.Model.OCL.AST.IteratorExp>
    {
        private readonly List<Variable> iterators;

        public ExpressionContext Source { get; private set; }

        public ExpressionContext Body { get; private set; }

        public List<Variable> Iterators
        {
            get { return iterators; }
        }

        public IExpression IteratorCall { get; private set; }

        public IteratorExp(Translation t, Drarora.Model.OCL.AST.IteratorExp e, IOclExpressionContext context)
            :base(t, e, context)
        {
            iterators = e.Iterator.Select(iterator => new Variable(t, iterator, context.Namespace)).ToList();
            Source = ExpressionContext.Wrapped(t, e.Source, e.Source.Type, context);
            // The cast requires the source to have a CollectionType; any other type throws
            // InvalidCastException.
            var collectionType = (CollectionType)e.Source.Type;
            IteratorOperation iteratorImplementation = collectionType.LookupIteratorOperation(e.IteratorName);
            // The body's expected type is computed by the iterator operation from the collection
            // type, the body's own type and the type table, rather than taken directly from the
            // body.
            var bodyType = iteratorImplementation.BodyType(collectionType, e.Body.Type, Translation.Library.TypesLibrary.TypeTable);
            Body = ExpressionContext.Wrapped(t, e.Body, bodyType, context);
            IsWrapped = true;
            // The call is created last, once the Source, Body and iterators it can reach through
            // this are already set.
            IteratorCall = Translation.Library.GetIteratorImplementation(Node.IteratorName, collectionType).CreateCall(this);
        }

        public override void SolveAttributes()
        {
            bool needOldValue = Context.NeedOldValue;
            IsOldValue = Source.NeedOldValue = Body.NeedOldValue = needOldValue;
            foreach (var variable in iterators)
            {
                variable.IsOldValue = needOldValue;
            }
            Source.SolveAttributes();
            Body.SolveAttributes();
            foreach (var variable in iterators)
            {
                variable.SolveAttributes();
            }
            IteratorCall.SolveAttributes();
        }

        protected override Expression CreateExpressionCode()
        {
            Source.CreateCode();
            Body.CreateCode();
            IteratorCall.CreateCode();
            // The expression's code is exactly the iterator call's code. Source and Body create
            // their code first.
            return IteratorCall.ExpressionCode;
        }
    }
}
