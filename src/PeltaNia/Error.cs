/*
 * Writes engine error messages through Debug.LogError, each from a fixed Japanese template;
 * OutOfIndex("Flags", "hp") logs "Flagsにhpは存在しません". KagSyntaxError reads the static CurrentToken,
 * so that token must be set before it is called.
 */
using BelsaVan.Lexing;
using UnityEngine;

namespace PeltaNia
{
    /// <summary>
    /// エラーメッセージの出力
    /// </summary>
    public static class Error
    {
        public static void LoadFailure(string path)
        {
            Debug.LogError("ファイルを読み込めません:" + path);
        }

        public static void ScriptError(string message)
        {
            Debug.LogError(message);
        }

        public static void OutOfIndex(string where, string key)
        {
            Debug.LogError($"{where}に{key}は存在しません");
        }

        public static void KagSyntaxError()
        {
            Token token = EngineControler.CurrentToken;
            Debug.LogError($"[{token.Source}][line:{token.Line}]KagTagの構文に間違いがあります:{token.Literal}");
        }

        public static void AlreadySameKey(string where, string key)
        {
            Debug.LogError($"{where}に{key}はすでに存在します");
        }
    }
}
