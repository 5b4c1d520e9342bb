/*
 * Loads a script resource, parses it into a statement tree and runs that tree with a tree-walking
 * evaluator whose position is kept on Core.Infomation.ScriptInfo. LoadScript stores the parsed
 * root and calls RefreshStack, which sets ScriptInfo.Index from a label or an index; AutoAddStack
 * then rebuilds StatementStack with up to five statements from that point. Execution repeatedly
 * takes a statement from Core, advances Index only at nest level zero, and passes the statement to
 * Eval. It stops on a return, an error, end of file or an inactive KAG object, and restarts the
 * stack on goto. Blocks are not run inline: they are pushed to Core with UpNest, so their
 * statements come back through the same loop. LoadScript must run before Execution, because
 * AutoAddStack reads Root.Statements.
 */
using BelsaVan.Ast;
using BelsaVan.Ast.Expressions;
using BelsaVan.Ast.Statements;
using BelsaVan;
using BelsaVan.Lexing;
using BelsaVan.Objects;

using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using static PeltaNia.EngineControler;

using BelsaVan.Parsing;

namespace BelsaVan.Evaluating
{
    /// <summary>
    /// ツリー構造から解釈を行うクラス
    /// 解釈(実行)を行う処理はここから
    /// </summary>
    public class Evaluator
    {
        //ゲームの状態管理を行うクラスへの参照
        public PeltaNia.Core Core { get; set; }

        //スクリプトから呼び出し可能な組み込み関数へのアクセス
        public Builtins BuiltinFunctions { get; set; }

        //KAGタグを読んだ際の処理クラスへの参照
        public KagTags Kag { get; set; }

        /// <summary>
        /// Shared singleton values. The bang operator, IsTruthly and ToBooleanObject compare and
        /// hand out these exact instances by reference, so a separately constructed
        /// BooleanObject(true) is not recognized as True.
        /// </summary>
        public BooleanObject True = new BooleanObject(true);
        public BooleanObject False = new BooleanObject(false);
        public NullObject Null = new NullObject();

        public Evaluator(PeltaNia.Core core, Builtins builtins, KagTags kag)
        {
            Core = core;
            BuiltinFunctions = builtins;
            Kag = kag;
        }

        /// <summary>
        /// Returns false and reports through PeltaNia.Error when the resource is missing or empty,
        /// or when the parser records errors. On success the tree is stored on ScriptInfo and the
        /// position is reset through RefreshStack, where a label takes precedence over index.
        /// </summary>
        public bool LoadScript(PeltaNia.SEFile sEFile, bool isCall = false, string label = null, int index = 0)
        {
            Debug.Log("ロードファイル:" + sEFile.SubPath);
            //ファイルを読み込む
            TextAsset txt = Resources.Load(sEFile.SubPath, typeof(TextAsset)) as TextAsset;

            //ファイルが存在しない場合のエラー処理
            if (txt == null || string.IsNullOrEmpty(txt.text))
            {
                PeltaNia.Error.LoadFailure(sEFile.SubPath);
                return false;
            }

            //call系のタグの場合は現在再生中のスクリプト情報を1段追加して次のシナリオか特定ラベルに移る
            //callの場合は今再生しているところまで一段プッシュ、callEndでポップして再開する(予約)
            //一般的なゲームの感覚だと呼ばれた側が␣シナリオを再生しているが、
            //内部では呼んだ側が(階層が深くなるだけで)再生していると思っておけば問題ない。
            //メソッドの呼び出しと同じと思えばいい。
            if (isCall)
            {
                Core.Infomation.ScriptInfo.UnshiftScriptNest();
            }

            //スクリプトの名前を取得する
            Core.Infomation.ScriptInfo.Name = sEFile.Name;
            //ロードしたスクリプトのソース情報(ファイルパス)を取得
            Core.Infomation.ScriptInfo.Source = sEFile.SubPath;

            //パースしたスクリプトのasstを生成

            Lexer lexer = new Lexer(PreProcess.Parse(txt.text), sEFile.SubPath);

            Parser parser = new Parser(lexer);

            //ScriptInfoに抽象構文木情報をセットする
            Core.Infomation.ScriptInfo.Root = parser.ParseProgram(Core.ScriptMethod, Core.KagTagMethods);

            //もしパース中にエラーを起こしたらエラー出力，falseを返す
            if (parser.Errors.Count > 0)
            {
                foreach (string err in parser.Errors)
                {
                    PeltaNia.Error.ScriptError(err);
                }
                return false;
            }

            // Runs only after a clean parse, and passes the lexer's Line value as it stands once
            // ParseProgram has finished.
            PeltaNia.EngineControler.CheckReadFlag(sEFile.SubPath, lexer.Line);

            //ロードした場合のスタック設定をR
            RefreshStack(label, index);
            return true;
        }

