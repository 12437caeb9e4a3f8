// Stand-in for the worksheet host's API (see README.md): terms, entries, the store, the
// symbolic evaluation and the text form of expressions. Written from the region's callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SMath.Manager
{
	public enum TermType { Text, Function, Operator }
	public enum OptimizationType { Symbolic, Numeric }
	public enum FractionsType { Disable, Fraction, Auto }
	public enum Errors { SyntaxError, ExpressionNotSupported }

	/// <summary>One item of a postfix expression.</summary>
	public class Term
	{
		public Term(string text, TermType type) : this(text, type, 0) { }
		public Term(string text, TermType type, int argsCount)
		{
			Text = text;
			Type = type;
			ArgsCount = argsCount;
		}

		public string Text { get; set; }
		public TermType Type { get; private set; }
		public int ArgsCount { get; private set; }
		public static Term Empty { get { return new Term(string.Empty, TermType.Text); } }

		internal Term Copy() { return new Term(Text, Type, ArgsCount); }
		internal bool IsNumber { get { return Type == TermType.Text && Text.Length > 0 && char.IsDigit(Text[0]); } }
	}

	/// <summary>An expression as a tree, built from and written back to postfix terms.</summary>
	internal class Node
	{
		public Term Term;
		public Node[] Args;

		public Node(Term term, params Node[] args) { Term = term; Args = args; }

		public static Node FromTerms(Term[] terms)
		{
			Stack<Node> stack = new Stack<Node>();
			foreach (Term t in terms)
			{
				if (stack.Count < t.ArgsCount) throw new MathException(Errors.SyntaxError);
				Node[] args = new Node[t.ArgsCount];
				for (int i = t.ArgsCount - 1; i >= 0; i--) args[i] = stack.Pop();
				stack.Push(new Node(t, args));
			}
			if (stack.Count != 1) throw new MathException(Errors.SyntaxError);
			return stack.Pop();
		}

		public Term[] ToTerms()
		{
			List<Term> list = new List<Term>();
			Write(list);
			return list.ToArray();
		}

		void Write(List<Term> list)
		{
			foreach (Node a in Args) a.Write(list);
			list.Add(Term.Copy());
		}

		public bool Is(string text, int args) { return Term.Text == text && Args.Length == args && Term.Type != TermType.Text; }
	}

	public static class Functions
	{
		public const string Mat = "mat";
		public const string Sys = "sys";
		public const string El = "el";
		public const string Row = "row";
	}

	public class Entry
	{
		Term[] items;

		public static Entry Create(Term[] terms) { return new Entry { items = terms }; }
		public Term[] Items { get { return items; } }
		public TermType Type { get { return items[items.Length - 1].Type; } }
		public string Text { get { return items[items.Length - 1].Text; } }

		/// <summary>A copy of the terms, so that callers may change them.</summary>
		public Term[] ToTerms() { return Array.ConvertAll(items, t => t.Copy()); }
	}

	public class Definition
	{
		public Definition(string name, Term[] args, Entry result)
		{
			Name = name;
			Args = args;
			Result = result;
		}

		public string Name { get; private set; }
		public Term[] Args { get; private set; }
		public bool IsFunction { get { return Args != null && Args.Length > 0; } }
		public Entry Result { get; private set; }
	}

	/// <summary>The definitions made so far in one evaluation pass, in the order added.</summary>
	public class Store
	{
		readonly List<Definition> definitions = new List<Definition>();

		public int Count { get { return definitions.Count; } }
		public Definition this[int i] { get { return definitions[i]; } }
		public OptimizationType Optimization { get; set; }

		public void AddDefinition(string name, Term[] args, Entry entry)
		{
			definitions.Add(new Definition(name, args, entry));
		}

		internal Entry Find(string name)
		{
			for (int i = definitions.Count - 1; i >= 0; i--)
				if (definitions[i].Name == name && !definitions[i].IsFunction) return definitions[i].Result;
			return null;
		}
	}

	public class MathException : Exception
	{
		public MathException(Errors error) : base(error == Errors.SyntaxError ? "Syntax error." : "This expression is not supported.") { }
	}

	public static class GlobalProfile
	{
		public static bool IsAutoReCalc = true;
	}

	public static class Implementer
	{
		public static string DecodedTermText(Term term) { return term.Text; }
	}

	public static class Expression
	{
		/// <summary>The argument sub-expressions of the function or operator at index, in order.</summary>
		public static Term[][] Split(Term[] terms, int index)
		{
			Term[][] result = new Term[terms[index].ArgsCount][];
			int end = index - 1;
			for (int a = result.Length - 1; a >= 0; a--)
			{
				int start = end, need = 1;
				while ((need += terms[start].ArgsCount - 1) > 0) start--;
				result[a] = new Term[end - start + 1];
				Array.Copy(terms, start, result[a], 0, result[a].Length);
				end = start - 1;
			}
			return result;
		}
	}

	/// <summary>Postfix terms to one line of infix text and back.</summary>
	public static class TermsConverter
	{
		const double UnaryLevel = 2.5;

		public static string ToString(Term[] terms) { return Text(Node.FromTerms(terms)); }

		static double Level(Node n)
		{
			if (n.Term.Type != TermType.Operator) return 9;
			if (n.Args.Length == 1) return UnaryLevel;
			switch (n.Term.Text) { case "+": case "-": return 1; case "*": case "/": return 2; default: return 3; }
		}

		static string Text(Node n, bool parens)
		{
			string s = Text(n);
			return parens ? "(" + s + ")" : s;
		}

		static string Text(Node n)
		{
			if (n.Term.Type == TermType.Text) return n.Term.Text;
			if (n.Term.Type == TermType.Function)
				return n.Term.Text + "(" + string.Join(", ", Array.ConvertAll(n.Args, Text)) + ")";
			double level = Level(n);
			if (n.Args.Length == 1) return n.Term.Text + Text(n.Args[0], Level(n.Args[0]) < UnaryLevel);
			if (level == 3)
				return Text(n.Args[0], Level(n.Args[0]) <= 3) + "^" + Text(n.Args[1], Level(n.Args[1]) < UnaryLevel);
			return Text(n.Args[0], Level(n.Args[0]) < level) + n.Term.Text + Text(n.Args[1], Level(n.Args[1]) <= level);
		}

		public static Term[] ToTerms(string text)
		{
			Parser p = new Parser { s = text };
			List<Term> list = new List<Term>();
			p.Sum(list);
			p.Skip();
			if (p.i != text.Length) throw new MathException(Errors.SyntaxError);
			return list.ToArray();
		}

		class Parser
		{
			public string s;
			public int i;

			public void Skip() { while (i < s.Length && s[i] == ' ') i++; }

			bool Take(char c)
			{
				Skip();
				if (i < s.Length && s[i] == c) { i++; return true; }
				return false;
			}

			public void Sum(List<Term> o)
			{
				Product(o);
				for (;;)
				{
					if (Take('+')) { Product(o); o.Add(new Term("+", TermType.Operator, 2)); }
					else if (Take('-')) { Product(o); o.Add(new Term("-", TermType.Operator, 2)); }
					else return;
				}
			}

			void Product(List<Term> o)
			{
				Unary(o);
				for (;;)
				{
					if (Take('*')) { Unary(o); o.Add(new Term("*", TermType.Operator, 2)); }
					else if (Take('/')) { Unary(o); o.Add(new Term("/", TermType.Operator, 2)); }
					else return;
				}
			}

			void Unary(List<Term> o)
			{
				if (Take('-')) { Unary(o); o.Add(new Term("-", TermType.Operator, 1)); return; }
				Primary(o);
				if (Take('^')) { Unary(o); o.Add(new Term("^", TermType.Operator, 2)); }
			}

			void Primary(List<Term> o)
			{
				Skip();
				if (i >= s.Length) throw new MathException(Errors.SyntaxError);
				int start = i;
				if (Take('(')) { Sum(o); if (!Take(')')) throw new MathException(Errors.SyntaxError); return; }
				if (s[i] == '"')
				{
					int close = s.IndexOf('"', i + 1);
					if (close < 0) throw new MathException(Errors.SyntaxError);
					i = close + 1;
					o.Add(new Term(s.Substring(start, i - start), TermType.Text));
					return;
				}
				while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '.' || s[i] == '#')) i++;
				if (i == start) throw new MathException(Errors.SyntaxError);
				string name = s.Substring(start, i - start);
				if (!Take('(')) { o.Add(new Term(name, TermType.Text)); return; }
				int args = 0;
				if (!Take(')'))
				{
					do { Sum(o); args++; } while (Take(','));
					if (!Take(')')) throw new MathException(Errors.SyntaxError);
				}
				o.Add(new Term(name, TermType.Function, args));
			}
		}
	}
}

