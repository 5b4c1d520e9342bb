/*
 * Game state for the running script, and its statement stack: a list of levels used as a stack,
 * where the last entry is the top level. AddStatement appends to the top level, UpNest pushes a
 * copy of a block's statements as a new level, and GetStatement drops finished upper levels and
 * then takes the first statement of the top level. GetStatement never removes level 0, so once
 * every level is empty it keeps returning an EofStatement until statements are added again. The
 * constructor hands this Core to KagTagMethods, which is how tag handlers reach the message
 * window.
 */
using System.Collections.Generic;
using BelsaVan.Ast;
using BelsaVan.Evaluating;
using BelsaVan.Objects;
using UnityEngine.UI;

namespace PeltaNia
{
    /// <summary>
    /// ゲームの状態管理を行うクラス
    /// </summary>
    public class Core
    {
        public Infomation Infomation { get; set; } = new Infomation();
        //スクリプトから呼び出し可能な組み込み関数
        public Builtins ScriptMethod { get; set; } = new Builtins();
        //KAGタグの処理
        public KagTagMethods KagTagMethods { get; set; }
        //実行中のファイルと行を表示する
        public Text DebugWindow { get; set; }
        //メッセージを表示する
        public Text MessageWindow { get; set; }

        public Core(Text debugWindow, Text messageWindow)
        {
            DebugWindow = debugWindow;
            MessageWindow = messageWindow;
            // This comes after the windows are set, and KagTagMethods keeps a reference to this
            // Core.
            KagTagMethods = new KagTagMethods(this);
        }

        /// <summary>
        /// 一番上の階層に文を積む
        /// </summary>
        public void AddStatement(IStatement statement)
        {
            TopLevel().Add(statement);
        }

        public void AddStatement(List<IStatement> statements)
        {
            TopLevel().AddRange(statements);
        }

        /// <summary>
        /// ブロックの文の写しを一段上の階層として積む 写しなので実行しても構文木は減らない
        /// </summary>
        public void UpNest(List<IStatement> statements)
        {
            //スタックが空でもブロックは入れ子として数える
            TopLevel();
            // On an empty stack, TopLevel has just added level 0, so this block becomes level 1,
            // the count is 2 and Nest is 1.
            Infomation.ScriptInfo.StatementStack.Add(new List<IStatement>(statements));
        }

        /// <summary>
        /// 終わった階層を降りてから一番上の階層の先頭の文を取り出す 何も無ければEofStatement
        /// </summary>
        public IStatement GetStatement()
        {
            List<List<IStatement>> stack = Infomation.ScriptInfo.StatementStack;
            // Count > 1 keeps level 0 even when it is empty. With levels [[s5], []], the empty top
            // is removed, s5 is returned, and [[]] is left.
            while (stack.Count > 1 && stack[stack.Count - 1].Count == 0)
            {
                stack.RemoveAt(stack.Count - 1);
            }
            if (stack.Count == 0 || stack[stack.Count - 1].Count == 0)
            {
                return new EofStatement();
            }
            IStatement statement = stack[stack.Count - 1][0];
            // Taking from the front shifts every remaining statement in that level down by one.
            stack[stack.Count - 1].RemoveAt(0);
            return statement;
        }

        // 一番上の階層 無ければ階層0を作る
        private List<IStatement> TopLevel()
        {
            List<List<IStatement>> stack = Infomation.ScriptInfo.StatementStack;
            if (stack.Count == 0)
            {
                stack.Add(new List<IStatement>());
            }
            return stack[stack.Count - 1];
        }
    }

    public class Infomation
    {
        public ScriptInfo ScriptInfo { get; set; } = new ScriptInfo();
    }

    /// <summary>
    /// 再生中のスクリプトの情報
    /// </summary>
    public class ScriptInfo
    {
        public string Name { get; set; }
        //ファイルパス
        public string Source { get; set; }
        public Root Root { get; set; } = new Root();
        //次に階層0に積む文の位置
        public int Index { get; set; }
        //階層0はIndexからのスクリプトの文、その上は実行中のブロックの残り
        public List<List<IStatement>> StatementStack { get; set; } = new List<List<IStatement>>();
        //階層0より上の階層の数
        public int Nest => StatementStack.Count > 1 ? StatementStack.Count - 1 : 0;
        public Enviroment Enviroment { get; set; } = new Enviroment();
        //callで呼んだ側のスクリプト 先頭が最後に呼んだ側
        public List<ScriptInfo> ScriptNest { get; set; } = new List<ScriptInfo>();

        /// <summary>
        /// 呼んだ側のスクリプトの位置を先頭に保存する
        /// </summary>
        public void UnshiftScriptNest()
        {
            // Root and StatementStack are shared references, not copies, so the saved entry sees
            // later changes to that same list unless StatementStack is replaced. Enviroment and
            // ScriptNest are not carried over, so the saved entry starts with fresh empty ones.
            ScriptNest.Insert(0, new ScriptInfo()
            {
                Name = Name,
                Source = Source,
                Root = Root,
                Index = Index,
                StatementStack = StatementStack
            });
        }
    }
}
