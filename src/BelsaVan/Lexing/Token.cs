/*
 * Token kinds the Lexer produces, and Token, which holds one kind together with its text, its
 * source path and its line.
 */
namespace BelsaVan.Lexing
{
    public enum TokenType
    {
        /// <summary>
        /// EOF is the first member, so default(TokenType) is EOF.
        /// </summary>
        EOF,
        ILLEGAL,
        IDENT,
        INT,
        STRING,
        ASSIGN,
        PLUS,
        MINUS,
        ASTERISK,
        SLASH,
        BANG,
        EQ,
        NOT_EQ,
        LT,
        GT,
        COMMA,
        SEMICOLON,
        LPAREN,
        RPAREN,
        LBRACE,
        RBRACE,
        LET,
        RETURN,
        IF,
        ELSE,
        FUNCTION,
        TRUE,
        FALSE,
        /// <summary>
        /// The Lexer gives this kind to "**", and KAGTAG to the text between a tag's brackets.
        /// </summary>
        LABEL,
        KAGTAG
    }

    /// <summary>
    /// 字句の単位 Sourceはスクリプトのパス、Lineは字句が始まる行
    /// </summary>
    public class Token
    {
        public TokenType Type { get; set; }
        public string Literal { get; set; }
        public string Source { get; set; }
        public int Line { get; set; }

        public Token(TokenType type, string literal, string source, int line)
        {
            Type = type;
            Literal = literal;
            Source = source;
            Line = line;
        }
    }
}
