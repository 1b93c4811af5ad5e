/*
 * Translates an OCL call into an instance method call on the source whose argument list ends with
 * an extra locale argument. At construction the call looks up a variable named oclLocale in the
 * node's environment. If one is found, a wrapped String expression that references it supplies the
 * locale; otherwise the static OclAny.OclLocale member is used. SolveAttributes and
 * CreateExpressionCode forward to that locale expression, so its attributes are solved and its
 * code is created before the argument list is built.
 */
using System;
using System.Linq;

using Drarora.CodeContracts.Code;
using Drarora.CodeContracts.Translation.Model;
using Drarora.Model.OCL.AST;
using Drarora.Model.OCL.Types;
using OperationCallExp = Drarora.CodeContracts.Translation.Model.OperationCallExp;
using VariableExp = Drarora.Model.OCL.AST.VariableExp;

namespace Drarora.CodeContracts.Translation.Implementation {
    class LocalizedOperationImplementation : IOperationImplementation {
        readonly Identifier name;

        public LocalizedOperationImplementation(Identifier name) {
            this.name = name;
        }

        #region IOperationImplementation Members

        public IExpression CreateCall(OperationCallExp callExpression) {
            return new LocalizedOperationCall(callExpression.Translation, callExpression, this);
        }

        public bool IsSourceWrapped {
            get { return true; }
        }

        public bool IsArgumentsWrapped {
            get { return true; }
        }
        
        #endregion

        class LocalizedOperationCall : OperationCall<LocalizedOperationImplementation> {
            readonly ExpressionContext localeExpressionContext;            

            public LocalizedOperationCall(Translation translation, OperationCallExp callExpression, LocalizedOperationImplementation implementation) : base(translation, callExpression, implementation) { 
                // The as cast yields null both when the lookup finds nothing and when it finds
                // something that is not a VariableDeclaration; either way the static default is
                // used.
                VariableDeclaration variable = callExpression.Node.Environment.Lookup("oclLocale") as VariableDeclaration;
                if (variable != null) {
                    //we have default argument
                    this.localeExpressionContext = ExpressionContext.Wrapped(Translation, new VariableExp(variable), Translation.Library.TypesLibrary.String, CallExpression.Context);
                }
            }

            /// <summary>
            /// Reads ExpressionCode of the locale context, so CreateCode on that context must
            /// already have run, as CreateExpressionCode arranges.
            /// </summary>
            private Expression CreateLocaleArgumentCode() {
                if (this.localeExpressionContext == null) {
                    return new MemberAccess(new Identifier("OclAny"), new Identifier("OclLocale"));
                } else {
                    return this.localeExpressionContext.ExpressionCode;
                }
            }

            /// <summary>
            /// This override does not call the base method and solves only the locale context, if
            /// there is one.
            /// </summary>
            public override void SolveAttributes() {
                if (localeExpressionContext != null) {
                    this.localeExpressionContext.SolveAttributes();
                }
            }

            protected override Expression CreateExpressionCode() {
                if (this.localeExpressionContext != null) {
                    // Must come before CreateLocaleArgumentCode below, which reads the code
                    // produced here.
                    this.localeExpressionContext.CreateCode();
                }
                Call call = new Call(new MemberAccess(CallExpression.Source.ExpressionCode, Implementation.name));
                foreach (var expressionContext in CallExpression.Arguments) {
                    call.Arguments.Add(expressionContext.ExpressionCode);
                }
                // The locale is appended after all declared arguments, so a call with arguments a
                // and b becomes source.Name(a, b, locale).
                call.Arguments.Add(CreateLocaleArgumentCode());
                return call;
            }
        }
    }
}