        /// <summary>
        /// スタックの内容をログに出力するメソッド（デバッグ用）
        /// </summary>
        public void WriteStack()
        {
            // Builds one string with a numbered header for each nest level of StatementStack,
            // followed by each stacked statement's ToCode(), and then logs it in a single call.
            string st = "";
            st += "―――――――――スタックの内容チェック―――――――――――――\n";

            int i = 0;
            foreach (var stack in Core.Infomation.ScriptInfo.StatementStack)
            {
                st += "nest----------------:" + i + "\n";
                foreach (var stat in stack)
                {
                    st += "■" + stat.ToCode() + "\n";
                }
                i++;
            }
            Debug.Log(st);
        }

        /// <summary>
        /// (スクリプトのロード時等に)スタックしているBelsaVan.Ast.Statementsを初期化するメソッド
        /// </summary>
        /// <param name="label"></param>
        /// <param name="index"></param>
        public void RefreshStack(string label = null, int index = 0)
        {
            // A label overrides index, and the label's Position becomes the new Index. An unknown
            // label leaves both Index and StatementStack untouched; for example, a goto to a
            // misspelled label simply lets Execution carry on with the next statement.
            if (label != null)
            {
                if (Core.Infomation.ScriptInfo.Root.Labels.ContainsKey(label))
                {
                    Core.Infomation.ScriptInfo.Index = Core.Infomation.ScriptInfo.Root.Labels[label].Position;
                }
                else
                {
                	//指定されたラベルが見つからない場合は何もしない
                    return;
                }
            }
            else
            {
                Core.Infomation.ScriptInfo.Index = index;
            }

            //スタックを適切に積む
            AutoAddStack();
        }

        /// <summary>
        /// (スクリプトのロード時等に)スタックのStatementsを特定位置から積むメソッド
        /// </summary>
        public void AutoAddStack()
        {
            //スタックを初期化
            Core.Infomation.ScriptInfo.StatementStack = new List<List<IStatement>>();
            //現在のスクリプトインデックスの情報を取得する
            int start = Core.Infomation.ScriptInfo.Index;
            //スクリプトの行数を取得（配列範囲外参照エラー防止）
            int lineCount = Core.Infomation.ScriptInfo.Root.Statements.Count;

            //スタックを積む範囲指定
            int max = start + 5 <= lineCount ? start + 5 : lineCount;

            //測定開始地点から5行スタックする
            for (int i = start; i < max; i++)
            {
                // If Index is already past the end, max is below start and nothing is stacked.
                Core.AddStatement(Core.Infomation.ScriptInfo.Root.Statements[i]);
            }
        }

