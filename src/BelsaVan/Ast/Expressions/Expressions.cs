/*
 * Expression nodes of the script's syntax tree. Each one keeps the Token it was built from,
 * returns that token's text through TokenLiteral, and turns itself back into script text with
 * ToCode, which calls ToCode on its child nodes. Prefix and infix nodes wrap their output in
 * parentheses so the printed code shows the grouping in the tree. For example, an infix node with
 * Left "a", Operator "+" and a prefix node "-" on 5 as Right prints "(a + (-5))".
 * BuiltinCallExpression adds no members; only its type sets it apart from CallExpression.
 */
using System.Collections.Generic;
using System.Linq;
using BelsaVan.Ast.Statements;
using BelsaVan.Lexing;

namespace BelsaVan.Ast.Expressions
{
	// 識別子
	public class Identifier : IExpression
	{
		public Token Token { get; set; }
		public string Value { get; set; }
		public Identifier(Token token, string value)
		{
			Token = token;
			Value = value;
		}
		public string TokenLiteral() => Token.Literal;
		/// <summary>
		/// Value is printed, not the token's text; the two are set separately and need not match.
		/// </summary>
		public string ToCode() => Value;
	}

	// 整数
	public class IntegerLiteral : IExpression
	{
		public Token Token { get; set; }
		public int Value { get; set; }
		public string TokenLiteral() => Token.Literal;
		/// <summary>
		/// The printed code follows the token's text, not Value, so it shows the digits as they
		/// were lexed.
		/// </summary>
		public string ToCode() => Token.Literal;
	}

	// 文字列
	public class StringLiteral : IExpression
	{
		public Token Token { get; set; }
		public string Value { get; set; }
		public string TokenLiteral() => Token.Literal;
		/// <summary>
		/// Value goes between the quotes unchanged. The lexer ends a string at the first double
		/// quote, so a lexed string has none inside.
		/// </summary>
		public string ToCode() => "\"" + Value + "\"";
	}

	// 真偽値
	public class BooleanLiteral : IExpression
	{
		public Token Token { get; set; }
		public bool Value { get; set; }
		public string TokenLiteral() => Token.Literal;
		public string ToCode() => Value ? "true" : "false";
	}

	// 前置式
	public class PrefixExpression : IExpression
	{
		public Token Token { get; set; }
		public string Operator { get; set; }
		public IExpression Right { get; set; }
		public string TokenLiteral() => Token.Literal;
		/// <summary>
		/// Right may be null, which prints just the operator in parentheses, as "(-)".
		/// </summary>
		public string ToCode() => $"({Operator}{Right?.ToCode()})";
	}

	// 中置式
	public class InfixExpression : IExpression
	{
		public Token Token { get; set; }
		public string Operator { get; set; }
		public IExpression Left { get; set; }
		public IExpression Right { get; set; }
		public string TokenLiteral() => Token.Literal;
		/// <summary>
		/// Left is called without a null check, so it must be set; Right may be null.
		/// </summary>
		public string ToCode() => $"({Left.ToCode()} {Operator} {Right?.ToCode()})";
	}

	// 代入式
	public class AssignExpression : IExpression
	{
		public Token Token { get; set; }
		public Identifier Name { get; set; }
		public IExpression Value { get; set; }
		public string TokenLiteral() => Token.Literal;
		/// <summary>
		/// No parentheses are added, and either side may be null and print as empty.
		/// </summary>
		public string ToCode() => $"{Name?.ToCode()} = {Value?.ToCode()}";
	}

	// if式 ElseIfは条件とブロックを書かれた順に持つ
	public class IfExpression : IExpression
	{
		public Token Token { get; set; }
		public IExpression Condition { get; set; }
		public BlockStatement Consequence { get; set; }
		public Dictionary<IExpression, BlockStatement> ElseIf { get; set; }
		public BlockStatement Alternative { get; set; }
		public string TokenLiteral() => Token.Literal;
		public string ToCode()
		{
			string code = $"if ({Condition.ToCode()}) {Consequence.ToCode()}";
			// ElseIf must not be null; an empty dictionary prints no else-if parts. A full chain
			// prints as "if (x) { a } else if (y) { b } else { c }".
			foreach (KeyValuePair<IExpression, BlockStatement> elseif in ElseIf)
			{
				code += $" else if ({elseif.Key.ToCode()}) {elseif.Value.ToCode()}";
			}
			return Alternative == null ? code : code + " else " + Alternative.ToCode();
		}
	}

	// 関数リテラル
	public class FunctionLiteral : IExpression
	{
		public Token Token { get; set; }
		public List<Identifier> Parameters { get; set; }
		public BlockStatement Body { get; set; }
		public string TokenLiteral() => Token.Literal;
		/// <summary>
		/// Parameters must not be null; two parameters print as "fn(a, b) { ... }".
		/// </summary>
		public string ToCode() => $"fn({string.Join(", ", Parameters.Select(p => p.ToCode()))}) {Body.ToCode()}";
	}

	// 関数呼び出し
	public class CallExpression : IExpression
	{
		public Token Token { get; set; }
		public IExpression Function { get; set; }
		public List<IExpression> Arguments { get; set; }
		public string TokenLiteral() => Token.Literal;
		/// <summary>
		/// Arguments are joined with ", " inside the call's parentheses, so "f" with 1 and 2 prints
		/// "f(1, 2)".
		/// </summary>
		public string ToCode() => $"{Function.ToCode()}({string.Join(", ", Arguments.Select(a => a.ToCode()))})";
	}

	// 組み込み関数の呼び出し
	public class BuiltinCallExpression : CallExpression
	{
	}
}
