// Stand-in for the Drarora modelling tool's model library (host): the OCL compiler for standalone expressions and scripts of context declarations.
using System;
using System.Collections.Generic;
using System.Linq;
using Drarora.Model.OCL.AST;
using Environment = Drarora.Model.OCL.AST.Environment;
using Drarora.Model.OCL.Bridge;
using Drarora.Model.OCL.Types;
using Drarora.Model.PIM;

namespace Drarora.Model.OCL
{
    public enum CollectionKind
    {
        Collection,
        Set,
        OrderedSet,
        Bag,
        Sequence
    }

    public class OclExpressionResult
    {
        public OclExpression Expression { get; internal set; }
        public List<string> Errors { get; } = new List<string>();
    }

    public class OclScriptResult
    {
        public List<string> Errors { get; } = new List<string>();
        public List<InvariantWithMessage> Invariants { get; } = new List<InvariantWithMessage>();
        public List<OperationPrecondition> Preconditions { get; } = new List<OperationPrecondition>();
        public List<OperationPostcondition> Postconditions { get; } = new List<OperationPostcondition>();
        public List<OperationBody> Bodies { get; } = new List<OperationBody>();
        public List<PropertyInitialValue> InitialValues { get; } = new List<PropertyInitialValue>();
        public List<PropertyDerivedValue> DerivedValues { get; } = new List<PropertyDerivedValue>();
        public List<OperationDefinition> OperationDefinitions { get; } = new List<OperationDefinition>();
        public List<PropertyDefinition> PropertyDefinitions { get; } = new List<PropertyDefinition>();
    }

    public class OclCompiler
    {
        private static readonly HashSet<string> ClauseWords = new HashSet<string> { "inv", "pre", "post", "body", "init", "derive", "def" };
        private readonly TypesTable.TypesTable table;
        private readonly PIMBridge bridge;

        public OclCompiler(TypesTable.TypesTable table, PIMBridge bridge)
        {
            this.table = table;
            this.bridge = bridge;
        }

        private class Clause
        {
            public string Kind;
            public Token At;
            public string Name;
            public Classifier Context;
            public Operation Operation;
            public Property Property;
            public Environment Env;
            public int Start, Stop, MessageStart = -1, MessageStop;
        }

        public OclExpressionResult CompileExpression(string text)
        {
            var result = new OclExpressionResult();
            try
            {
                var parser = new Parser(Lexer.Lex(text ?? ""), table, bridge) { Env = new Environment() };
                result.Expression = parser.ParseRange(0, int.MaxValue);
            }
            catch (Exception e)
            {
                result.Errors.Add(e is OclError ? e.Message : "1:1: " + e.Message);
            }
            return result;
        }

        public OclScriptResult CompileScript(string text)
        {
            var result = new OclScriptResult();
            try
            {
                var clauses = new List<Clause>();
                var p = new Parser(Lexer.Lex(text ?? ""), table, bridge);
                while (p.Cur.Kind != 'e')
                {
                    try
                    {
                        Declaration(p, clauses, result.Errors);
                    }
                    catch (OclError e)
                    {
                        result.Errors.Add(e.Message);
                        do
                        {
                            p.Pos++;
                        }
                        while (p.Cur.Kind != 'e' && !p.Is("context"));
                    }
                }
                foreach (var c in clauses)
                {
                    try
                    {
                        Check(p, c, result);
                    }
                    catch (OclError e)
                    {
                        result.Errors.Add(e.Message);
                    }
                }
            }
            catch (Exception e)
            {
                result.Errors.Add(e is OclError ? e.Message : "1:1: " + e.Message);
            }
            return result;
        }

        private static bool IsClause(Parser p) => p.Cur.Kind == 'i' && !(p.Pos > 0 && p.Is("@", -1)) && (ClauseWords.Contains(p.Cur.Text) || p.Cur.Text == "context");

