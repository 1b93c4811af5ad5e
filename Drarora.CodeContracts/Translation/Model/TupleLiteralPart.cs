/*
 * Represents one named part of a tuple literal and generates OclTuple.Part(name, type, value) from
 * the attribute name, the code of the part's type and the code of its value. The value is wrapped
 * with the part's type in the parent's context. SolveAttributes passes the parent's old-value flag
 * on before solving, and CreateCode generates the value before building the call.
 */
using System;
using Drarora.CodeContracts.Code;

namespace Drarora.CodeContracts.Translation.Model {
    class TupleLiteralPart : ModelNode<Drarora.Model.OCL.AST.TupleLiteralPart> {
        public ExpressionContext Value { get; private set; }

        public Expression PartCode { get; private set; }

        public TupleLiteralExp Parent { get; private set; }

        public TupleLiteralPart(Translation t, Drarora.Model.OCL.AST.TupleLiteralPart node, TupleLiteralExp parent) : base(t, node) {
            this.Parent = parent;
            this.Value = ExpressionContext.Wrapped(t, node.Value, node.Type, parent.Context);
        }

        public void SolveAttributes() {
            Value.NeedOldValue = Parent.IsOldValue;
            Value.SolveAttributes();
        }

        public void CreateCode() {
            this.PartCode = CreatePartCode();
        }

        protected Expression CreatePartCode() {
            Value.CreateCode();
            Expression method = new MemberAccess(new Identifier("OclTuple"), new Identifier("Part"));
            Expression type = Translation.TypeUtils.GetTypeExpressionCode(Node.Type);
            // For example, a part x : Integer = 1 gives OclTuple.Part("x", typeCode, valueCode),
            // with the name emitted as a string literal.
            return new Call(method,
                new StringLiteral(Node.Attribute.Name),
                type,
                Value.ExpressionCode);
        }
    }
}
