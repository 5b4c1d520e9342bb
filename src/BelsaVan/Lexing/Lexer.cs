/*
 * Splits script text into tokens one at a time. Each NextToken call skips whitespace, notes the
 * current line, and then chooses the token's kind from its first character, reading further
 * characters where a token can be longer. Position and Line are the only state that moves, and it
 * moves only forward, so tokens come out in order and a Lexer cannot be rewound. Every character
 * is consumed through Read, so newlines inside strings and tags are still counted. Once the input
 * is used up, each further call returns another EOF token with an empty literal.
 */
using System.Collections.Generic;
using System.Text;

namespace BelsaVan.Lexing
{
    /// <summary>
    /// PreProcess済みのスクリプトを字句に分けるクラス
    /// </summary>
    public class Lexer
    {
        // 1文字の字句
        private static readonly Dictionary<char, TokenType> SingleTokens = new Dictionary<char, TokenType>()
        {
            { '+', TokenType.PLUS }, { '-', TokenType.MINUS }, { '/', TokenType.SLASH },
            { '<', TokenType.LT }, { '>', TokenType.GT }, { ',', TokenType.COMMA },
            { ';', TokenType.SEMICOLON }, { '(', TokenType.LPAREN }, { ')', TokenType.RPAREN },
            { '{', TokenType.LBRACE }, { '}', TokenType.RBRACE }
        };

        // 予約語
        private static readonly Dictionary<string, TokenType> Keywords = new Dictionary<string, TokenType>()
        {
            { "let", TokenType.LET }, { "return", TokenType.RETURN }, { "if", TokenType.IF },
            { "else", TokenType.ELSE }, { "fn", TokenType.FUNCTION }, { "true", TokenType.TRUE },
            { "false", TokenType.FALSE }
        };

        private readonly string Input;
        private readonly string Source;
        /// <summary>
        /// Index of the next unread character in Input.
        /// </summary>
        private int Position = 0;

        // 現在の行 読み終えた後はスクリプトの行数になる
        public int Line { get; private set; } = 1;

        public Lexer(string input, string source)
        {
            Input = input;
            Source = source;
        }

        public Token NextToken()
        {
            while (Position < Input.Length && char.IsWhiteSpace(Input[Position]))
            {
                Read();
            }
            int line = Line;
            if (Position >= Input.Length)
            {
                return new Token(TokenType.EOF, "", Source, line);
            }

            char c = Read();
            // '*', '=' and '!' are not in this map because each can start a two-character token,
            // handled in the switch below.
            if (SingleTokens.TryGetValue(c, out TokenType type))
            {
                return new Token(type, c.ToString(), Source, line);
            }
            switch (c)
            {
                case '[':
                    return new Token(TokenType.KAGTAG, ReadKagTag(), Source, line);
                case '"':
                    return new Token(TokenType.STRING, ReadString(), Source, line);
                case '*':
                    // Two asterisks make a LABEL, so "***" lexes as LABEL then ASTERISK.
                    return ReadIf('*') ? new Token(TokenType.LABEL, "**", Source, line) : new Token(TokenType.ASTERISK, "*", Source, line);
                case '=':
                    return ReadIf('=') ? new Token(TokenType.EQ, "==", Source, line) : new Token(TokenType.ASSIGN, "=", Source, line);
                case '!':
                    return ReadIf('=') ? new Token(TokenType.NOT_EQ, "!=", Source, line) : new Token(TokenType.BANG, "!", Source, line);
            }

            if (char.IsLetter(c) || c == '_')
            {
                // Identifiers may contain dots, so "sf.name" is one IDENT. Keywords must match the
                // whole text, so "let.x" is an IDENT, not LET. char.IsLetter also accepts
                // non-ASCII letters such as kanji.
                string ident = c + ReadWhile(n => char.IsLetterOrDigit(n) || n == '_' || n == '.');
                return new Token(Keywords.TryGetValue(ident, out TokenType keyword) ? keyword : TokenType.IDENT, ident, Source, line);
            }
            if (c >= '0' && c <= '9')
            {
                // Only decimal digits are read, with no sign, so "-5" lexes as MINUS and then INT
                // "5".
                return new Token(TokenType.INT, c + ReadWhile(n => n >= '0' && n <= '9'), Source, line);
            }
            // Any other character, such as '&', becomes a one-character ILLEGAL token.
            return new Token(TokenType.ILLEGAL, c.ToString(), Source, line);
        }

        // 1文字読み進める 改行なら行を数える
        private char Read()
        {
            char c = Input[Position++];
            // Only '\n' is counted, so "\r\n" adds one line.
            if (c == '\n') Line++;
            return c;
        }

        // 次の文字がcなら読み進める
        private bool ReadIf(char c)
        {
            // At the end of the input this returns false and reads nothing.
            if (Position >= Input.Length || Input[Position] != c) return false;
            Read();
            return true;
        }

        private string ReadWhile(System.Func<char, bool> match)
        {
            StringBuilder text = new StringBuilder();
            while (Position < Input.Length && match(Input[Position]))
            {
                text.Append(Read());
            }
            return text.ToString();
        }

        // "で閉じるまで 閉じなければ入力の終わりまで
        private string ReadString()
        {
            // NextToken has already consumed the opening quote. There is no escape handling, so
            // the literal stops at the first double quote.
            string text = ReadWhile(n => n != '"');
            // ReadIf is used so that an unclosed string ends quietly at the end of the input.
            ReadIf('"');
            return text;
        }

        /// <summary>
        /// 外側の[]の中身を読む "の中の括弧は数えず(\"は引用を開閉しない)、引用の外の[]は入れ子として数える
        /// </summary>
        private string ReadKagTag()
        {
            StringBuilder text = new StringBuilder();
            // The depth starts at 1 because NextToken has already consumed the opening '['.
            int depth = 1;
            bool isQuoted = false;
            while (Position < Input.Length)
            {
                char c = Read();
                // A backslash followed by a quote is copied as both characters and does not open
                // or close a quoted part.
                if (c == '\\' && Position < Input.Length && Input[Position] == '"')
                {
                    text.Append(c).Append(Read());
                    continue;
                }
                if (c == '"') isQuoted = !isQuoted;
                if (!isQuoted && c == '[') depth++;
                // For the text after '[' of `a b="x]" [c]]`, the quoted ']' is not counted, "[c]"
                // goes to depth 2 and back to 1, and the last ']' reaches 0. The result is `a
                // b="x]" [c]`, without the closing bracket. An unclosed tag reads to the end of
                // the input.
                if (!isQuoted && c == ']' && --depth == 0) break;
                text.Append(c);
            }
            return text.ToString();
        }
    }
}