        /// <summary>
        /// 式の解釈を開始するメソッド　基本的にスクリプトロード後に使用
        /// </summary>
        /// <returns>解釈コードが行う処理（返り値）　返り値を確認後、次に実行すべき処理を分岐できる</returns>
        public IObject Execution()
        {
            IObject result = null;

            //スクリプトがロードされていない状態では処理しない
            if (Core.Infomation.ScriptInfo == null) return null;

            // Handles one statement per pass until a result ends the run. Ordinary results, such
            // as the True from a label or the null from a let, are discarded and the loop goes on.
            while (true)
            {
                //ステートメントを取得
                result = null;
                IStatement statement = Core.GetStatement();

                //処理するスクリプトが選択肢分岐中でない場合現在実行中のステートメントの記録を更新する（控えめにやりたい・・・）
                if (Core.Infomation.ScriptInfo.Nest==0)
                {
                    //スクリプトの一部を解釈したら次に進む
                    Core.Infomation.ScriptInfo.Index++;
                    // Index is advanced and the window rebuilt before evaluation, so a block
                    // pushed or a goto made by this statement lands on the fresh stack instead of
                    // being wiped by a rebuild. For example, Index 3 in a ten-statement script
                    // becomes 4, and the stack then holds statements 4 to 8. Inside nested blocks
                    // no rebuild happens, so the nested levels are kept.
                    AutoAddStack();
                }

                Token token = statement.Token;
                // Shows the file name with a .ks extension and the line; for example, Source
                // "scenario/first" is shown as "first.ks".
                var name = System.IO.Path.GetFileName(token.Source + ".ks");
                Core.DebugWindow.text = name + "\t" +token.Line;
                // Top-level statements evaluate against the script-wide environment on ScriptInfo;
                // only function calls build enclosed environments.
                result = Eval(statement, Core.Infomation.ScriptInfo.Enviroment);

                //returnの場合はそのまま返り値を返す
                if (result is ReturnValue returnValue)
                {
                    // Unwraps a top-level return, so the caller of Execution receives the plain
                    // value.
                    return returnValue.Value;
                }
                //goto タグの処理
                if (result is GotoObject gotoObject)
                {
                    UnityEngine.Debug.Log("Gotoを行った:" + gotoObject.Target);
                    // Passing only a target resets Index to that label's Position and rebuilds the
                    // stack; continue skips the remaining result checks.
                    RefreshStack(gotoObject.Target);
                    continue;
                }
                //カスタムタグが返ってきた場合はそれぞれの処理をさせるためにスクリプト解釈を中断
                if (result is KagObject kagObject)
                {
                    // Only an inactive KagObject stops the loop, and it then becomes the value of
                    // the final return. An active one is discarded like any ordinary result.
                    if (!kagObject.IsActive) break;
                }
                if (result is ErrorObject)
                {
                    //複数行返されるエラーは別で処理されるので解釈を止めるためにreturn
                    return result;
                }
                if (result is Eof)
                {
                    //EofStatementは評価しない
                    return result;
                }
            }
            // Reached only through the break for an inactive KagObject.
            return result;
        }


