/*
 * Wraps one OCL AST expression node in a translation-model node chosen by its runtime type, and
 * records the type and form (wrapped or unwrapped) its parent expects from it. Child contexts are
 * made with Wrapped or Unwrapped and take Constraint and Namespace from the parent context. Root
 * contexts are made with WrappedRoot or UnwrappedRoot and receive them directly. SolveAttributes
 * must run before CreateCode. The first lets the node settle its attributes and checks the
 * old-value requirement. The second generates the node's code, substitutes error code when either
 * step failed, and converts between wrapped and unwrapped form when the node's form differs from
 * the one this context expects.
 */
using Drarora.CodeContracts.Code;
using Drarora.Model.OCL.Types;

namespace Drarora.CodeContracts.Translation.Model
{
    class ExpressionContext : IOclExpressionContext
    {
        private readonly Translation translation;
        /// <summary>
        /// Set when the node itself succeeded but broke this context's old-value requirement;
        /// CreateCode treats it like a node error.
        /// </summary>
        private bool hasError;

        public IOclExpression Expression { get; private set; }

        public Expression ExpressionCode { get; private set; }

        public Classifier ExpectedType { get; private set; }

        public PropertyType ExpectedPropertyType { get; private set; }

        /// <summary>
        /// Settable, unlike the other expectations, because the interface exposes a setter for it.
        /// </summary>
        public bool IsWrapped { get; set; }

        public bool NeedOldValue { get; set; }

        public IConstraint Constraint { get; private set; }

        public Namespace Namespace { get; private set; }

        private ExpressionContext(Translation t, Drarora.Model.OCL.AST.OclExpression e, Classifier expectedType, PropertyType expectedPropertyType,
                                  bool isWrapped, IConstraint constraint, Namespace ns)
        {
            translation = t;
            ExpectedType = expectedType;
            ExpectedPropertyType = expectedPropertyType;
            IsWrapped = isWrapped;
            Constraint = constraint;
            Namespace = ns;
            // Created last so that ExpectedType, IsWrapped, Constraint and Namespace are already
            // assigned when the node's constructor receives this context.
            Expression = Create(t, e);
        }

        public static ExpressionContext Wrapped(Translation t, Drarora.Model.OCL.AST.OclExpression e, Classifier expectedType, IOclExpressionContext parent)
        {
            return new ExpressionContext(t, e, expectedType, PropertyType.Unset, true, parent.Constraint, parent.Namespace);
        }

        public static ExpressionContext Unwrapped(Translation t, Drarora.Model.OCL.AST.OclExpression e, Classifier expectedType, PropertyType expectedPropertyType, IOclExpressionContext parent)
        {
            return new ExpressionContext(t, e, expectedType, expectedPropertyType, false, parent.Constraint, parent.Namespace);
        }

        public static ExpressionContext WrappedRoot(Translation t, Drarora.Model.OCL.AST.OclExpression e, Classifier expectedType, IConstraint constraint, Namespace ns)
        {
            return new ExpressionContext(t, e, expectedType, PropertyType.Unset, true, constraint, ns);
        }

        public static ExpressionContext UnwrappedRoot(Translation t, Drarora.Model.OCL.AST.OclExpression e, Classifier expectedType, PropertyType expectedPropertyType, IConstraint constraint, Namespace ns)
        {
            return new ExpressionContext(t, e, expectedType, expectedPropertyType, false, constraint, ns);
        }

        /// <summary>
        /// Cases are tested top to bottom, so if one AST type derives from another listed later,
        /// the earlier case wins; any node type not listed becomes an ErrorExp.
        /// </summary>
        private IOclExpression Create(Translation t, Drarora.Model.OCL.AST.OclExpression e)
        {
            switch (e)
            {
                case Drarora.Model.OCL.AST.BooleanLiteralExp n: return new BooleanLiteralExp(t, n, this);
                case Drarora.Model.OCL.AST.StringLiteralExp n: return new StringLiteralExp(t, n, this);
                case Drarora.Model.OCL.AST.InvalidLiteralExp n: return new InvalidLiteralExp(t, n, this);
                case Drarora.Model.OCL.AST.NullLiteralExp n: return new NullLiteralExp(t, n, this);
                case Drarora.Model.OCL.AST.IntegerLiteralExp n: return new IntegerLiteralExp(t, n, this);
                case Drarora.Model.OCL.AST.RealLiteralExp n: return new RealLiteralExp(t, n, this);
                case Drarora.Model.OCL.AST.UnlimitedNaturalLiteralExp n: return new UnlimitedNaturalLiteralExp(t, n, this);
                case Drarora.Model.OCL.AST.EnumLiteralExp n: return new EnumLiteralExp(t, n, this);
                case Drarora.Model.OCL.AST.CollectionLiteralExp n: return new CollectionLiteralExp(t, n, this);
                case Drarora.Model.OCL.AST.TupleLiteralExp n: return new TupleLiteralExp(t, n, this);
                case Drarora.Model.OCL.AST.IfExp n: return new IfExp(t, n, this);
                case Drarora.Model.OCL.AST.LetExp n: return new LetExp(t, n, this);
                case Drarora.Model.OCL.AST.IterateExp n: return new IterateExp(t, n, this);
                case Drarora.Model.OCL.AST.IteratorExp n: return new IteratorExp(t, n, this);
                case Drarora.Model.OCL.AST.VariableExp n: return new VariableExp(t, n, this);
                case Drarora.Model.OCL.AST.TypeExp n: return new TypeExp(t, n, this);
                case Drarora.Model.OCL.AST.OperationCallExp n: return new OperationCallExp(t, n, this);
                case Drarora.Model.OCL.AST.PropertyCallExp n: return new PropertyCallExp(t, n, this);
                default: return new ErrorExp(t, e, this);
            }
        }

        public void SolveAttributes()
        {
            Expression.SolveAttributes();
            // When the node already reported an error, the old-value check is skipped, so one
            // fault is not reported twice.
            if (Expression.HasError)
                return;
            if (NeedOldValue && !Expression.IsOldValue)
            {
                translation.AddError(Errors.ExpressionIsNotOldValue);
                hasError = true;
            }
        }

        public void CreateCode()
        {
            // Starts as true so that error code is treated as wrapped: in a context with IsWrapped
            // false, ErrorCode(ExpectedType) still passes through UnwrapExpression below.
            bool isWrapped = true;
            Expression code;
            if (Expression.HasError || hasError)
                code = translation.ExpressionUtils.ErrorCode(ExpectedType);
            else
            {
                Expression.CreateCode();
                code = Expression.ExpressionCode;
                isWrapped = Expression.IsWrapped;
            }
            // Four cases: node wrapped and context unwrapped gives an unwrap; node unwrapped and
            // context wrapped gives a wrap; when both forms match, the code is used unchanged.
            if (isWrapped && !IsWrapped)
                code = translation.TypeUtils.UnwrapExpression(code, ExpectedType, ExpectedPropertyType);
            else if (!isWrapped && IsWrapped)
                code = translation.TypeUtils.WrapExpression(code, Expression.Expression.Type, ExpectedType);
            ExpressionCode = code;
        }
    }
}
