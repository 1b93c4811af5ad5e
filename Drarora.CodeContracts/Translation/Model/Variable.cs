/*
 * Models a declared OCL variable: it registers itself in the translation's variable map, reserves
 * a lower-cased name in the owner namespace, and creates a reference expression for each use. A
 * reference reads the variable's flags only when asked, so IsOldValue and IsDeferred can still
 * change after references exist, up to the point where CreateCode runs.
 */
using Drarora.Model.OCL.AST;
using Drarora.Model.OCL.Types;

namespace Drarora.CodeContracts.Translation.Model {
    class Variable : ModelNode<VariableDeclaration>, IVariable {
        private Name name;
        public bool IsOldValue { get; set; }
        /// <summary>
        /// When true, references generate a call of the variable's name, name(), instead of the
        /// bare name.
        /// </summary>
        public bool IsDeferred { get; set; }

        public Code.Identifier UsedName {
            get { return this.name.Used; }
        }

        public Variable(Translation t, VariableDeclaration declaration, Namespace ownerNamespace) : base(t, declaration) {
            // The mapping happens before the Name is created, and UsedName stays null until the
            // namespace's Name gets an identifier through Set.
            t.MapVariable(declaration, this);
            this.name = new Name(ownerNamespace, Code.CSharpHelpers.LowerCaseName(declaration.Name));
        }

        public void SolveAttributes() { }

        public IExpression CreateVariableReference(VariableExp expression) {
            return new VariableReference(expression.Translation, expression, this);
        }

        class VariableReference : IExpression {
            readonly Variable variable;
            public Translation Translation { get; private set; }

            public Code.Expression ExpressionCode { get; private set; }

            public bool HasError { get; private set; }

            /// <summary>
            /// The expression argument is not stored, because a reference needs only the variable
            /// and the translation.
            /// </summary>
            public VariableReference(Translation translation, VariableExp expression, Variable variable) {
                this.Translation = translation;
                this.variable = variable;
            }

            public bool IsOldValue {
                get { return variable.IsOldValue; }
            }

            public void SolveAttributes() { }



            /// <summary>
            /// IsDeferred is read at this point, so its value at code time decides between name()
            /// and name.
            /// </summary>
            public void CreateCode() {
                if (variable.IsDeferred) {
                    this.ExpressionCode = new Code.Call(variable.UsedName);
                }else {
                    this.ExpressionCode = variable.UsedName;
                }
            }

            #region IExpression Members


            public bool IsWrapped {
                get { return true; }
            }

            #endregion
        }
    }
}
