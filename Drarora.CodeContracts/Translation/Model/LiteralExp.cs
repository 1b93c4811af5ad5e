/*
 * Turns OCL literal values into code. The shared base fixes each kind's wrap flag in its
 * constructor and copies the old-value need from the context. String, Integer and Real literals
 * are unwrapped and become plain C# literals. Invalid, null and UnlimitedNatural literals are
 * wrapped and become Ocl members or constants chosen by the expected type. Boolean literals
 * instead follow the context's wrap flag.
 */
using Drarora.CodeContracts.Code;
using Drarora.Model.OCL.AST;
using Drarora.Model.OCL.Types;
using Drarora.Model.OCL.Types.SystemTypes;

namespace Drarora.CodeContracts.Translation.Model
{
    abstract class LiteralExp<TExpression> : OclExpression<TExpression> where TExpression : Drarora.Model.OCL.AST.OclExpression
    {
        protected LiteralExp(Translation t, TExpression e, IOclExpressionContext ctx, bool wrapped)
            : base(t, e, ctx)
        {
            // Fixed per literal kind by each subclass constructor; only BooleanLiteralExp changes
            // it later.
            IsWrapped = wrapped;
        }

        public override void SolveAttributes()
        {
            IsOldValue = Context.NeedOldValue;
        }
    }

    ///<summary>
    /// [ <i>true</i> | <i>false</i> ]
    ///</summary>
    class BooleanLiteralExp : LiteralExp<Drarora.Model.OCL.AST.BooleanLiteralExp>
    {
        public BooleanLiteralExp(Translation t, Drarora.Model.OCL.AST.BooleanLiteralExp e, IOclExpressionContext ctx)
            : base(t, e, ctx, true)
        {
        }

        /// <summary>
        /// Replaces the base method without calling it, so the constructor's true is overwritten by
        /// the context's wrap flag and IsOldValue is not copied here.
        /// </summary>
        public override void SolveAttributes()
        {
            IsWrapped = Context.IsWrapped;
        }

        protected override Expression CreateExpressionCode()
        {
            // For example, true in a wrapped context yields Ocl.True, and in an unwrapped one
            // yields the C# literal true.
            if (IsWrapped)
                return new MemberAccess(new  Identifier("Ocl"), new Identifier(Node.Value ? "True" : "False"));
            else
                return new BooleanLiteral(Node.Value);
        }
    }

    ///<summary>
    /// [ <i>'</i>|<i>"</i><i>Any text, apart</i> from <i>'</i>|<i>"</i><i>"</i> or <code>\</code> and <b>LF</b>: <b>Character</b>|<i>'</i> <code>\</code> <i>L</i>|<i>P</i|<i>N</i>|<i>S</i> { <code>|</code> <i>L</i>|<i>P</i>|<i>N</i>|<i>S</i> } <i>'</i><i>or"</i> |<i>'</i>|<i>"</i>| <code>\\</code> |<code>\n</code> <b>LF</b> |<code>\t</code> <b>TAB</b>|<code>\a</code> <b>BEL</b>|<code>\b</code> <b>BACKSPACE</b>|<code>\f</code> <b>FF</b>|<code>\v</code> <b>VT</b>|<code>\r</code> <b>CR</b>|<code>\x</code> <b>HT { HT }</b> | <code>\u</code> HT HT HT HT ]
    ///</summary>
    class StringLiteralExp : LiteralExp<Drarora.Model.OCL.AST.StringLiteralExp>
    {
        public StringLiteralExp(Translation t, Drarora.Model.OCL.AST.StringLiteralExp e, IOclExpressionContext ctx)
            : base(t, e, ctx, false)
        {
        }

        protected override Expression CreateExpressionCode()
        {
            return new StringLiteral(Node.Value);
        }
    }

    ///<summary>
    /// [ <code>invalid</code> ]
    ///</summary>
    class InvalidLiteralExp : LiteralExp<Drarora.Model.OCL.AST.InvalidLiteralExp>
    {
        public InvalidLiteralExp(Translation t, Drarora.Model.OCL.AST.InvalidLiteralExp e, IOclExpressionContext ctx)
            : base(t, e, ctx, true)
        {
        }

        protected override Expression CreateExpressionCode()
        {
            // Invalid is given the context's expected type rather than its own, so the constant is
            // chosen by the type the surrounding expression needs.
            var contextType = Context.ExpectedType;
            return Translation.ExpressionUtils.GenericConstantCode(contextType, new Identifier("Invalid"));
        }

    }

    ///<summary>
    /// [ <code>null</code> ]
    ///</summary>
    class NullLiteralExp : LiteralExp<Drarora.Model.OCL.AST.NullLiteralExp>
    {

        public NullLiteralExp(Translation t, Drarora.Model.OCL.AST.NullLiteralExp e, IOclExpressionContext ctx)
            : base(t, e, ctx, true)
        {
        }

        protected override Expression CreateExpressionCode()
        {
            // As with invalid, null takes its constant from the context's expected type.
            var contextType = Context.ExpectedType;
            return Translation.ExpressionUtils.GenericConstantCode(contextType, new Identifier("Null"));
        }

    }

    /// <summary>
    /// [{0|1|..|9}{0|1|..|9}]
    /// </summary>
    class IntegerLiteralExp : LiteralExp<Drarora.Model.OCL.AST.IntegerLiteralExp>
    {
        public IntegerLiteralExp(Translation t, Drarora.Model.OCL.AST.IntegerLiteralExp e, IOclExpressionContext ctx)
            : base(t, e, ctx, false)
        {
        }

        protected override Expression CreateExpressionCode()
        {
            // The value is emitted as a 32-bit int literal through an explicit cast.
            return new Int32Literal((int)Node.Value);
        }
    }

    ///<summary>
    /// [ <i>[1-9][0-9]*</i><code>.</code><i>[0-9]+ ([ eE ][+-]?[0-9]+)?</i> ]
    ///</summary>
    class RealLiteralExp : LiteralExp<Drarora.Model.OCL.AST.RealLiteralExp>
    {
        public RealLiteralExp(Translation t, Drarora.Model.OCL.AST.RealLiteralExp node, IOclExpressionContext context)
            : base(t, node, context, false)
        {
        }

        protected override Expression CreateExpressionCode()
        {
            // Real values are emitted as double literals.
            return new DoubleLiteral(Node.Value);
        }
    }

    ///<summary>
    /// [ <i>NonNegativeInteger</i> | <i>*</i> ]
    ///</summary>
    class UnlimitedNaturalLiteralExp : LiteralExp<Drarora.Model.OCL.AST.UnlimitedNaturalLiteralExp>
    {
        public UnlimitedNaturalLiteralExp(Translation t, Drarora.Model.OCL.AST.UnlimitedNaturalLiteralExp node, IOclExpressionContext context)
            : base(t, node, context, true)
        {
        }

        protected override Expression CreateExpressionCode()
        {
            return new MemberAccess(new Identifier("Ocl"), new Identifier("Unlimited"));
        }
    }
}
