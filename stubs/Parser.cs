// Stand-in for the Drarora modelling tool's model library (host): the OCL lexer and the recursive-descent parser that type-checks as it parses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Drarora.Model.OCL.AST;
using Environment = Drarora.Model.OCL.AST.Environment;
using Drarora.Model.OCL.Bridge;
using Drarora.Model.OCL.Types;
using Drarora.Model.OCL.Types.SystemTypes;
using Drarora.Model.OCL.TypesTable;

namespace Drarora.Model.OCL
{
    internal class Token
    {
        public char Kind;
        public string Text;
        public int Line, Col;
    }

    internal class OclError : Exception
    {
        public OclError(Token at, string message)
            : base(at.Line + ":" + at.Col + ": " + message)
        {
        }
    }

    internal static class Lexer
    {
        private static readonly Regex Pattern = new Regex(@"\G(?:(?<w>\s+|--[^\n]*|/\*[\s\S]*?(\*/|$))|(?<r>\d+(\.\d+([eE][-+]?\d+)?|[eE][-+]?\d+))|(?<n>\d+)|(?<i>[\p{L}_][\p{L}\p{Nd}_]*)|(?<s>'(\\.|[^'\\\n])*')|(?<p>->|::|\.\.|<=|>=|<>|[()\[\]{},.:;|=<>+*/@^-]))");

        public static List<Token> Lex(string s)
        {
            var list = new List<Token>();
            int line = 1, start = 0;
            for (int i = 0; ; )
            {
                var t = new Token { Line = line, Col = i - start + 1, Kind = 'e', Text = "end of text" };
                var m = Pattern.Match(s, i);
                if (i < s.Length && !m.Success)
                {
                    throw new OclError(t, s[i] == '\'' ? "unterminated string literal" : "unexpected character '" + s[i] + "'");
                }
                if (!m.Success)
                {
                    list.Add(t);
                    return list;
                }
                i += m.Length;
                if (m.Groups["w"].Success)
                {
                    for (int k = m.Index; k < i; k++)
                    {
                        start = s[k] == '\n' ? k + 1 : start;
                        line += s[k] == '\n' ? 1 : 0;
                    }
                    continue;
                }
                t.Kind = "rnisp".First(k => m.Groups[k.ToString()].Success);
                t.Text = m.Value;
                if (t.Kind == 's')
                {
                    try
                    {
                        t.Text = Regex.Unescape(m.Value.Substring(1, m.Length - 2));
                    }
                    catch (ArgumentException)
                    {
                        throw new OclError(t, "bad escape sequence in " + m.Value);
                    }
                }
                list.Add(t);
            }
        }
    }

    internal class Parser
    {
        private static readonly HashSet<string> Reserved = new HashSet<string>("and or xor implies not if then else endif let in true false null invalid self context inv pre post body init derive def".Split(' '));
        private static readonly string[][] Levels = { new[] { "implies" }, new[] { "or", "xor" }, new[] { "and" }, new[] { "=", "<>" }, new[] { "<", ">", "<=", ">=" }, new[] { "+", "-" }, new[] { "*", "/" } };
        private readonly List<Token> tokens;
        private readonly TypesTable.TypesTable table;
        private readonly PIMBridge bridge;
        private int end;

        internal Parser(List<Token> tokens, TypesTable.TypesTable table, PIMBridge bridge)
        {
            this.tokens = tokens;
            this.table = table;
            this.bridge = bridge;
            end = tokens.Count - 1;
        }

        internal int Pos { get; set; }
        internal Environment Env { get; set; }
        internal bool InPost { get; set; }

        internal Token Cur => Peek(0);

        private Library Lib => table.Library;

        internal static bool IsReserved(string word) => Reserved.Contains(word);

        internal static OclError Error(Token at, string message) => new OclError(at, message);

        internal Token TokenAt(int i) => tokens[Math.Min(i, tokens.Count - 1)];

        internal Token Peek(int k) => Pos + k < end ? tokens[Pos + k] : new Token { Kind = 'e', Text = tokens[end].Kind == 'e' ? tokens[end].Text : "end of expression", Line = tokens[end].Line, Col = tokens[end].Col };

        internal bool Is(string text, int k = 0) => Peek(k).Kind != 's' && Peek(k).Text == text;

        internal bool Accept(string text)
        {
            if (!Is(text))
            {
                return false;
            }
            Pos++;
            return true;
        }

