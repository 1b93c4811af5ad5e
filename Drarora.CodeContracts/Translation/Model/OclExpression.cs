/*
 * Base class for translated OCL expression nodes, holding their context, status flags and
 * generated code. Subclasses supply SolveAttributes and CreateExpressionCode. CreateCode refuses
 * to run on a node marked with an error and stores the subclass's result in ExpressionCode.
 */
using System;
using Drarora.CodeContracts.Code;

namespace Drarora.CodeContracts.Translation.Model {
    abstract class OclExpression<TExpression> : ModelNode<TExpression>, IOclExpression where TExpression : Drarora.Model.OCL.AST.OclExpression {
        public IOclExpressionContext Context { get; private set; }

        public bool IsWrapped { get; protected set; }

        public bool IsOldValue { get; protected set; }

        public bool HasError { get; protected set; }

        /// <summary>
        /// Null until CreateCode has run successfully.
        /// </summary>
        public Expression ExpressionCode { get; private set; }

        public Drarora.Model.OCL.AST.OclExpression Expression {
            get { return this.Node; }
        }

        protected OclExpression(Translation t, TExpression exp, IOclExpressionContext ctx) : base(t, exp) {
            this.Context = ctx;
        }

        /// <summary>
        /// Throws InvalidOperationException when HasError is set, so a node with an error never
        /// reaches CreateExpressionCode.
        /// </summary>
        public void CreateCode() {
            if (HasError) {
                throw new InvalidOperationException();
            }
            this.ExpressionCode = CreateExpressionCode();
        }

        protected abstract Expression CreateExpressionCode();

        public abstract void SolveAttributes();
    }
}
