namespace BelsaVan.Evaluating
{
    /// <summary>
    /// スクリプトから名前で呼べる組み込み関数
    /// publicメソッド (List&lt;IObject&gt;, Token) -> IObject をParserとEvaluatorがリフレクションで探す
    /// </summary>
    public class Builtins
    {
    }
}