        internal void Expect(string text)
        {
            if (!Accept(text))
            {
                throw Error(Cur, "'" + text + "' expected instead of '" + Cur.Text + "'");
            }
        }

        internal string Name()
        {
            var t = Cur;
            if (t.Kind != 'i' || Reserved.Contains(t.Text))
            {
                throw Error(t, "name expected instead of '" + t.Text + "'");
            }
            Pos++;
            return t.Text;
        }

        internal OclExpression ParseRange(int start, int stop)
        {
            Pos = start;
            end = Math.Min(stop, tokens.Count - 1);
            var e = Expr();
            if (Cur.Kind != 'e')
            {
                throw Error(Cur, "unexpected '" + Cur.Text + "'");
            }
            end = tokens.Count - 1;
            return e;
        }

        internal Classifier Type()
        {
            var at = Cur;
            var name = Name();
            CollectionKind kind;
            if (Enum.TryParse(name, out kind) && Accept("("))
            {
                var element = Type();
                Expect(")");
                return table.GetCollectionType(kind, element);
            }
            if (name == "Tuple" && Accept("("))
            {
                return table.GetTupleType(Declarations());
            }
            return FindType(name) ?? throw Error(at, "unknown type '" + name + "'");
        }

        internal List<KeyValuePair<string, Classifier>> Declarations()
        {
            var list = new List<KeyValuePair<string, Classifier>>();
            while (!Accept(")"))
            {
                if (list.Count > 0)
                {
                    Expect(",");
                }
                Pos += (Is("in") || Is("out") || Is("inout")) && Peek(1).Kind == 'i' ? 1 : 0;
                var n = Name();
                Expect(":");
                list.Add(new KeyValuePair<string, Classifier>(n, Type()));
            }
            return list;
        }

        private Classifier FindType(string name) => Lib.ByName(name) ?? bridge?.Find(name);

        internal static void Check(OclExpression e, Classifier type, Token at, string what)
        {
            if (!e.Type.ConformsTo(type))
            {
                throw Error(at, what + " is of type " + e.Type.Name + " where " + type.Name + " is expected");
            }
        }

        internal OclExpression Expr() => Binary(0);

        private OclExpression Binary(int level)
        {
            if (level == Levels.Length)
            {
                return Unary();
            }
            var left = Binary(level + 1);
            while (Cur.Kind != 's' && Levels[level].Contains(Cur.Text))
            {
                var op = Cur;
                Pos++;
                left = OpCall(left, op.Text, new List<OclExpression> { Binary(level + 1) }, false, op, 0);
            }
            return left;
        }

        private OclExpression Unary()
        {
            if (Is("-") || Is("not"))
            {
                var op = Cur;
                Pos++;
                return OpCall(Unary(), op.Text, new List<OclExpression>(), false, op, 0);
            }
            var e = Primary();
            while (true)
            {
                var dot = Accept(".");
                if (!dot && !Accept("->"))
                {
                    return e;
                }
                var at = Cur;
                var name = Name();
                e = dot ? Feature(e, name, at) : Arrow(e, name, at);
            }
        }

        private OclExpression Feature(OclExpression source, string name, Token at)
        {
            var pre = Pre();
            return Accept("(") ? OpCall(source, name, Args(), pre, at, 1) : PropCall(source, name, pre, at);
        }

        private bool Pre()
        {
            if (!Is("@"))
            {
                return false;
            }
            var at = Cur;
            Pos++;
            if (Cur.Text != "pre")
            {
                throw Error(Cur, "'pre' expected after '@'");
            }
            Pos++;
            if (!InPost)
            {
                throw Error(at, "'@pre' is only allowed in postconditions");
            }
            return true;
        }

        private List<OclExpression> Args()
        {
            var args = new List<OclExpression>();
            if (!Accept(")"))
            {
                do
                {
                    args.Add(Expr());
                }
                while (Accept(","));
                Expect(")");
            }
            return args;
        }

        private OclExpression PropCall(OclExpression source, string name, bool pre, Token at)
        {
            var te = source as TypeExp;
            var owner = te != null ? te.ReferredType : source.Type;
            var p = owner.LookupProperty(name);
            var ct = source.Type as CollectionType;
            if (p == null && te == null && ct != null && ct.ElementType.LookupProperty(name) != null)
            {
                return Collect(source, v => PropCall(v, name, pre, at));
            }
            if (p == null || (te != null && !p.IsStatic))
            {
                throw Error(at, "'" + name + "' is not a " + (te != null ? "static " : "") + "property of " + owner.Name);
            }
            return new PropertyCallExp { Source = source, ReferredProperty = p, IsPre = pre, Type = p.Type };
        }

