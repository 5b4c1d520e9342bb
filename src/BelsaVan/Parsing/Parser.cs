/*
 * Turns the lexer's tokens into a Root of statements with a Pratt parser. The parser holds two
 * tokens, CurrentToken and NextToken, and moves both forward only through ReadToken. Statement
 * parsers dispatch on the current token's type. Expressions go through ParseExpression, which
 * picks a prefix function for the current token and then applies infix functions while the next
 * token's precedence beats the caller's. As a rule, each parse method starts on its first token
 * and stops on its last, and the caller reads past it. ParseProgram must run before labels or
 * calls are parsed, since only it sets RootNode and BuiltinMethods; failures add text to Errors
 * and usually return null.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using BelsaVan.Ast;
using BelsaVan.Ast.Expressions;
using BelsaVan.Ast.Statements;
using BelsaVan.Evaluating;
using BelsaVan.Lexing;

namespace BelsaVan.Parsing
{

  // パーサ定義
  //  - 優先順位定義
  //  - 構造体定義
  //  - パーススタート
  //  - パーススタートからパースプロセス
  //  - Statementのパース解析
  //    - パーススタート＆終了進捗管理
  //  - Expressionのパース解析
  //    - パーススタート＆終了進捗管理
  //  - 登録メソッド
  //  - ソース解析ピックアップ
  //  - パースメソッド
  //  - Expected Token チェックメソッド
  //  - パースエラー定義メソッド
  //  - Parse先起動メソッド
  //  - 非終端記号のパース解析
  //  - Traceメソッド
  public class Parser
  {
    // Current
    public Token CurrentToken { get; set; }

    // Next
    public Token NextToken { get; set; }

    // Lexer
    public Lexer Lexer { get; }

    // Position
    public int Position { get; set; }

    // BuiltinMethod
    private Builtins BuiltinMethods;

    // RootNode
    private Root RootNode { get; set; }

    // Kag
    private KagTags Kag;

    // parser error
    public List<string> Errors { get; set; }

    // prefix, infixparsefn
    public Dictionary<TokenType, Func<IExpression>> PrefixParseFns { get; set; }
    public Dictionary<TokenType, Func<IExpression, IExpression>> InfixParseFns { get; set; }

    // Precedences
    public Dictionary<TokenType, Precedence> Precedences { get; set; }

    // Current Precedence
    public Precedence CurrentPrecedence
    {
      get
      {
        // A token missing from Precedences, such as an identifier or ), ranks LOWEST, so against a
        // caller at LOWEST it ends the expression, since LOWEST < LOWEST is false.
        if (Precedences.TryGetValue(CurrentToken.Type, out var p))
        {
          return p;
        }
        return Precedence.LOWEST;
      }
    }

    // Next Precedence
    public Precedence NextPrecedence
    {
      get
      {
        // Same fallback for NextToken, which is the one the ParseExpression loop reads.
        if (Precedences.TryGetValue(NextToken.Type, out var p))
        {
          return p;
        }

        return Precedence.LOWEST;
      }
    }

    // コンストラクタ
    public Parser(Lexer lexer)
    {
      Lexer = lexer;
      Errors = new List<string>();
      // Every token in this table also gets an infix function below; LPAREN at CALL makes a (
      // right after an expression a call.
      Precedences = new Dictionary<TokenType, Precedence>()
      {
        { TokenType.ASSIGN, Precedence.ASSIGN },
        { TokenType.EQ, Precedence.EQUALS },
        { TokenType.NOT_EQ, Precedence.EQUALS },
        { TokenType.LT, Precedence.LESSGREATER },
        { TokenType.GT, Precedence.LESSGREATER },
        { TokenType.PLUS, Precedence.SUM },
        { TokenType.MINUS, Precedence.SUM },
        { TokenType.ASTERISK, Precedence.PRODUCT },
        { TokenType.SLASH, Precedence.PRODUCT },
        { TokenType.LPAREN, Precedence.CALL }
      };
      RegisterPrefixParseFns();
      RegisterInfixParseFns();
      // CurrentTokenとNextTokenを読み込む
      ReadToken();
      // The first read moves the lexer's first token into NextToken and leaves CurrentToken null;
      // the second shifts it into CurrentToken and fills the look-ahead.
      ReadToken();
    }

    //
    // 構文解析関数登録メソッド定義
    //
    // Prefix
    private void RegisterPrefixParseFns()
    {
      PrefixParseFns = new Dictionary<TokenType, Func<IExpression>>();
      PrefixParseFns.Add(TokenType.IDENT, ParseIdentifier);
      PrefixParseFns.Add(TokenType.INT, ParseIntegerLiteral);
      PrefixParseFns.Add(TokenType.STRING, ParseStringLiteral);
      PrefixParseFns.Add(TokenType.BANG, ParsePrefixExpression);
      // MINUS is also infix: at the start of an expression it negates, and after an operand it
      // subtracts.
      PrefixParseFns.Add(TokenType.MINUS, ParsePrefixExpression);
      PrefixParseFns.Add(TokenType.TRUE, ParseBooleanLiteral);
      PrefixParseFns.Add(TokenType.FALSE, ParseBooleanLiteral);
      // LPAREN groups here, but after an expression the infix table makes it a call.
      PrefixParseFns.Add(TokenType.LPAREN, ParseGroupedExpression);
      PrefixParseFns.Add(TokenType.IF, ParseIfExpression);
      PrefixParseFns.Add(TokenType.FUNCTION, ParseFunctionLiteral);
      // A lone semicolon parses as a placeholder expression, so an empty statement raises no
      // missing-prefix error.
      PrefixParseFns.Add(TokenType.SEMICOLON, ParseBlankLiteral);
    }

    // Infix
    private void RegisterInfixParseFns()
    {
      InfixParseFns = new Dictionary<TokenType, Func<IExpression, IExpression>>();
      InfixParseFns.Add(TokenType.ASSIGN, ParseAssignInfixExpression);
      InfixParseFns.Add(TokenType.PLUS, ParseInfixExpression);
      InfixParseFns.Add(TokenType.MINUS, ParseInfixExpression);
      InfixParseFns.Add(TokenType.SLASH, ParseInfixExpression);
      InfixParseFns.Add(TokenType.ASTERISK, ParseInfixExpression);
      InfixParseFns.Add(TokenType.EQ, ParseInfixExpression);
      InfixParseFns.Add(TokenType.NOT_EQ, ParseInfixExpression);
      InfixParseFns.Add(TokenType.LT, ParseInfixExpression);
      InfixParseFns.Add(TokenType.GT, ParseInfixExpression);
      InfixParseFns.Add(TokenType.LPAREN, ParseCallExpression);
    }

    /// <summary>
    /// パースメソッド
    /// </summary>
    private void ReadToken()
    {
      // parserのCurrentTokenとNextTokenをLexerのNextTokenから読み込む
      CurrentToken = NextToken;
      NextToken = Lexer.NextToken();
    }

    /// <summary>
    ///　要素単位でのパースを開始
    /// </summary>
    public void ParseProgramAtOneStatement(Root root)
    {
      // Parses one statement at the current token and steps past its last token, so repeated calls
      // walk the program; unlike ParseProgram it neither checks for EOF nor sets RootNode or
      // builtins.
      IStatement statement = ParseStatement();

      // NullだったらEOFステートメントを突っ込む
      if (statement == null)
      {
        // statement is null only when a let or label statement fails, because the other
        // ParseStatement branches always build a node.
        root.Statements.Add(new EofStatement());
      }

      if (statement != null)
      {
        root.Statements.Add(statement);
      }

      ReadToken();
    }

    /// <summary>
    /// プログラムのパースを開始
    /// </summary>
    public Root ParseProgram(Builtins builtins, KagTags kag)
    {
      // These must be set before statements are parsed: calls look up methods on BuiltinMethods,
      // and labels register in RootNode.Labels.
      BuiltinMethods = builtins;
      RootNode = new Root();
      Kag = kag;

      RootNode.Statements = new List<IStatement>();
      RootNode.Labels = new Dictionary<string, LabelStatement>();

      // Position counts only stored statements, so a top-level label records the index its own
      // statement takes in RootNode.Statements, and a label in a block records the index of the
      // enclosing top-level statement.
      Position = 0;
      while (CurrentToken.Type != TokenType.EOF)
      {
        IStatement statement = ParseStatement();
        if (statement != null)
        {
          RootNode.Statements.Add(statement);
          Position++;
        }
        // Each statement parser stops on its last token, so this read moves onto the next
        // statement's first token.
        ReadToken();
      }

      return RootNode;
    }

    /// <summary>
    /// 文のパース解析
    /// </summary>
    public IStatement ParseStatement()
    {
      switch (CurrentToken.Type)
      {
        case TokenType.LET:
          return ParseLetStatement();
        case TokenType.RETURN:
          return ParseReturnStatement();
        case TokenType.LABEL:
          return ParseLabelStatement();
        case TokenType.KAGTAG:
          return ParseKagTagStatement();
        default:
          return ParseExpressionStatement();
      }
    }

    /// <summary>
    /// 式文のパース解析
    /// </summary>
    public ExpressionStatement ParseExpressionStatement()
    {
      ExpressionStatement statement = new ExpressionStatement();
      statement.Token = CurrentToken;

      statement.Expression = ParseExpression(Precedence.LOWEST);

      // The semicolon is optional; when present it becomes CurrentToken, so the caller's next
      // ReadToken moves past it.
      if(NextToken.Type == TokenType.SEMICOLON)
      {
        ReadToken();
      }

      return statement;
    }

    /// <summary>
    /// 式のパース解析
    /// </summary>
    public IExpression ParseExpression(Precedence precedence)
    {
      // Unknown types such as EOF or } leave prefix null; that gives an error and a null
      // expression, while the statement node is still built.
      PrefixParseFns.TryGetValue(CurrentToken.Type, out var prefix);
      if (prefix == null)
      {
        AddPrefixParseFnError(CurrentToken.Type);
        return null;
      }
      IExpression leftExpression = prefix();

      // Pratt loop: the expression keeps binding to the right while the next operator binds
      // tighter than the given precedence. A semicolon always stops it, also one that an
      // assignment has already read.
      while (CurrentToken.Type != TokenType.SEMICOLON && NextToken.Type != TokenType.SEMICOLON && precedence < NextPrecedence)
      {
        InfixParseFns.TryGetValue(NextToken.Type, out var infix);
        if (infix == null)
        {
          // With the constructor's tables each token that has a precedence also has an infix
          // function, so this exit is taken only if those public tables are changed.
          return leftExpression;
        }

        // Each infix function expects to start on its operator.
        ReadToken();

        leftExpression = infix(leftExpression);
      }

      return leftExpression;
    }

    //
    // 非終端記号のパース解析
    //
    // 識別子
    public IExpression ParseIdentifier()
    {
      return new Identifier(CurrentToken, CurrentToken.Literal);
    }

    // Int
    public IExpression ParseIntegerLiteral()
    {
      int val;
      // TryParse fails on text outside the int range, such as 3000000000, which adds an error and
      // returns null.
      if (int.TryParse(CurrentToken.Literal, out val))
      {
        return new IntegerLiteral() { Token = CurrentToken, Value = val };
      }
      Errors.Add($"[{CurrentToken.Source}][line:{CurrentToken.Line}]{CurrentToken.Literal} を integer に変換できません。");
      return null;
    }

    // Bool
    public IExpression ParseBooleanLiteral()
    {
      return new BooleanLiteral()
      {
        Token = CurrentToken,
        Value = CurrentToken.Type == TokenType.TRUE
      };
    }

    // 空白
    public IExpression ParseBlankLiteral()
    {

      // Reached through the table only for SEMICOLON, so Value comes out false.
      return new BooleanLiteral()
      {
        Token = CurrentToken,
        Value = CurrentToken.Type == TokenType.TRUE
      };
    }

    // String
    public IExpression ParseStringLiteral()
    {
      return new StringLiteral() { Token = CurrentToken, Value = CurrentToken.Literal };
    }

    // 前置
    public IExpression ParsePrefixExpression()
    {
      PrefixExpression expression = new PrefixExpression() { Token = CurrentToken, Operator = CurrentToken.Literal };
      // PREFIX is passed so that only operators ranking above PREFIX join the operand.
      ReadToken();
      expression.Right = ParseExpression(Precedence.PREFIX);

      return expression;
    }

    // 代入
    public IExpression ParseAssignInfixExpression(IExpression left)
    {
      // Name is null when the left side is not an Identifier, as in 1 = 2, because the as cast
      // does not throw.
      AssignExpression expression = new AssignExpression()
      {
        Token = CurrentToken,
        Name = left as Identifier,
      };

      ReadToken();
      expression.Value = ParseExpression(Precedence.LOWEST);

      // After this read the semicolon is CurrentToken, so the enclosing ExpressionStatement's own
      // semicolon check looks at the token after it.
      if(NextToken.Type == TokenType.SEMICOLON)
      {
        ReadToken();
      }

      return expression;
    }

    // 中置
    public IExpression ParseInfixExpression(IExpression left)
    {

      InfixExpression expression = new InfixExpression()
      {
        Token = CurrentToken,
        Operator = CurrentToken.Literal,
        Left = left
      };


      // Reading the operator's own level before moving on makes equal operators left-associative.
      // In a - b - c the right side stops at the second -, since SUM < SUM is false, which gives
      // (a - b) - c.
      Precedence precedence = CurrentPrecedence;
      ReadToken();
      expression.Right = ParseExpression(precedence);

      return expression;
    }

    /// <summary>
    /// Grouping builds no node of its own; the parentheses only reset the level to LOWEST, and the
    /// method ends with CurrentToken on ).
    /// </summary>
    public IExpression ParseGroupedExpression()
    {
      // (の次のトークンを持ち上げる)
      ReadToken();

      IExpression exp = ParseExpression(Precedence.LOWEST);

      // 次のトークンが)であるか☆
      if (!ExpectPeek(TokenType.RPAREN))
      {
        return null;
      }
      return exp;
    }

    // if
    public IExpression ParseIfExpression()
    {
      // Accepts if (cond) { }, then any number of else if (cond) { } and at most one else { };
      // each else-if condition keys its block in ElseIf. A missing parenthesis or brace returns
      // null for the whole if.
      IfExpression expression = new IfExpression()
      {
        Token = CurrentToken,
        ElseIf = new Dictionary<IExpression, BlockStatement>()
      };

      // ifの次のトークンが(だったらtokenを渡して読み込む
      if (!ExpectPeek(TokenType.LPAREN))
      {
        return null;
      }

      // (の次のトークンを持ち上げる
      ReadToken();

      // 条件源読みこみ☆
      expression.Condition = ParseExpression(Precedence.LOWEST);
      if (!ExpectPeek(TokenType.RPAREN))
      {
        return null;
      }

      // )で閉じて{かどうかを判定
      if (!ExpectPeek(TokenType.LBRACE))
      {
        return null;
      }

      // Consequenceのブロックステートメント生成
      expression.Consequence = ParseBlockStatement();

      // Each pass handles one else: else if adds to ElseIf and loops, a plain else fills
      // Alternative and stops, and no else stops at once with CurrentToken on the last }.
      while (true)
      {
        // elseかどうかを判定
        if (NextToken.Type == TokenType.ELSE)
        {
          ReadToken();

          // IFだったら
          // 判定する分岐の条件式をElseIFする
          if (NextToken.Type == TokenType.IF)
          {
            ReadToken();

            // 次のトークンが(だったらtokenを渡して読み込む
            if (!ExpectPeek(TokenType.LPAREN))
            {
              return null;
            }

            // (の次のトークンを持ち上げる
            ReadToken();

            // 条件源読みこみ☆
            IExpression cond = ParseExpression(Precedence.LOWEST);

            if (!ExpectPeek(TokenType.RPAREN))
            {
              return null;
            }

            // )で閉じて{かどうかを判定
            if (!ExpectPeek(TokenType.LBRACE))
            {
              return null;
            }

            // Consequenceのブロックステートメント生成
            BlockStatement elseifBlock = ParseBlockStatement();

            expression.ElseIf.Add(cond, elseifBlock);
          }
          else
          {
            if (ExpectPeek(TokenType.LBRACE))
            {
              expression.Alternative = ParseBlockStatement();
            }
            else
            {
              // An else followed by neither if nor { ends here, with an error from ExpectPeek.
              return null;
            }
            break;
          }
        }
        else
        {
          break;
        }
      }

      return expression;
    }

    // 関数
    public IExpression ParseFunctionLiteral()
    {
      // The expected shape is FUNCTION ( params ) { body }; ParseParameters ends on ), so the
      // brace check follows directly.
      FunctionLiteral expression = new FunctionLiteral()
      {
        Token = CurrentToken
      };

      if (!ExpectPeek(TokenType.LPAREN))
      {
        return null;
      }

      expression.Parameters = ParseParameters();

      if (!ExpectPeek(TokenType.LBRACE))
      {
        return null;
      }

      expression.Body = ParseBlockStatement();

      return expression;
    }

    /// <summary>
    /// 関数
    /// </summary>
    public IExpression ParseCallExpression(IExpression fn)
    {
      // 組み込み即呼び出し式の判定
      if (BuiltinMethods.GetType().GetMethod(fn.TokenLiteral()) != null)
      {
        // Reflection looks for a public method with the callee's exact token literal on the
        // Builtins object's runtime type, and any other name gives a plain CallExpression. Token
        // is assigned before ParseCallArguments runs, so it holds the (.
        return new BuiltinCallExpression()
        {
          Token = CurrentToken,
          Function = fn,
          Arguments = ParseCallArguments()
        };
      }
      else
      {
        return new CallExpression()
        {
          Token = CurrentToken,
          Function = fn,
          Arguments = ParseCallArguments()
        };
      }

    }

    /// <summary>
    /// 関数呼び出し引数解析
    /// </summary>
    public List<IExpression> ParseCallArguments()
    {
      // Starts on (. For f(1, 2) it reads 1, then reads past each comma onto the next argument,
      // and finally expects ), so CurrentToken ends on it.
      List<IExpression> args = new List<IExpression>();

      // 引数がない場合
      ReadToken();
      if (CurrentToken.Type == TokenType.RPAREN)
      {
        return args;
      }

      // 1つ目の引数
      args.Add(ParseExpression(Precedence.LOWEST));

      // 異なる引数は ,で判定
      while (NextToken.Type == TokenType.COMMA)
      {
        ReadToken();
        ReadToken();
        args.Add(ParseExpression(Precedence.LOWEST));
      }

      if (!ExpectPeek(TokenType.RPAREN))
      {
        // The caller still builds its call node, with Arguments null.
        return null;
      }

      return args;
    }

    /// <summary>
    /// 引数解析
    /// </summary>
    public List<Identifier> ParseParameters()
    {
      // Starts on (, and () yields an empty list after stepping onto ). The token after ( and
      // after each comma becomes an Identifier as it stands; only the comma and ) positions are
      // checked.
      List<Identifier> identifiers = new List<Identifier>();

      if (NextToken.Type == TokenType.RPAREN)
      {
        ReadToken();
        return identifiers;
      }

      ReadToken();

      Identifier ident = new Identifier(CurrentToken, CurrentToken.Literal);
      identifiers.Add(ident);

      while (NextToken.Type == TokenType.COMMA)
      {
        ReadToken();
        ReadToken();
        ident = new Identifier(CurrentToken, CurrentToken.Literal);
        identifiers.Add(ident);
      }

      if (!ExpectPeek(TokenType.RPAREN))
      {
        return null;
      }

      return identifiers;
    }

    //
    // ブロック
    //
    public BlockStatement ParseBlockStatement()
    {
      // Token is the { that the caller stopped on; the loop ends on } or, with no error, at EOF.
      BlockStatement block = new BlockStatement()
      {
        Token = CurrentToken,
        Statements = new List<IStatement>()
      };


      // ブロックの中身をパース☆
      ReadToken();
      while(CurrentToken.Type != TokenType.RBRACE  && CurrentToken.Type != TokenType.EOF)
      {
        IStatement statement = ParseStatement();
        if ( statement != null)
        {
          block.Statements.Add(statement);
        }
        ReadToken();
      }

      return block;
    }

    //
    // let文
    //
    public LetStatement ParseLetStatement()
    {
      LetStatement letStatement = new LetStatement();
      letStatement.Token = CurrentToken;

      // 識別子が無ければ失敗
      if (!ExpectPeek(TokenType.IDENT))
      {
        return null;
      }

      // let文の次が識別子ならNameにセットする
      letStatement.Name = new Identifier(CurrentToken, CurrentToken.Literal);

      // Without =, as in let x;, Value stays null.
      if(NextToken.Type == TokenType.ASSIGN)
      {
        // 識別子の次のトークンでExpression作成
        ReadToken();
        // トップレベル演算子優先のトークンでExpressionを生成
        ReadToken();
        // The first read lands on =, the second on the value's first token.
        letStatement.Value = ParseExpression(Precedence.LOWEST);
      }

      // ExpressionとSemicolonを許容
      if(NextToken.Type == TokenType.SEMICOLON)
      {
        ReadToken();
      }

      return letStatement;
    }

    //
    // return文
    //
    public ReturnStatement ParseReturnStatement()
    {
      
      ReturnStatement returnStatement = new ReturnStatement
      {
        Token = CurrentToken
      };
      // For a bare return; the current token becomes the semicolon, so the value is the false
      // placeholder.
      ReadToken();

      returnStatement.ReturnValue = ParseExpression(Precedence.LOWEST);

      if(NextToken.Type == TokenType.SEMICOLON)
      {
        ReadToken();
      }

      return returnStatement;
    }

    /// <summary>
    /// ラベル
    /// </summary>
    public LabelStatement ParseLabelStatement()
    {
      LabelStatement label = new LabelStatement();

      label.Token = CurrentToken;
      // Position is taken before the name is checked; if the name is missing, null is returned and
      // nothing is stored.
      label.Position = Position;

      // 識別子が無ければ失敗
      if (!ExpectPeek(TokenType.IDENT))
      {
        return null;
      }

      label.Name = CurrentToken.Literal;

      // For a duplicate, the first label stays in Labels while this one is still returned as a
      // statement.
      if(RootNode.Labels.ContainsKey(label.Name))
      {
        PeltaNia.Error.AlreadySameKey(CurrentToken.Source + "のLabel", label.Name);
      }else{
        RootNode.Labels.Add(label.Name,label);
      }

      // ExpressionとSemicolonを許容
      if(NextToken.Type == TokenType.SEMICOLON)
      {
        ReadToken();
      }

      return label;
    }

    //
    // 拡張タグ
    //
    public KagTagStatement ParseKagTagStatement()
    {
      (KagTagStatement kagTag, List<string> errors) = KagTag.ParseKagTagStatement(CurrentToken);
      // KagTag returns most of its problems as strings, which join Errors here.
      foreach(var err in errors){
        Errors.Add(err);
      }
      return kagTag;
    }

    //
    // ExpectPeekヘルパー Errorの際はnullを返す
    //
    private bool ExpectPeek(TokenType type)
    {
      
      // Advances only on a match; on a mismatch it records an error and leaves both tokens in
      // place.
      if(NextToken.Type == type)
      {
        ReadToken();
        return true;
      }else{
        AddNextTokenError(type, NextToken.Type);
        return false;
      }
    }

    private void AddNextTokenError(TokenType expected, TokenType actual)
    {
      // The location comes from CurrentToken, the token before the unexpected one.
      Errors.Add($"[{CurrentToken.Source}][line:{CurrentToken.Line}]{actual} ではなく {expected} が来なければなりません。");
    }

    // 前置要素の関数が定義されていないとき
    private void AddPrefixParseFnError(TokenType tokenType)
    {
      Errors.Add($"[{CurrentToken.Source}][line:{CurrentToken.Line}]{tokenType} ({CurrentToken.Literal})に関連付けられた Prefix Parse Function が存在しません。");
    }

  }
}