        /// <summary>
        /// 解釈を行うメソッド
        /// </summary>
        /// <param name="node">解釈させる命令式(ツリー根元)</param>
        /// <param name="enviroment">現在のシステムの環境情報を保存するクラス</param>
        /// <returns>解釈コードが行う処理（返り値）　返り値を確認後、次に実行すべき処理を分岐できる</returns>
        public IObject Eval(INode node, Enviroment enviroment)
        {
            // Overwritten at every node visited. Once the operands of a division are evaluated, it
            // holds the last node visited inside the right operand, and the divide-by-zero message
            // uses that node's Source and Line.
            CurrentToken = node.Token;
            IObject result = null;
            // Dispatches on the runtime node type. A node type with no case falls through to the
            // null return at the end, and so does a let statement after it has set its variable.
            switch (node)
            {
                //スクリプト(ツリー)の終端時の処理
                case EofStatement e:
                    return new Eof();
                //ラベル
                case LabelStatement l:
                    // Labels matter only as jump targets found through Root.Labels, so evaluating
                    // one just yields True.
                    return ToBooleanObject(true);
                //定義式
                case ExpressionStatement e:
                    return Eval(e.Expression, enviroment);
                //スクリプトのブロック(入れ子になるやつ)
                case BlockStatement e:
                    return EvalBlockStatement(e, enviroment);
                //returnステートメント
                case ReturnStatement e:
                    result = Eval(e.ReturnValue, enviroment);
                    if (IsError(result))
                    {
                        return result;
                    }
                    // Errors pass up unwrapped. Any other value is wrapped in ReturnValue so that
                    // Execution, or UnwrapReturnValue in ApplyFunction, can tell a return from an
                    // ordinary result.
                    return new ReturnValue(result);
                //変数定義、宣言
                case LetStatement e:
                    // Without an initializer the name is still defined, holding C# null rather
                    // than the Null object, so a later assignment can find it.
                    if (e.Value != null)
                    {
                        IObject value = Eval(e.Value, enviroment);
                        if (IsError(value)) return value;
                        enviroment.Set(e.Name.Value, value);
                    }else{
                        enviroment.Set(e.Name.Value, null);
                    }

                    break;
                //カスタムタグ
                case KagTagStatement e:
                    // Each pair is wrapped as a KagParam and flattened back into a dictionary by
                    // KagTags.ArgConvert, whose Dictionary.Add throws if a key repeats.
                    List<IObject> parameters = new List<IObject>();
                    foreach (KeyValuePair<string, string> p in e.Paramaters)
                    {

                        KagParam param = new KagParam();
                        param.Key = p.Key;
                        param.Value = p.Value;

                        parameters.Add(param);
                    }
                    // The tag name is checked against PeltaNia.KagTagMethods but invoked on
                    // the Kag instance, so a method must exist on both and take
                    // (Dictionary<string,string>, KagTagStatement) returning IObject.
                    if (typeof(PeltaNia.KagTagMethods).GetMethod(e.Name) == null)
                    {
                        UnityEngine.Debug.Log(CurrentToken.Literal);
                        PeltaNia.Error.OutOfIndex("KagTags", e.Name);
                        // An unknown tag is reported and yields null, which Execution treats as an
                        // ordinary result before moving on to the next statement.
                        return null;
                    }
                    //KAGタグのMethodInfoからデリゲート生成、メソッド呼び出し
                    return ((System.Func<Dictionary<string, string>, KagTagStatement,IObject>)System.Delegate.CreateDelegate(typeof(System.Func<Dictionary<string, string>,KagTagStatement, IObject>), Kag, Kag.GetType().GetMethod(e.Name))).Invoke(KagTags.ArgConvert(parameters),e);


                //代入式
                case AssignExpression e:
                    // The value is evaluated before the name is checked. Only a name that Get
                    // already resolves can be assigned, so a new name must first come from let.
                    IObject assigned = Eval(e.Value, enviroment);
                    if (IsError(assigned)) return assigned;
                    if (!enviroment.Get(e.Name.TokenLiteral()).ok){
                        Token t = e.Name.Token;
                        return new ErrorObject($"[{t.Source}][line:{t.Line}]代入する識別子が見つかりません。: {e.Name.TokenLiteral()}");
                    }
                    enviroment.Set(e.Name.Value, assigned);

                    return assigned;

                //パラメーターに記号をつけて代入する式(プレフィックス式)
                case PrefixExpression e:
                    IObject right = Eval(e.Right, enviroment);
                    if (IsError(right))
                    {
                        return right;
                    }
                    return EvalPrefixExpression(e.Operator, right, enviroment, e.Token);

                //計算式
                case InfixExpression e:
                    // The left operand is evaluated first and each side returns early on error, so
                    // an error on the left hides any error on the right.
                    IObject left = Eval(e.Left, enviroment);
                    if (IsError(left))
                    {
                        return left;
                    }
                    IObject right2 = Eval(e.Right, enviroment);
                    if (IsError(right2))
                    {
                        return right2;
                    }
                    return EvalInfixExpression(e.Operator, left, right2, enviroment, e.Token);

                //stage のifとは違う文法のif if(条件){...}else{...}
                case IfExpression e:
                    // A taken branch is pushed to Core as a new nest level by EvalBlockStatement,
                    // and its statements run later through Execution. The if itself yields True,
                    // Null when no branch matches, or a condition error.
                    result = EvalIfExpression(e, enviroment);
                    if (result is BlockStatement)
                    {
                        //ifの場合はその文の（今は参照を借りてるだけ）をスタックに積む
                        Core.AddStatement(((BlockStatement)result).Statements);
                    }
                    return result;
                //整数
                case IntegerLiteral e:
                    return new IntegerObject(e.Value);
                //文字列
                case StringLiteral e:
                    return new StringObject(e.Value);
                //フラグ(TRUE or FALSE)
                case BooleanLiteral e:
                    // Maps the value to the shared True and False instances, so later reference
                    // comparisons work.
                    return ToBooleanObject(e.Value);
                //識別子(変数呼び出し Identを名前変えた)
                case Identifier e:
                    return EvalIdentifier(e, enviroment, e.Token);
                //組み込み関数の呼び出し部分
                case BuiltinCallExpression e:
                    // Arguments are evaluated left to right. EvalExpressions returns a one-element
                    // list holding the first error, so checking the first element catches any
                    // argument error. With zero arguments FirstOrDefault gives null, which IsError
                    // treats as no error.
                    List<IObject> args = EvalExpressions(e.Arguments, enviroment);
                    if (IsError(args.FirstOrDefault()))
                    {
                        return args.First();
                    }

                    // The builtin is found by reflection: the function token's literal is looked
                    // up as a method name on the Builtins instance's type. That method must take
                    // (List<IObject>, Token) and return IObject.
                    return ((System.Func<List<IObject>, Token, IObject>)System.Delegate.CreateDelegate(typeof(System.Func<List<IObject>, Token, IObject>), BuiltinFunctions, BuiltinFunctions.GetType().GetMethod(e.Function.TokenLiteral()))).Invoke(args, e.Token);
                //関数の定義
                case FunctionLiteral e:
                    // A function value captures the environment where it is defined, and
                    // ExtendEnviroment later encloses that environment for each call.
                    return new FunctionObject() { Parameters = e.Parameters, Body = e.Body, Enviroment = enviroment };
                //関数の呼び出し部分
                case CallExpression e:
                    // The callee expression is evaluated before its arguments; ApplyFunction
                    // rejects anything that is not a FunctionObject.
                    IObject function = Eval(e.Function, enviroment);
                    if (IsError(function)) return function;
                    List<IObject> callArgs = EvalExpressions(e.Arguments, enviroment);
                    if (IsError(callArgs.FirstOrDefault())) return callArgs.First();
                    return ApplyFunction(function, callArgs, e.Token);

            }
            return null;
        }

