/*
 * Builds code-model expression nodes for generated contract code: reading and writing named tuple
 * parts, Contract.Result and Contract.OldValue calls, generic Ocl constants, let expressions and
 * parameterless lambdas. Type-dependent pieces go to the TypeUtils of the shared Translation, so
 * wrapping and unwrapping follow its classifier mapping.
 */
using Drarora.CodeContracts.Code;
using Drarora.Model.OCL.Types;

namespace Drarora.CodeContracts.Translation
{
    internal class ExpressionUtils
    {
        private readonly Translation translation;

        public ExpressionUtils(Translation translation)
        {
            this.translation = translation;
        }

        /// <summary>
        /// Builds the call tupleExpression.Get&lt;T&gt;("partName"), where the caller supplies the
        /// type argument T.
        /// </summary>
        public Expression TupleGetExpression(Expression tupleExpression, Expression typeExpression, string partName)
        {
            return new Call(new MemberAccess(tupleExpression, new Generic(new Identifier("Get"), typeExpression)), new StringLiteral(partName));
        }

        /// <summary>
        /// Reads the part with the classifier's wrapped type as the type argument, then converts
        /// the result to the C# type; propertyType decides whether that result is nullable.
        /// </summary>
        public Expression UnwrapResultExpression(Expression tupleExpression, Classifier type, PropertyType propertyType, string name)
        {
            return translation.TypeUtils.UnwrapExpression(TupleGetExpression(tupleExpression, translation.TypeUtils.GetWrappedTypeCode(type), name), type, propertyType);
        }

        /// <summary>
        /// Builds OclTuple.Part(name, typeDescriptor, wrappedValue); expectedType goes to
        /// WrapExpression as the context type, which only matters when type is Void.
        /// </summary>
        public Expression WrapResultExpression(Classifier type, Classifier expectedType, string name, Expression exp)
        {
            Expression get = new MemberAccess(new Identifier("OclTuple"), new Identifier("Part"));
            return new Call(get, new StringLiteral(name), translation.TypeUtils.GetTypeExpressionCode(type), translation.TypeUtils.WrapExpression(exp, type, expectedType));
        }

        public Expression InitializedVariableExpression(Expression type, Identifier name, Expression init)
        {
            // An assignment whose left side is a declaration, giving the form T name = init.
            return new BinaryOperator(BinaryOperator.OperatorKind.Assign, new Declaration(type, name), init);
        }

        public Expression ResultCode(Expression type)
        {
            return new Call(new MemberAccess(new Identifier("Contract"), new Generic(new Identifier("Result"), type)));
        }

        internal Expression OldValue(Expression n)
        {
            return new Call(new MemberAccess(new Identifier("Contract"), new Identifier("OldValue")), n);
        }

        internal Expression ErrorCode(Classifier expectedType)
        {
            return GenericConstantCode(expectedType, new Identifier("Error"));
        }

        /// <summary>
        /// Builds Ocl.Name&lt;W&gt;() with W the wrapped type of expectedType; ErrorCode uses it
        /// with the name Error.
        /// </summary>
        internal Expression GenericConstantCode(Classifier expectedType, Identifier name)
        {
            return new Call(new MemberAccess(new Identifier("Ocl"),
                new Generic(name, translation.TypeUtils.GetWrappedTypeCode(expectedType))));
        }

        /// <summary>
        /// Emits Ocl.Let&lt;V, B&gt;(value, name =&gt; body), binding the variable as a lambda
        /// parameter; this overload states the body type explicitly.
        /// </summary>
        public Expression LetExpressionCode(Expression variableName, Expression variableType, Expression variableExpression, Expression bodyType, Expression bodyExpression)
        {
            Expression body = new BinaryOperator(BinaryOperator.OperatorKind.Lambda, variableName, bodyExpression);

            Expression generic = new Generic(new Identifier("Let"), variableType, bodyType);

            return new Call(new MemberAccess(new Identifier("Ocl"), generic), variableExpression, body);
        }

        /// <summary>
        /// Same as the overload above, but only the variable type is given as a type argument.
        /// </summary>
        public Expression LetExpressionCode(Expression variableName, Expression variableType, Expression variableExpression, Expression bodyExpression)
        {
            Expression body = new BinaryOperator(BinaryOperator.OperatorKind.Lambda, variableName, bodyExpression);

            Expression generic = new Generic(new Identifier("Let"), variableType);

            return new Call(new MemberAccess(new Identifier("Ocl"), generic), variableExpression, body);
        }

        /// <summary>
        /// A lambda with an empty argument list, i.e. () =&gt; exp.
        /// </summary>
        public Expression NullaryLambda(Expression exp)
        {
            return new BinaryOperator(BinaryOperator.OperatorKind.Lambda, new ArgumentList(), exp);
        }
    }
}