        private OclExpression OpCall(OclExpression source, string name, List<OclExpression> args, bool pre, Token at, int mode)
        {
            var types = args.Select(a => a.Type).ToList();
            Operation op = null;
            var te = source as TypeExp;
            if (te != null)
            {
                op = te.ReferredType.LookupOperation(name, types);
                if (op != null && op.Std == null && !op.IsStatic)
                {
                    throw Error(at, "'" + name + "' is not a static operation of " + te.ReferredType.Name);
                }
                op = op != null && op.Std != null ? null : op;
            }
            var ct = source.Type as CollectionType;
            if (mode == 1 && ct != null && ct.ElementType.LookupOperation(name, types) != null)
            {
                return Collect(source, v => OpCall(v, name, args, pre, at, 1));
            }
            op = op ?? source.Type.LookupOperation(name, types);
            if (op == null && mode == 1 && ct == null && table.GetCollectionType(CollectionKind.Set, source.Type).LookupOperation(name, types) != null)
            {
                return OpCall(WrapSet(source), name, args, pre, at, 2);
            }
            if (op == null)
            {
                throw Error(at, "operation '" + name + "(" + string.Join(", ", types.Select(t => t.Name)) + ")' is not defined for " + source.Type.Name);
            }
            return new OperationCallExp(source, pre, op, args) { Environment = Env, Type = StandardLibrary.ResultType(op, source, args) };
        }

        private OclExpression WrapSet(OclExpression e)
        {
            var literal = new CollectionLiteralExp { Kind = CollectionKind.Set, Type = table.GetCollectionType(CollectionKind.Set, e.Type) };
            literal.Parts.Add(new CollectionItem { Item = e, Type = e.Type });
            return literal;
        }

        private OclExpression Collect(OclExpression source, Func<OclExpression, OclExpression> body)
        {
            var ct = (CollectionType)source.Type;
            var v = new VariableDeclaration("temp", ct.ElementType, null, VariableKind.Iterator);
            var b = body(new VariableExp(v));
            var type = ct.LookupIteratorOperation("collect").ResultType(ct, b.Type, table);
            return new IteratorExp { Source = source, Iterator = new List<VariableDeclaration> { v }, Body = b, IteratorName = "collect", Type = type };
        }

        private string ScanTop()
        {
            int depth = 0;
            for (int i = Pos; i < end; i++)
            {
                var t = tokens[i].Kind == 'p' ? tokens[i].Text : "";
                if (t != "" && "({[".Contains(t))
                {
                    depth++;
                }
                else if (t != "" && ")}]".Contains(t) && depth-- == 0)
                {
                    return null;
                }
                else if (depth == 0 && (t == "|" || t == ";"))
                {
                    return t;
                }
            }
            return null;
        }

        private VariableDeclaration Declare(string name, Classifier type, OclExpression value, VariableKind kind)
        {
            var v = new VariableDeclaration(name, type, value, kind);
            Env.Add(name, v);
            return v;
        }