        //引数がFunctionObjectだったらFunctionを呼ぶ　そうじゃなかったらエラー
        public IObject ApplyFunction(IObject obj, List<IObject> args, Token token)
        {

            FunctionObject func = obj as FunctionObject;
            //関数ではなかった場合エラー出力とNull
            if (func == null)
            {
                return new ErrorObject($"[{token.Source}][line:{token.Line}]function ではありません。: {obj?.GetType()}");
            }
            Enviroment extendedEnv = ExtendEnviroment(func, args);
            // EvalBlockStatement pushes the body's statements to Core and returns True.
            // UnwrapReturnValue then passes any non-ReturnValue through unchanged.
            IObject evaluatedBody = EvalBlockStatement(func.Body, extendedEnv);
            //returnだった場合はその値を取ってくる。
            return UnwrapReturnValue(evaluatedBody);
        }

        //関数の変数空間と引数を返すメソッド Funcstionの
        public Enviroment ExtendEnviroment(FunctionObject fn, List<IObject> args)
        {
            // Parameters bind by position, so args[i] goes to the i-th parameter name. Fewer
            // arguments than parameters throws ArgumentOutOfRangeException from args[i], and extra
            // arguments are ignored.
            Enviroment enclosedEnv = Enviroment.CreateNewEnclosedEnviroment(fn.Enviroment);
            //引数の初期設定
            for (int i = 0; i < fn.Parameters.Count; i++)
            {
                enclosedEnv.Set(fn.Parameters[i].Value, args[i]);
            }
            return enclosedEnv;
        }

        //ブロック文の中にあるreturn文を解析するメソッド
        public IObject UnwrapReturnValue(IObject obj)
        {
            // Strips one ReturnValue layer; every other object, including errors and null, passes
            // through as it is.
            if (obj is ReturnValue returnValue)
            {
                return returnValue.Value;
            }
            return obj;
        }

        public List<IObject> EvalExpressions(List<IExpression> arguments, Enviroment enviroment)
        {
            List<IObject> result = new List<IObject>();

            // Stops at the first error and returns a list holding only that error, discarding
            // earlier results. For example, arguments (1, undefinedName, 3) yield a single
            // ErrorObject, and 3 is never evaluated.
            foreach (IExpression expression in arguments)
            {
                IObject evaluated = Eval(expression, enviroment);
                //エラーが起きた時はすぐ戻す
                if (IsError(evaluated))
                {
                    List<IObject> error = new List<IObject>();
                    error.Add(evaluated);
                    return error;
                }
                result.Add(evaluated);
            }
            return result;
        }