        private void Declaration(Parser p, List<Clause> clauses, List<string> errors)
        {
            p.Expect("context");
            var selfName = "self";
            if (p.Is(":", 1))
            {
                selfName = p.Name();
                p.Pos++;
            }
            var context = p.Type();
            var self = new VariableDeclaration("self", context, null, VariableKind.Self);
            var env = new Environment().Add("self", self).Add(selfName, self);
            env.Implicit = self;
            Operation op = null;
            Property property = null;
            if (p.Accept("::"))
            {
                var at = p.Cur;
                var name = p.Name();
                if (p.Accept("("))
                {
                    op = ContextOperation(p, context, name, at, env);
                }
                else
                {
                    p.Expect(":");
                    var tt = p.Cur;
                    var type = p.Type();
                    property = context.LookupProperty(name);
                    if (property == null)
                    {
                        throw Parser.Error(at, "'" + name + "' is not a property of " + context.Name);
                    }
                    if (type != property.Type)
                    {
                        throw Parser.Error(tt, "'" + name + "' is of type " + property.Type.Name + ", not " + type.Name);
                    }
                }
            }
            while (p.Cur.Kind == 'i' && ClauseWords.Contains(p.Cur.Text))
            {
                var c = new Clause { Kind = p.Cur.Text, At = p.Cur, Context = context, Operation = op, Property = property, Env = env };
                p.Pos++;
                if (p.Cur.Kind == 'i' && !Parser.IsReserved(p.Cur.Text))
                {
                    c.Name = p.Name();
                }
                if (c.Kind == "inv" && p.Accept("("))
                {
                    c.MessageStart = p.Pos;
                    for (int depth = 0; p.Cur.Kind != 'e' && (depth > 0 || !p.Is(")")); p.Pos++)
                    {
                        depth += p.Is("(") ? 1 : p.Is(")") ? -1 : 0;
                    }
                    c.MessageStop = p.Pos;
                    p.Expect(")");
                }
                p.Expect(":");
                bool operationClause = c.Kind == "pre" || c.Kind == "post" || c.Kind == "body";
                bool propertyClause = c.Kind == "init" || c.Kind == "derive";
                bool fits = operationClause ? op != null : propertyClause ? property != null : op == null && property == null;
                if (fits && c.Kind == "def")
                {
                    Define(p, c);
                }
                c.Start = p.Pos;
                while (p.Cur.Kind != 'e' && !IsClause(p))
                {
                    p.Pos++;
                }
                c.Stop = p.Pos;
                if (fits)
                {
                    clauses.Add(c);
                }
                else
                {
                    errors.Add(c.At.Line + ":" + c.At.Col + ": '" + c.Kind + "' does not fit this context");
                }
            }
            if (p.Cur.Kind != 'e' && !IsClause(p))
            {
                throw Parser.Error(p.Cur, "constraint expected instead of '" + p.Cur.Text + "'");
            }
        }

        private static Operation ContextOperation(Parser p, Classifier context, string name, Token at, Environment env)
        {
            var parameters = p.Declarations();
            var types = parameters.Select(x => x.Value).ToList();
            var candidates = context.Ancestry().SelectMany(c => c.Operations).Where(o => o.Name == name && o.Parameters.Count == types.Count).ToList();
            var op = candidates.FirstOrDefault(o => o.Parameters.Select((q, i) => q.Type == types[i]).All(b => b)) ?? candidates.FirstOrDefault();
            if (op == null)
            {
                throw Parser.Error(at, "operation '" + name + "' with " + types.Count + " parameter(s) is not defined in " + context.Name);
            }
            if (p.Accept(":"))
            {
                var rt = p.Cur;
                var type = p.Type();
                if (type != op.DeclaredReturnType)
                {
                    throw Parser.Error(rt, "'" + name + "' returns " + op.DeclaredReturnType.Name + ", not " + type.Name);
                }
            }
            for (int i = 0; i < types.Count; i++)
            {
                env.Add(op.Parameters[i].Name, op.Parameters[i].Declaration).Add(parameters[i].Key, op.Parameters[i].Declaration);
            }
            return op;
        }

