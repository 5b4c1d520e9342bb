/*
 * Statement nodes of the syntax tree. Like the expression nodes, each keeps its token and prints
 * itself back as script text with ToCode.
 */
using System.Collections.Generic;
using System.Linq;
using BelsaVan.Ast.Expressions;
using BelsaVan.Lexing;

namespace BelsaVan.Ast.Statements
{
	// ラベル Positionはラベルの文の位置
	public class LabelStatement : IStatement
	{
		public Token Token { get; set; }
		public string Name { get; set; }
		public int Position { get; set; }
		public string TokenLiteral() => Token.Literal;
		/// <summary>
		/// The token's text comes before the name, so a LABEL token "**" with Name "start" prints
		/// "**start".
		/// </summary>
		public string ToCode() => Token.Literal + Name;
	}

	// let文
	public class LetStatement : IStatement
	{
		public Token Token { get; set; }
		public Identifier Name { get; set; }
		public IExpression Value { get; set; }
		public string TokenLiteral() => Token.Literal;
		/// <summary>
		/// Without a value it prints the bare declaration, as "let x;".
		/// </summary>
		public string ToCode() => Value == null ? $"let {Name.ToCode()};" : $"let {Name.ToCode()} = {Value.ToCode()};";
	}

	// return文
	public class ReturnStatement : IStatement
	{
		public Token Token { get; set; }
		public IExpression ReturnValue { get; set; }
		public string TokenLiteral() => Token.Literal;
		public string ToCode() => $"return {ReturnValue?.ToCode()};";
	}

	// 式文
	public class ExpressionStatement : IStatement
	{
		public Token Token { get; set; }
		public IExpression Expression { get; set; }
		public string TokenLiteral() => Token.Literal;
		/// <summary>
		/// A statement with no expression prints as an empty string.
		/// </summary>
		public string ToCode() => Expression?.ToCode() ?? "";
	}

	// {}のブロック
	public class BlockStatement : IStatement
	{
		public Token Token { get; set; }
		public List<IStatement> Statements { get; set; }
		public string TokenLiteral() => Token.Literal;
		/// <summary>
		/// Two statements print as "{ let a = 1; return a; }". An empty list prints braces with two
		/// spaces between them.
		/// </summary>
		public string ToCode() => "{ " + string.Join(" ", Statements.Select(s => s.ToCode())) + " }";
	}

	// KAGタグ Tokenのリテラルは[]の中身
	public class KagTagStatement : IStatement
	{
		public Token Token { get; set; }
		public string Name { get; set; }
		public Dictionary<string, string> Paramaters { get; set; }
		public string TokenLiteral() => Token.Literal;
		/// <summary>
		/// The token holds only the text between the brackets, so the brackets are added back here.
		/// </summary>
		public string ToCode() => "[" + Token.Literal + "]";
	}
}