namespace SMath.Math
{
	using SMath.Manager;

	/// <summary>Symbolic evaluation: names replaced by their definitions, el and row reduced.</summary>
	public static class Decision
	{
		public static Entry SymbolicCalculation(Entry entry, Store store)
		{
			return Entry.Create(SymbolicCalculation(entry.Items, ref store));
		}

		public static Term[] SymbolicCalculation(Term[] terms, ref Store store)
		{
			return Reduce(Node.FromTerms(terms), store, 0).ToTerms();
		}

		static Node Reduce(Node n, Store store, int depth)
		{
			if (depth > 100) throw new MathException(Errors.ExpressionNotSupported);
			if (n.Term.Type == TermType.Text)
			{
				Entry def = n.Term.IsNumber || n.Term.Text.StartsWith("\"") ? null : store.Find(n.Term.Text);
				return def == null ? n : Reduce(Node.FromTerms(def.Items), store, depth + 1);
			}
			Node[] args = Array.ConvertAll(n.Args, a => Reduce(a, store, depth + 1));
			if ((n.Is(Functions.El, 3) || n.Is(Functions.Row, 2)) && IsMatrix(args[0]))
			{
				Node m = args[0];
				int rows = Index(m.Args[m.Args.Length - 2]), cols = Index(m.Args[m.Args.Length - 1]);
				int r = Index(args[1]);
				if (r < 1 || r > rows) throw new IndexOutOfRangeException();
				if (n.Args.Length == 2)
				{
					Node[] items = new Node[cols + 2];
					Array.Copy(m.Args, (r - 1) * cols, items, 0, cols);
					items[cols] = new Node(new Term("1", TermType.Text));
					items[cols + 1] = new Node(new Term(cols.ToString(), TermType.Text));
					return new Node(new Term(Functions.Mat, TermType.Function, cols + 2), items);
				}
				int c = Index(args[2]);
				if (c < 1 || c > cols) throw new IndexOutOfRangeException();
				return m.Args[(r - 1) * cols + c - 1];
			}
			Node result = new Node(n.Term, args);
			if (n.Term.Type == TermType.Operator && Array.TrueForAll(args, a => a.Term.IsNumber || a.Is("-", 1)))
			{
				try
				{
					return Node.FromTerms(SMath.Math.Numeric.Expression.Calculate(result.ToTerms(), store).obj.ToTerms(15, 15, FractionsType.Disable, false));
				}
				catch (MathException) { }
			}
			return result;
		}

		static bool IsMatrix(Node n) { return n.Is(Functions.Mat, n.Args.Length) || n.Is(Functions.Sys, n.Args.Length); }

		static int Index(Node n)
		{
			int v;
			if (!n.Term.IsNumber || !int.TryParse(n.Term.Text, NumberStyles.None, CultureInfo.InvariantCulture, out v))
				throw new MathException(Errors.ExpressionNotSupported);
			return v;
		}
	}
}