        private static void Define(Parser p, Clause c)
        {
            var at = p.Cur;
            var name = p.Name();
            if (p.Accept("("))
            {
                var op = new Operation { Name = name, Owner = c.Context, IsQuery = true, PropertyType = PropertyType.TypeAttribute, Defined = true };
                foreach (var x in p.Declarations())
                {
                    op.Parameters.Add(new Parameter { Name = x.Key, Type = x.Value, PropertyType = PropertyType.TypeAttribute, Declaration = new VariableDeclaration(x.Key, x.Value, null, VariableKind.Parameter) });
                }
                p.Expect(":");
                op.DeclaredReturnType = p.Type();
                var types = op.Parameters.Select(x => x.Type).ToList();
                var old = c.Context.Operations.FirstOrDefault(o => o.Name == name && o.Parameters.Select(x => x.Type).SequenceEqual(types));
                if (old != null && !old.Defined)
                {
                    throw Parser.Error(at, "operation '" + name + "' is already defined in " + c.Context.Name);
                }
                c.Context.Operations.Remove(old);
                c.Context.Operations.Add(op);
                c.Operation = op;
            }
            else
            {
                p.Expect(":");
                var type = p.Type();
                var old = c.Context.Properties.FirstOrDefault(x => x.Name == name);
                if ((old != null && !old.Defined) || (old == null && c.Context.LookupProperty(name) != null))
                {
                    throw Parser.Error(at, "property '" + name + "' is already defined in " + c.Context.Name);
                }
                bool many = type is CollectionType;
                c.Property = new Property { Name = name, Type = type, Owner = c.Context, PropertyType = PropertyType.TypeAttribute, Lower = many ? 0 : 1, Upper = many ? PIMSchema.Unlimited : 1, Defined = true };
                c.Context.Properties.Remove(old);
                c.Context.Properties.Add(c.Property);
            }
            p.Expect("=");
        }

        private void Check(Parser p, Clause c, OclScriptResult result)
        {
            var env = new Environment(c.Env);
            var op = c.Operation;
            if (c.Kind == "post")
            {
                env.Add("result", op.Result ?? (op.Result = new VariableDeclaration("result", op.GetReturnType(), null, VariableKind.Result)));
            }
            if (c.Kind == "def" && op != null)
            {
                op.Parameters.ForEach(x => env.Add(x.Name, x.Declaration));
            }
            p.Env = env;
            p.InPost = c.Kind == "post";
            var e = p.ParseRange(c.Start, c.Stop);
            var boolean = c.Kind == "inv" || c.Kind == "pre" || c.Kind == "post";
            Parser.Check(e, boolean ? table.Library.Boolean : op != null ? op.DeclaredReturnType : c.Property.Type, p.TokenAt(c.Start), c.Kind + " expression");
            var message = c.MessageStart < 0 ? null : p.ParseRange(c.MessageStart, c.MessageStop);
            if (message != null)
            {
                Parser.Check(message, table.Library.String, p.TokenAt(c.MessageStart), "message");
            }
            switch (c.Kind)
            {
                case "inv":
                    result.Invariants.Add(new InvariantWithMessage { Context = c.Context, Name = c.Name, Constraint = e, Message = message });
                    break;
                case "pre":
                    result.Preconditions.Add(new OperationPrecondition { Operation = op, Name = c.Name, PreconditionExpression = e });
                    break;
                case "post":
                    result.Postconditions.Add(new OperationPostcondition { Operation = op, Name = c.Name, PostconditionExpression = e });
                    break;
                case "body":
                    result.Bodies.Add(new OperationBody { Operation = op, BodyExpression = e });
                    break;
                case "init":
                    result.InitialValues.Add(new PropertyInitialValue { Property = c.Property, InitialValueExpression = e });
                    break;
                case "derive":
                    result.DerivedValues.Add(new PropertyDerivedValue { Property = c.Property, DerivedValueExpression = e });
                    break;
                default:
                    if (op != null)
                    {
                        result.OperationDefinitions.Add(new OperationDefinition { Operation = op, Definition = e });
                    }
                    else
                    {
                        result.PropertyDefinitions.Add(new PropertyDefinition { Property = c.Property, Definition = e });
                    }
                    break;
            }
        }
    }
}
