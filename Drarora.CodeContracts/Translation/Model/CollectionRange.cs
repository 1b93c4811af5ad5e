/*
 * Represents a first..last range inside a collection literal and generates it as the call
 * Ocl.Range(first, last). Both bounds are wrapped with the range node's own type in the parent's
 * context. SolveAttributes passes the parent's old-value flag to both bounds before solving them,
 * and CreateCode creates the bounds' code before building the call.
 */
using System;
using Drarora.CodeContracts.Code;

namespace Drarora.CodeContracts.Translation.Model {
    class CollectionRange : ModelNode<Drarora.Model.OCL.AST.CollectionRange>, ICollectionLiteralPart {
        public CollectionLiteralExp Parent { get; private set; }

        public Expression PartCode { get; private set; }

        public ExpressionContext First { get; private set; }

        public ExpressionContext Last { get; private set; }

        public CollectionRange(Translation t, Drarora.Model.OCL.AST.CollectionRange node, CollectionLiteralExp parent) : base(t, node) {
            // Both bounds get the range node's type as their expected type, whereas CollectionItem
            // uses the parent's element type.
            this.First = ExpressionContext.Wrapped(t, node.First, Node.Type, parent.Context);
            this.Last = ExpressionContext.Wrapped(t, node.Last, Node.Type, parent.Context);
            this.Parent = parent;
        }

        public void CreateCode() {
            this.PartCode = CreatePartCode();
        }

        public void SolveAttributes() {
            this.First.NeedOldValue = this.Parent.IsOldValue;
            this.Last.NeedOldValue = this.Parent.IsOldValue;
            this.First.SolveAttributes();
            this.Last.SolveAttributes();
        }

        protected Expression CreatePartCode() {
            // The bounds' code is created here because the call below reads their ExpressionCode;
            // the result keeps the bounds in order, first then last.
            First.CreateCode();
            Last.CreateCode();
            Expression methodName = new MemberAccess(new Identifier("Ocl"), new Identifier("Range"));
            return new Call(methodName, First.ExpressionCode, Last.ExpressionCode);
        }
    }
}