        private OclExpression Arrow(OclExpression source, string name, Token at)
        {
            source = source.Type is CollectionType ? source : WrapSet(source);
            var ct = (CollectionType)source.Type;
            Expect("(");
            var iterator = ct.LookupIteratorOperation(name);
            if (name != "iterate" && iterator == null)
            {
                return OpCall(source, name, Args(), false, at, 2);
            }
            var outer = Env;
            Env = new Environment(outer);
            var vars = new List<VariableDeclaration>();
            var separator = ScanTop();
            bool named = name == "iterate" ? separator == ";" : separator != null;
            if (named)
            {
                do
                {
                    var vt = Cur;
                    var n = Name();
                    var type = ct.ElementType;
                    if (Accept(":"))
                    {
                        type = Type();
                        if (!ct.ElementType.ConformsTo(type))
                        {
                            throw Error(vt, "iterator '" + n + "' of type " + type.Name + " does not take elements of type " + ct.ElementType.Name);
                        }
                    }
                    vars.Add(Declare(n, type, null, VariableKind.Iterator));
                }
                while (Accept(","));
                Expect(name == "iterate" ? ";" : "|");
            }
            else
            {
                vars.Add(Env.Implicit = new VariableDeclaration("temp", ct.ElementType, null, VariableKind.Iterator));
            }
            VariableDeclaration accumulator = null;
            if (name == "iterate")
            {
                if (vars.Count != 1)
                {
                    throw Error(at, "iterate takes one iterator variable");
                }
                var accAt = Cur;
                var an = Name();
                var declared = Accept(":") ? Type() : null;
                Expect("=");
                var inner = Env;
                Env = outer;
                var init = Expr();
                Env = inner;
                Check(init, declared ?? init.Type, accAt, "initial value of '" + an + "'");
                accumulator = Declare(an, declared ?? init.Type, init, VariableKind.Accumulator);
                Expect("|");
            }
            var bodyAt = Cur;
            var body = Expr();
            Expect(")");
            Env = outer;
            if (accumulator != null)
            {
                Check(body, accumulator.PropertyType, bodyAt, "body of iterate");
                return new IterateExp { Source = source, Iterator = vars, Result = accumulator, Body = body, Type = accumulator.PropertyType };
            }
            Check(body, iterator.BodyType(ct, body.Type, table), bodyAt, "body of " + name);
            return new IteratorExp { Source = source, Iterator = vars, Body = body, IteratorName = name, Type = iterator.ResultType(ct, body.Type, table) };
        }

        private OclExpression Primary()
        {
            var t = Cur;
            switch (t.Kind)
            {
                case 'n':
                    long value;
                    if (!long.TryParse(t.Text, NumberStyles.None, CultureInfo.InvariantCulture, out value))
                    {
                        throw Error(t, "integer literal out of range");
                    }
                    Pos++;
                    return new IntegerLiteralExp { Value = value, Type = Lib.Integer };
                case 'r':
                    Pos++;
                    return new RealLiteralExp { Value = double.Parse(t.Text, CultureInfo.InvariantCulture), Type = Lib.Real };
                case 's':
                    Pos++;
                    return new StringLiteralExp { Value = t.Text, Type = Lib.String };
                case 'e':
                    throw Error(t, "expression expected instead of " + t.Text);
            }
            if (Accept("("))
            {
                var e = Expr();
                Expect(")");
                return e;
            }
            if (Accept("*"))
            {
                return new UnlimitedNaturalLiteralExp { Type = Lib.UnlimitedNatural };
            }
            if (t.Kind == 'p')
            {
                throw Error(t, "unexpected '" + t.Text + "'");
            }
            Pos++;
            switch (t.Text)
            {
                case "true":
                case "false":
                    return new BooleanLiteralExp { Value = t.Text == "true", Type = Lib.Boolean };
                case "null":
                    return new NullLiteralExp { Type = Lib.Void };
                case "invalid":
                    return new InvalidLiteralExp { Type = Lib.Invalid };
                case "if":
                    return If();
                case "let":
                    return Let();
                case "self":
                    var self = Env.Lookup("self") as VariableDeclaration;
                    if (self == null)
                    {
                        throw Error(t, "'self' is not available here");
                    }
                    return new VariableExp(self);
            }
            Pos--;
            CollectionKind kind;
            bool collection = Enum.TryParse(t.Text, out kind);
            if ((collection || t.Text == "Tuple") && Is("{", 1))
            {
                Pos += 2;
                return collection ? CollectionLiteral(kind, t) : TupleLiteral();
            }
            if ((collection || t.Text == "Tuple") && Is("(", 1))
            {
                return TypeOf(Type());
            }
            var name = Name();
            if (Is("@") || Is("("))
            {
                var pre = Pre();
                if (Accept("("))
                {
                    var args = Args();
                    var types = args.Select(a => a.Type).ToList();
                    foreach (var v in Implicits())
                    {
                        var op = v.PropertyType.LookupOperation(name, types);
                        if (op != null)
                        {
                            return OpCall(op.IsStatic ? TypeOf(op.Owner) : new VariableExp(v), name, args, pre, t, 0);
                        }
                    }
                    throw Error(t, "operation '" + name + "(" + string.Join(", ", types.Select(x => x.Name)) + ")' is not defined");
                }
                return ImplicitProperty(name, pre, t) ?? throw Error(t, "unknown property '" + name + "'");
            }
            var variable = Env.Lookup(name) as VariableDeclaration;
            if (variable != null)
            {
                return new VariableExp(variable);
            }
            var property = ImplicitProperty(name, false, t);
            if (property != null)
            {
                return property;
            }
            var type = FindType(name) ?? throw Error(t, "unknown name '" + name + "'");
            return Accept("::") ? Qualified(type) : TypeOf(type);
        }

