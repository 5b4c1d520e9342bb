/*
 * Marks the end of a parsed script: a statement with an EOF token whose code text is "<EOF>".
 */
using BelsaVan.Ast;
using BelsaVan.Lexing;

namespace BelsaVan.Ast
{
	public class EofStatement:IStatement
	{
		public Token Token { get; set; } = new Token(TokenType.EOF, "","",0);
		public string ToCode() => "<EOF>";
		public string TokenLiteral() => "<EOF>";
	}

}
