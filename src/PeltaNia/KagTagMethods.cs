/*
 * Tag handlers. Each public method takes the tag's parameters and its node and returns an IObject.
 */
using System.Collections.Generic;
using BelsaVan.Ast.Statements;
using BelsaVan.Evaluating;
using BelsaVan.Objects;

namespace PeltaNia
{
    /// <summary>
    /// KAGタグの処理 メソッド名がタグ名になる
    /// </summary>
    public class KagTagMethods : KagTags
    {
        private Core Core;

        public KagTagMethods(Core core)
        {
            Core = core;
        }

        /// <summary>
        /// メッセージを表示してクリックを待つ [r]は改行、話者があれば前の行に出す
        /// </summary>
        public IObject SetMessage(Dictionary<string, string> param, KagTagStatement tag)
        {
            // The indexer throws KeyNotFoundException when "message" is missing. With message
            // "a[r]b" and speaker "A", the window shows "A\na\nb".
            string message = param["message"].Replace("[r]", "\n");
            if (param.TryGetValue("speaker", out string speaker))
            {
                message = speaker + "\n" + message;
            }
            Core.MessageWindow.text = message;
            return new KagObject() { IsActive = false };
        }

        /// <summary>
        /// targetのラベルへ飛ぶ
        /// </summary>
        public IObject @goto(Dictionary<string, string> param, KagTagStatement tag)
        {
            // The @ prefix lets the C# keyword goto be used as the method name. A missing "target"
            // throws KeyNotFoundException.
            return new GotoObject() { Target = param["target"] };
        }
    }
}
