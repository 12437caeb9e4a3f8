// Stand-in for the worksheet host's API (see README.md): numeric evaluation and number formatting.
using System;
using System.Collections.Generic;
using System.Globalization;
using SMath.Manager;

namespace SMath.Math.Symbolic
{
	/// <summary>Units of a number; the stand-in only carries them along.</summary>
	public class MItem { }
}

namespace SMath.Math.Numeric
{
	public class TNumber
	{
		public TFraction obj;

		public TNumber(TFraction value) { obj = value; }
	}

	public class TFraction
	{
		readonly double value;

		public TFraction(double value) { this.value = value; }

		public SMath.Math.Symbolic.MItem Units { get; set; }
		public double ToDouble() { return value; }

		/// <summary>The number as postfix terms, formatted by the given number settings.</summary>
		public Term[] ToTerms(int decimalPlaces, int exponentialThreshold, FractionsType fractions, bool trailingZeros)
		{
			List<Term> o = new List<Term>();
			double v = System.Math.Abs(value);
			long n, d;
			if (fractions != FractionsType.Disable && Fraction(v, fractions == FractionsType.Auto ? 100 : 1000000, out n, out d) && d > 1)
			{
				o.Add(Number(n.ToString(CultureInfo.InvariantCulture)));
				o.Add(Number(d.ToString(CultureInfo.InvariantCulture)));
				o.Add(new Term("/", TermType.Operator, 2));
			}
			else
			{
				int exponent = v == 0 ? 0 : (int)System.Math.Floor(System.Math.Log10(v));
				bool exponential = System.Math.Abs(exponent) >= exponentialThreshold && exponent != 0;
				double mantissa = exponential ? v / System.Math.Pow(10, exponent) : v;
				mantissa = System.Math.Round(mantissa, decimalPlaces);
				string format = trailingZeros ? "F" + decimalPlaces : "0." + new string('#', decimalPlaces);
				o.Add(Number(mantissa.ToString(format, CultureInfo.InvariantCulture)));
				if (exponential)
				{
					o.Add(Number("10"));
					o.Add(Number(System.Math.Abs(exponent).ToString(CultureInfo.InvariantCulture)));
					if (exponent < 0) o.Add(new Term("-", TermType.Operator, 1));
					o.Add(new Term("^", TermType.Operator, 2));
					o.Add(new Term("*", TermType.Operator, 2));
				}
			}
			// A negative number gets a unary minus, unless it rounded to zero.
			if (value < 0 && (o.Count > 1 || o[0].Text.Trim('0', '.') != ""))
				o.Add(new Term("-", TermType.Operator, 1));
			return o.ToArray();
		}

		static Term Number(string text) { return new Term(text, TermType.Text); }

		/// <summary>n/d equal to v with d at most maxDenominator, found by continued fractions.</summary>
		static bool Fraction(double v, long maxDenominator, out long n, out long d)
		{
			long n0 = 0, d0 = 1, n1 = 1, d1 = 0;
			double x = v;
			n = 0; d = 1;
			for (int k = 0; k < 40 && x < long.MaxValue; k++)
			{
				long a = (long)System.Math.Floor(x);
				long n2 = a * n1 + n0, d2 = a * d1 + d0;
				if (d2 > maxDenominator) break;
				n = n2; d = d2;
				if (System.Math.Abs(v - (double)n / d) <= 1e-12 * System.Math.Max(1, v)) return true;
				n0 = n1; d0 = d1; n1 = n2; d1 = d2;
				if (x == a) break;
				x = 1 / (x - a);
			}
			return false;
		}
	}

	public static class Expression
	{
		/// <summary>The numeric value of numbers, defined names and + - * / ^.</summary>
		public static TNumber Calculate(Term[] terms, Store store)
		{
			// In this stub only numbers, names defined without arguments, unary minus and binary +
			// - * / ^ are evaluated, and any function term throws ExpressionNotSupported, unlike
			// the host's numeric evaluation, which also computes functions such as sin.
			return new TNumber(new TFraction(Value(Node.FromTerms(terms), store, 0)));
		}

		static double Value(Node n, Store store, int depth)
		{
			Term t = n.Term;
			if (depth > 100) throw new MathException(Errors.ExpressionNotSupported);
			if (t.IsNumber)
			{
				double v;
				if (double.TryParse(t.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out v)) return v;
			}
			else if (t.Type == TermType.Text)
			{
				Entry def = t.Text.StartsWith("\"") ? null : store.Find(t.Text);
				if (def != null) return Value(Node.FromTerms(def.Items), store, depth + 1);
			}
			else if (t.Type == TermType.Operator && n.Args.Length == 1 && t.Text == "-")
				return -Value(n.Args[0], store, depth + 1);
			else if (t.Type == TermType.Operator && n.Args.Length == 2)
			{
				double a = Value(n.Args[0], store, depth + 1), b = Value(n.Args[1], store, depth + 1);
				switch (t.Text)
				{
					case "+": return a + b;
					case "-": return a - b;
					case "*": return a * b;
					case "/": return a / b;
					case "^": return System.Math.Pow(a, b);
				}
			}
			throw new MathException(Errors.ExpressionNotSupported);
		}
	}
}
