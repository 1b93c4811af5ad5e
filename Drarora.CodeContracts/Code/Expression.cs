/*
 * Builds C# source text from a tree of expression nodes. Each node writes itself into one shared
 * StringBuilder through Generate, and composite nodes recurse into their children in output order.
 * Parentheses come only from precedence: a parent passes Child the lowest precedence it accepts at
 * that spot, and Child wraps any child that binds more loosely. Literals format numbers with the
 * invariant culture and escape string contents, so the text is a valid C# literal whatever the
 * machine's locale. ToString runs Generate into a fresh builder, so any subtree can be rendered on
 * its own.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Drarora.CodeContracts.Code
{
  internal interface ICodeGenerator
  {
    void Generate(StringBuilder sb);
  }

  internal abstract class Expression : ICodeGenerator
  {
    /// <summary>
    /// Precedence scale where a higher value binds tighter. The binary operators in Operators.cs
    /// take values between Ternary and Unary (40 to 80).
    /// </summary>
    public const int Assignment = 10, Ternary = 20, Unary = 90, Primary = 100;

    /// <summary>
    /// Atoms, member access, calls and similar nodes are Primary. No caller asks for more than
    /// Primary, so these are never wrapped in parentheses.
    /// </summary>
    public virtual int Precedence { get { return Primary; } }

    public abstract void Generate(StringBuilder sb);

    /// <summary>
    /// Wraps e only when it binds more loosely than the position needs. For example, a Cast (Unary,
    /// 90) used as a MemberAccess target, which needs Primary (100), is written as "((T)x).M".
    /// </summary>
    protected static void Child(StringBuilder sb, Expression e, int minPrecedence)
    {
      bool parens = e.Precedence < minPrecedence;
      if (parens)
        sb.Append("(");
      e.Generate(sb);
      if (parens)
        sb.Append(")");
    }

    /// <summary>
    /// Writes the items comma-separated between the given delimiters, with no precedence check on
    /// them. An empty sequence yields just the delimiters, such as "()" or "&lt;&gt;".
    /// </summary>
    protected static void List(StringBuilder sb, IEnumerable<Expression> items, string open, string close)
    {
      sb.Append(open);
      bool first = true;
      foreach (var e in items)
      {
        if (!first)
          sb.Append(", ");
        first = false;
        e.Generate(sb);
      }
      sb.Append(close);
    }

    public override string ToString()
    {
      var sb = new StringBuilder();
      Generate(sb);
      return sb.ToString();
    }
  }

  internal class Identifier : Expression
  {
    public string Name { get; private set; }
    public Identifier(string name)
    {
      Name = name;
    }

    public override void Generate(StringBuilder sb)
    {
      sb.Append(Name);
    }
  }

  /// <summary>
  /// Generates exactly like Identifier; only the runtime type differs.
  /// </summary>
  internal class Keyword : Identifier
  {
    public Keyword(string name)
      : base(name)
    {
    }
  }

  internal class BooleanLiteral : Expression
  {
    public bool Value { get; private set; }
    public BooleanLiteral(bool value)
    {
      Value = value;
    }

    public override void Generate(StringBuilder sb)
    {
      sb.Append(Value ? "true" : "false");
    }
  }

  internal class Int32Literal : Expression
  {
    public int Value { get; private set; }
    public Int32Literal(int value)
    {
      Value = value;
    }

    /// <summary>
    /// A negative value is written with a leading minus, so it counts as Unary. As a member-access
    /// target it becomes "(-5).X", and under a unary minus it becomes "-(-5)" rather than "--5".
    /// </summary>
    public override int Precedence { get { return Value < 0 ? Unary : Primary; } }

    public override void Generate(StringBuilder sb)
    {
      sb.Append(Value.ToString(CultureInfo.InvariantCulture));
    }
  }

  internal class DoubleLiteral : Expression
  {
    public double Value { get; private set; }
    public DoubleLiteral(double value)
    {
      Value = value;
    }

    /// <summary>
    /// NaN and the infinities have no literal form, so they become the double constants. Other
    /// values use round-trip "R" formatting plus a D suffix, which keeps whole numbers typed as
    /// double: 2.0 gives "2D".
    /// </summary>
    private string Text
    {
      get
      {
        if (double.IsNaN(Value))
          return "double.NaN";
        if (double.IsInfinity(Value))
          return Value > 0 ? "double.PositiveInfinity" : "double.NegativeInfinity";
        return Value.ToString("R", CultureInfo.InvariantCulture) + "D";
      }
    }

    /// <summary>
    /// Precedence is read from the rendered text, so a finite negative value such as -1.5 ("-1.5D")
    /// is Unary. The named constants, including NegativeInfinity, stay Primary.
    /// </summary>
    public override int Precedence { get { return Text.StartsWith("-") ? Unary : Primary; } }

    public override void Generate(StringBuilder sb)
    {
      sb.Append(Text);
    }
  }

  internal class StringLiteral : Expression
  {
    public string Value { get; private set; }
    public StringLiteral(string value)
    {
      Value = value;
    }

    public override void Generate(StringBuilder sb)
    {
      sb.Append('"');
      foreach (char c in Value ?? "")
      {
        switch (c)
        {
          case '"': sb.Append("\\\""); break;
          case '\\': sb.Append("\\\\"); break;
          case '\0': sb.Append("\\0"); break;
          case '\n': sb.Append("\\n"); break;
          case '\r': sb.Append("\\r"); break;
          case '\t': sb.Append("\\t"); break;
          default:
            if (char.IsControl(c) || c == '\u2028' || c == '\u2029')
              sb.Append("\\u").Append(((int)c).ToString("x4"));
            else
              sb.Append(c);
            break;
        }
      }
      sb.Append('"');
    }
  }

  internal class MemberAccess : Expression
  {
    public Expression Target { get; private set; }
    public Expression Member { get; private set; }
    public MemberAccess(Expression target, Expression member)
    {
      Target = target;
      Member = member;
    }

    public override void Generate(StringBuilder sb)
    {
      // The target must be Primary, so a cast, unary minus or binary expression used as a target
      // is parenthesised.
      Child(sb, Target, Primary);
      sb.Append(".");
      Member.Generate(sb);
    }
  }

  internal class Call : Expression
  {
    public Expression Callee { get; private set; }
    public List<Expression> Arguments { get; set; }
    public Call(Expression callee, params Expression[] args)
    {
      Callee = callee;
      // An explicit null array becomes an empty list. The list stays mutable, and callers append
      // arguments to it after construction.
      Arguments = new List<Expression>(args ?? new Expression[0]);
    }

    public override void Generate(StringBuilder sb)
    {
      Child(sb, Callee, Primary);
      List(sb, Arguments, "(", ")");
    }
  }

  internal class NewCall : Expression
  {
    public Expression Type { get; private set; }
    public List<Expression> Arguments { get; private set; }
    public NewCall(Expression type, params Expression[] args)
    {
      Type = type;
      Arguments = new List<Expression>(args ?? new Expression[0]);
    }

    public override void Generate(StringBuilder sb)
    {
      sb.Append("new ");
      Type.Generate(sb);
      List(sb, Arguments, "(", ")");
    }
  }

  internal class Generic : Expression
  {
    public Expression Target { get; private set; }
    public List<Expression> TypeArguments { get; private set; }
    public Generic(Expression target, params Expression[] typeArguments)
    {
      Target = target;
      TypeArguments = new List<Expression>(typeArguments ?? new Expression[0]);
    }

    public override void Generate(StringBuilder sb)
    {
      // The target is parenthesised like a member-access target, and the type arguments go between
      // angle brackets: "Name<A, B>".
      Child(sb, Target, Primary);
      List(sb, TypeArguments, "<", ">");
    }
  }

  /// <summary>
  /// Only a parenthesised comma list with no callee in front of it.
  /// </summary>
  internal class ArgumentList : Expression
  {
    public List<Expression> Arguments { get; private set; }
    public ArgumentList()
    {
      Arguments = new List<Expression>();
    }

    public override void Generate(StringBuilder sb)
    {
      List(sb, Arguments, "(", ")");
    }
  }

  /// <summary>
  /// Writes "Type name". DataType uses it for constructor parameters.
  /// </summary>
  internal class Declaration : Expression
  {
    public Expression Type { get; private set; }
    public Identifier Name { get; private set; }
    public Declaration(Expression type, Identifier name)
    {
      Type = type;
      Name = name;
    }

    public override void Generate(StringBuilder sb)
    {
      Type.Generate(sb);
      sb.Append(" ");
      Name.Generate(sb);
    }
  }

  internal class TypeModifier : Expression
  {
    public enum ModifierKind { Nullable, Out, Ref }
    public ModifierKind Kind { get; private set; }
    public Expression Inner { get; private set; }
    public TypeModifier(ModifierKind kind, Expression inner)
    {
      Kind = kind;
      Inner = inner;
    }

    /// <summary>
    /// Out and Ref write their lowercased enum name before the inner type, as in "ref int".
    /// Nullable appends "?" after it, as in "int?".
    /// </summary>
    public override void Generate(StringBuilder sb)
    {
      if (Kind != ModifierKind.Nullable)
        sb.Append(Kind.ToString().ToLowerInvariant()).Append(" ");
      Inner.Generate(sb);
      if (Kind == ModifierKind.Nullable)
        sb.Append("?");
    }
  }

  internal class Cast : Expression
  {
    public Expression Type { get; private set; }
    public Expression Inner { get; private set; }
    public Cast(Expression type, Expression inner)
    {
      Type = type;
      Inner = inner;
    }

    /// <summary>
    /// As a Unary expression, a cast used as a member-access target or call callee gets
    /// parenthesised.
    /// </summary>
    public override int Precedence { get { return Unary; } }

    public override void Generate(StringBuilder sb)
    {
      sb.Append("(");
      Type.Generate(sb);
      sb.Append(")");
      // The operand must be Primary, so "(T)(a + b)" and "(T)(-x)" keep their grouping, while a
      // plain identifier gives "(T)x".
      Child(sb, Inner, Primary);
    }
  }
}
