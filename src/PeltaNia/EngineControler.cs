/*
 * Unity component that drives the script engine. Start builds a Core and an Evaluator, loads the
 * first script and runs it. Update runs it again on each left-button click. The Evaluator field is
 * set only after a successful load, so Update does nothing when loading failed. Flags, system
 * values and read marks are static, so they are shared by every instance for the life of the
 * process.
 */
using System.Collections.Generic;
using BelsaVan.Evaluating;
using BelsaVan.Lexing;
using BelsaVan.Objects;
using UnityEngine;
using UnityEngine.UI;

namespace PeltaNia
{
    /// <summary>
    /// シーンが持つエンジンの起点 フラグやシステム変数はゲーム全体で持つ
    /// </summary>
    public class EngineControler : MonoBehaviour
    {
        //評価中のトークン
        public static Token CurrentToken { get; set; }
        //エンジンのカメラ 未設定の間はCamera.main
        public static EngineCamera EngineCamera { get; set; }
        //プレイヤーが設定するスキップモード
        public static bool SkipMode { get; set; }

        static Dictionary<string, IObject> Flags = new Dictionary<string, IObject>();
        static Dictionary<string, IObject> SystemValues = new Dictionary<string, IObject>();
        //スクリプトごとの行の既読
        static Dictionary<string, bool[]> ReadFlags = new Dictionary<string, bool[]>();

        public Text DebugWindow;
        public Text MessageWindow;
        public string FirstScript = "first";

        private Evaluator Evaluator;

        public static (IObject, bool) GetFlag(string name)
        {
            // Returns the value and whether the key exists, so a missing name, (null, false), can
            // be told apart from a stored null, (null, true).
            return (Flags.GetValueOrDefault(name), Flags.ContainsKey(name));
        }

        public static void SetFlag(string name, IObject value)
        {
            // Setting an existing name replaces its value.
            Flags[name] = value;
        }

        public static (IObject, bool) GetSystemValue(string name)
        {
            return (SystemValues.GetValueOrDefault(name), SystemValues.ContainsKey(name));
        }

        public static void SetSystemValue(string name, IObject value)
        {
            SystemValues[name] = value;
        }

        /// <summary>
        /// スクリプトの既読を1行ずつ用意する 行数が変わっていたら作り直す
        /// </summary>
        public static void CheckReadFlag(string source, int lineCount)
        {
            // Marks are kept while the line count stays the same. A changed count replaces the
            // array and drops every read mark for that script. When the lookup fails, the || stops
            // before marks.Length is read.
            if (!ReadFlags.TryGetValue(source, out bool[] marks) || marks.Length != lineCount)
            {
                ReadFlags[source] = new bool[lineCount];
            }
        }

        public static bool IsSkip()
        {
            return SkipMode;
        }

        public void Start()
        {
            Core core = new Core(DebugWindow, MessageWindow);
            // The Evaluator gets the Core together with that Core's own builtins and tag handlers.
            Evaluator evaluator = new Evaluator(core, core.ScriptMethod, core.KagTagMethods);
            //ロードに失敗したスクリプトは実行しない
            if (evaluator.LoadScript(DirectoryInfo.GetSEInfo(FirstScript)))
            {
                Evaluator = evaluator;
                Run();
            }
        }

        public void Update()
        {
            //クリックで次へ進む
            if (Evaluator != null && Input.GetMouseButtonDown(0))
            {
                Run();
            }
        }

        private void Run()
        {
            IObject result = Evaluator.Execution();
            // Any result other than an error is ignored here.
            if (result is ErrorObject)
            {
                Error.ScriptError(result.Inspect());
            }
        }
    }

    public class EngineCamera
    {
        public Camera Camera { get; set; }
    }
}