        private IEnumerable<VariableDeclaration> Implicits()
        {
            for (var e = Env; e != null; e = e.Parent)
            {
                if (e.Implicit != null)
                {
                    yield return e.Implicit;
                }
            }
        }

        private OclExpression ImplicitProperty(string name, bool pre, Token at)
        {
            foreach (var v in Implicits())
            {
                var p = v.PropertyType.LookupProperty(name);
                if (p != null)
                {
                    return PropCall(p.IsStatic ? TypeOf(p.Owner) : new VariableExp(v), name, pre, at);
                }
            }
            return null;
        }

        private TypeExp TypeOf(Classifier type) => new TypeExp { ReferredType = type, Type = Lib.Type };

        private OclExpression Qualified(Classifier type)
        {
            var at = Cur;
            var name = Name();
            var enumeration = type as PIMBridgeEnumeration;
            var literal = enumeration != null ? enumeration.PIMBridgeLiterals.FirstOrDefault(l => l.Name == name) : null;
            if (literal != null)
            {
                return new EnumLiteralExp { ReferredEnumLiteral = literal, Type = enumeration };
            }
            return Feature(TypeOf(type), name, at);
        }

        private OclExpression If()
        {
            var at = Cur;
            var condition = Expr();
            Check(condition, Lib.Boolean, at, "condition");
            Expect("then");
            var a = Expr();
            Expect("else");
            var b = Expr();
            Expect("endif");
            return new IfExp { Condition = condition, ThenExpression = a, ElseExpression = b, Type = a.Type.CommonSuperType(b.Type) };
        }

        private OclExpression Let()
        {
            var at = Cur;
            var name = Name();
            var declared = Accept(":") ? Type() : null;
            Expect("=");
            var value = Expr();
            Check(value, declared ?? value.Type, at, "value of '" + name + "'");
            var outer = Env;
            Env = new Environment(outer);
            var v = Declare(name, declared ?? value.Type, value, VariableKind.Let);
            OclExpression body;
            if (Accept(","))
            {
                body = Let();
            }
            else
            {
                Expect("in");
                body = Expr();
            }
            Env = outer;
            return new LetExp { Variable = v, InExpression = body, Type = body.Type };
        }

        private OclExpression CollectionLiteral(CollectionKind kind, Token at)
        {
            if (kind == CollectionKind.Collection)
            {
                throw Error(at, "a collection literal must be a Set, OrderedSet, Bag or Sequence");
            }
            var literal = new CollectionLiteralExp { Kind = kind };
            var element = Lib.Void;
            if (!Accept("}"))
            {
                do
                {
                    var pt = Cur;
                    var first = Expr();
                    CollectionLiteralPart part = new CollectionItem { Item = first, Type = first.Type };
                    if (Accept(".."))
                    {
                        var last = Expr();
                        Check(first, Lib.Integer, pt, "range start");
                        Check(last, Lib.Integer, pt, "range end");
                        part = new CollectionRange { First = first, Last = last, Type = Lib.Integer };
                    }
                    literal.Parts.Add(part);
                    element = element.CommonSuperType(part.Type);
                }
                while (Accept(","));
                Expect("}");
            }
            literal.Type = table.GetCollectionType(kind, element);
            return literal;
        }

        private OclExpression TupleLiteral()
        {
            var parts = new List<Tuple<string, Classifier, OclExpression>>();
            do
            {
                var pt = Cur;
                var name = Name();
                var declared = Accept(":") ? Type() : null;
                Expect("=");
                var value = Expr();
                Check(value, declared ?? value.Type, pt, "tuple part '" + name + "'");
                if (parts.Any(p => p.Item1 == name))
                {
                    throw Error(pt, "duplicate tuple part '" + name + "'");
                }
                parts.Add(Tuple.Create(name, declared ?? value.Type, value));
            }
            while (Accept(","));
            Expect("}");
            var type = table.GetTupleType(parts.Select(p => new KeyValuePair<string, Classifier>(p.Item1, p.Item2)));
            var literal = new TupleLiteralExp { Type = type };
            foreach (var p in parts)
            {
                literal.Parts[p.Item1] = new TupleLiteralPart { Value = p.Item3, Type = p.Item2, Attribute = type.TupleParts[p.Item1] };
            }
            return literal;
        }
    }
}
