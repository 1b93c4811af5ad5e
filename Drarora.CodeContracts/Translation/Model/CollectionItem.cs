/*
 * Represents a single element of a collection literal, holding its expression wrapped and typed
 * with the literal's element type. SolveAttributes copies the parent's old-value flag into the
 * item before solving it. CreateCode generates the item's code and exposes it unchanged as
 * PartCode.
 */
using System;
using Drarora.CodeContracts.Code;

namespace Drarora.CodeContracts.Translation.Model {
    class CollectionItem : ModelNode<Drarora.Model.OCL.AST.CollectionItem>, ICollectionLiteralPart {
        public CollectionLiteralExp Parent { get; private set; }

        public Expression PartCode { get; private set; }

        public ExpressionContext Item { get; private set; }

        public CollectionItem(Translation t, Drarora.Model.OCL.AST.CollectionItem node, CollectionLiteralExp parent) : base(t, node) {
            this.Parent = parent;
            // The cast assumes the parent literal is typed as a CollectionType, and its element
            // type becomes the item's expected type.
            this.Item = ExpressionContext.Wrapped(t, node.Item, ((Drarora.Model.OCL.Types.CollectionType)parent.Node.Type).ElementType, parent.Context);
        }

        public void SolveAttributes() {
            this.Item.NeedOldValue = this.Parent.IsOldValue;
            this.Item.SolveAttributes();
        }

        public void CreateCode() {
            this.Item.CreateCode();
            this.PartCode = this.Item.ExpressionCode;
        }
    }
}