        /// <summary>
        /// {  }ブロック内の式の解析を行うメソッド
        /// </summary>
        /// <param name="blockStatement"></param>
        /// <param name="enviroment"></param>
        /// <returns></returns>
        public IObject EvalBlockStatement(BlockStatement blockStatement, Enviroment enviroment)
        {
            //ブロック文を展開する場合はひとつ下の階層に降りる
            Core.UpNest(blockStatement.Statements);
            // The block's statements are not evaluated here; UpNest hands them to Core, and
            // Execution fetches them on later passes. Returning True keeps the result clear of
            // Execution's stop checks.
            return ToBooleanObject(true);
        }

        //プレフィスの記号を見てどのメソッドを使って解釈するのかを返すメソッド
        public IObject EvalPrefixExpression(string op, IObject right, Enviroment enviroment, Token token)
        {
            // Only ! and - are prefix operators; any other operator yields an ErrorObject naming
            // the operator and the operand's type.
            switch (op)
            {
                case "!":
                    return EvalBangOperator(right, enviroment);
                case "-":
                    return EvalMinusPrefixOperatorExpression(right, enviroment, token);
                default:
                    return new ErrorObject($"[{token.Source}][line:{token.Line}]未知の演算子: {op}{right.Type()}");
            }
        }

        //トゥルーとかフォルスとかを!で返して解釈するメソッド　なんか返却値多いね
        public IObject EvalBangOperator(IObject right, Enviroment enviroment)
        {
            // Compares by reference with the shared instances: !True is False, !False and !Null
            // are True, and anything else, such as integer 0, a string or C# null, gives False.
            if (right == this.True)
            {
                return this.False;
            }
            else if (right == this.False)
            {
                return this.True;
            }
            else if (right == this.Null)
            {
                return this.True;
            }
            return this.False;
        }

        public IObject EvalMinusPrefixOperatorExpression(IObject right, Enviroment enviroment, Token token)
        {
            // Only integers can be negated, and a null operand reaches the error through the
            // null-conditional. For example, -(3) gives IntegerObject(-3).
            if (right?.Type() != ObjectType.INTEGER_OBJ)
            {
                return new ErrorObject($"[{token.Source}][line:{token.Line}]未知の演算子: -{right?.Type()}");
            }
            int value = (right as IntegerObject).Value;
            return new IntegerObject(-value);
        }

        //計算式の計算を行うメソッド
        public IObject EvalInfixExpression(string op, IObject left, IObject right, Enviroment enviroment, Token token)
        {
            // String handling comes first, so if either side is a string, the other side takes
            // part through its Inspect text.
            if (left is StringObject || right is StringObject)
            {
                //文字列だった場合の処理
                return EvalStringInfixExpression(op, left, right, enviroment, token);
            }
            if (left is IntegerObject && right is IntegerObject)
            {
                //整数の演算をする場合
                return EvalIntegerInfixExpression(op, (IntegerObject)left, (IntegerObject)right, enviroment);
            }
            // Remaining mixes, such as booleans or Null, are compared only by reference. Because
            // booleans are shared singletons, true == true is True, while two separately built
            // objects of other types are unequal.
            switch (op)
            {
                case "==":
                    //trueかfalseを返す
                    return ToBooleanObject(left == right);
                case "!=":
                    return ToBooleanObject(left != right);
            }
            // Any other operator is an error. Differing types give a type mismatch, as in true +
            // 1; matching types give an unknown operator, as in true + false.
            if (left?.Type() != right?.Type())
            {
                return new ErrorObject($"[{token.Source}][line:{token.Line}]型のミスマッチ: {left?.Type()} {op} {right?.Type()}");
            }
            return new ErrorObject($"[{token.Source}][line:{token.Line}]未知の演算子: {left?.Type()} {op} {right?.Type()}");
        }

        //stringを足すときはこちらに入る
        public IObject EvalStringInfixExpression(string op, IObject left, IObject right, Enviroment enviroment, Token token)
        {
            // Both sides are rebuilt from their Inspect text, so a non-string side takes part in
            // its printed form.
            StringObject leftString = new StringObject(left?.Inspect());
            StringObject rightString = new StringObject(right?.Inspect());

            switch (op)
            {
                case "==":
                    return ToBooleanObject(leftString.Value == rightString.Value);
                case "!=":
                    return ToBooleanObject(leftString.Value != rightString.Value);
                case "+":
                    return new StringObject(leftString.Value + rightString.Value);
                default:
                    return new ErrorObject($"[{token.Source}][line:{token.Line}]文字列演算は+以外使用できません: {op}");
            }
        }

