/*
 * Adds operator nodes to the expression precedence scheme. A binary operator finds its symbol and
 * precedence by the enum's integer value in two parallel arrays, so the enum and both arrays must
 * stay in the same order and length. Left-associative operators accept an equal-precedence left
 * child and parenthesise an equal-precedence right child; assignment-level operators do the
 * reverse.
 */
using System.Text;

namespace Drarora.CodeContracts.Code
{
  internal class BinaryOperator : Expression
  {
    public enum OperatorKind { Lambda, Assign, Add, Subtract, Multiply, Divide, Equal, NotEqual, Less, LessOrEqual, Greater, GreaterOrEqual, And }
    private static readonly string[] symbols = { "=>", "=", "+", "-", "*", "/", "==", "!=", "<", "<=", ">", ">=", "&&" };
    /// <summary>
    /// Multiplicative (80) binds tighter than additive (70), then relational (60), equality (50)
    /// and &amp;&amp; (40). Lambda and Assign share the lowest level.
    /// </summary>
    private static readonly int[] precedences = { Assignment, Assignment, 70, 70, 80, 80, 50, 50, 60, 60, 60, 60, 40 };

    public OperatorKind Kind { get; private set; }
    public Expression Left { get; private set; }
    public Expression Right { get; private set; }
    public BinaryOperator(OperatorKind kind, Expression left, Expression right)
    {
      Kind = kind;
      Left = left;
      Right = right;
    }

    public override int Precedence { get { return precedences[(int)Kind]; } }

    public override void Generate(StringBuilder sb)
    {
      int p = Precedence;
      // For example, Subtract(a, Subtract(b, c)) prints "a - (b - c)" because the right side needs
      // 71, while Subtract(Subtract(a, b), c) prints "a - b - c". Assign(a, Assign(b, c)) prints
      // "a = b = c".
      bool rightAssociative = p == Assignment;
      // A lambda's parameter side is written as is, without any precedence check.
      if (Kind == OperatorKind.Lambda)
        Left.Generate(sb);
      else
        Child(sb, Left, rightAssociative ? p + 1 : p);
      sb.Append(" ").Append(symbols[(int)Kind]).Append(" ");
      Child(sb, Right, rightAssociative ? p : p + 1);
    }
  }

  internal class UnaryOperator : Expression
  {
    public enum OperatorKind { Minus }

    public OperatorKind Kind { get; private set; }
    public Expression Operand { get; private set; }
    public UnaryOperator(OperatorKind kind, Expression operand)
    {
      Kind = kind;
      Operand = operand;
    }

    public override int Precedence { get { return Unary; } }

    public override void Generate(StringBuilder sb)
    {
      sb.Append("-");
      // Requiring 91 parenthesises a nested unary minus or a negative literal, which gives "-(-x)"
      // instead of "--x".
      Child(sb, Operand, Unary + 1);
    }
  }

  internal class TernaryOperator : Expression
  {
    public Expression Condition { get; private set; }
    public Expression Then { get; private set; }
    public Expression Else { get; private set; }
    public TernaryOperator(Expression condition, Expression then, Expression @else)
    {
      Condition = condition;
      Then = then;
      Else = @else;
    }

    public override int Precedence { get { return Ternary; } }

    public override void Generate(StringBuilder sb)
    {
      // A conditional or assignment used as the condition is parenthesised. Either branch may hold
      // another conditional without parentheses, as in "a ? b : c ? d : e".
      Child(sb, Condition, Ternary + 1);
      sb.Append(" ? ");
      Child(sb, Then, Ternary);
      sb.Append(" : ");
      Child(sb, Else, Ternary);
    }
  }
}