        public IObject EvalIntegerInfixExpression(string op, IntegerObject left, IntegerObject right, Enviroment enviroment)
        {
            int leftValue = left.Value;
            int rightValue = right.Value;

            switch (op)
            {
                case "+":
                    return new IntegerObject(leftValue + rightValue);
                case "-":
                    return new IntegerObject(leftValue - rightValue);
                case "*":
                    return new IntegerObject(leftValue * rightValue);
                case "/":
                    // Integer division truncates toward zero, 7 / 2 gives 3; a zero divisor gives an
                    // ErrorObject. Arithmetic wraps on overflow.
                    if (rightValue == 0)
                    {
                        return new ErrorObject($"[{CurrentToken.Source}][line:{CurrentToken.Line}]0で割ることはできません: {leftValue} / {rightValue}");
                    }
                    return new IntegerObject(leftValue / rightValue);
                case "<":
                    return ToBooleanObject(leftValue < rightValue);
                case ">":
                    return ToBooleanObject(leftValue > rightValue);
                case "==":
                    return ToBooleanObject(leftValue == rightValue);
                case "!=":
                    return ToBooleanObject(leftValue != rightValue);
                default:
                    // An operator not listed here yields the Null object rather than an
                    // ErrorObject.
                    return this.Null;
            }
        }

        //C#のboolを真理値オブジェクトにして返す
        public BooleanObject ToBooleanObject(bool value)
        {
            return value ? this.True : this.False;
        }

        /// <summary>
        /// if文のステートメントを解析して結果を返すメソッド
        /// </summary>
        /// <param name="ifExpression"></param>
        /// <param name="enviroment"></param>
        /// <returns></returns>
        public IObject EvalIfExpression(IfExpression ifExpression, Enviroment enviroment)
        {
            // Branches are tried in order: the if, then each else-if in the order ElseIf
            // enumerates, then the else. The first truthy condition's block is pushed, and later
            // conditions are never evaluated. An error in any evaluated condition is returned at
            // once.
            IObject condition = Eval(ifExpression.Condition, enviroment);
            if (IsError(condition)) return condition;
            if (IsTruthly(condition))
            {
                return EvalBlockStatement(ifExpression.Consequence, enviroment);
            }
            //ここからelse ifの条件式の文を評価し返す
            foreach (KeyValuePair<IExpression, BlockStatement> elseif in ifExpression.ElseIf)
            {
                IObject elifNode = Eval(elseif.Key, enviroment);
                if (IsError(elifNode)) return elifNode;
                if (IsTruthly(elifNode))
                {
                    return EvalBlockStatement(elseif.Value, enviroment);
                }
            }
            if (ifExpression.Alternative != null)
            {
                return EvalBlockStatement(ifExpression.Alternative, enviroment);
            }
            return this.Null;
        }

        //識別子(変数とか)を呼び出した処理部分
        public IObject EvalIdentifier(Identifier identifier, Enviroment enviroment, Token token)
        {
            // A name set by let without an initializer is found, and its value comes back as C#
            // null.
            var (value, success) = enviroment.Get(identifier.Value);
            if (success) return value;
            return new ErrorObject($"[{token.Source}][line:{token.Line}]識別子が見つかりません。: {identifier.Value}");
        }

        //NullとかTrue、Falseを真理値に変換
        public bool IsTruthly(IObject obj)
        {
            // 真理値が返ってきたらその値を返す　そうじゃなかったらNull以外はTrue
            if (obj == this.True)
            {
                return true;
            }
            else if (obj == this.False)
            {
                return false;
            }
            else if (obj == this.Null)
            {
                return false;
            }
            // Everything other than the False and Null instances counts as true, including integer
            // 0 and an empty string.
            return true;
        }

        /// <summary>
        /// オブジェクトの型がERROR_OBJならTrueを返すメソッド
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public bool IsError(IObject obj)
        {
            // A null object counts as no error.
            return obj == null ? false : obj.Type() == ObjectType.ERROR_OBJ;
        }
    }
}
