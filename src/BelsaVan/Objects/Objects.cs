/*
 * Values that evaluation produces. Each reports its kind through Type() and a display string
 * through Inspect(). Besides plain data (integers, strings, null, functions), several types carry
 * control information: a returned value, an error message, a goto target, a tag's active or
 * waiting state, and the end of the script.
 */
using System.Collections.Generic;
using System.Linq;
using BelsaVan.Ast.Expressions;
using BelsaVan.Ast.Statements;

namespace BelsaVan.Objects
{
  // 評価結果の型
  public enum ObjectType
  {
    BOOLEAN,
    INTEGER_OBJ,
    STRING_OBJ,
    NULL_OBJ,
    RETURN_VALUE_OBJ,
    ERROR_OBJ,
    FUNCTION_OBJ,
    GOTO_OBJ,
    KAG_OBJ,
    KAG_PARAM_OBJ,
    EOF_OBJ
  }

  // 評価結果
  public interface IObject
  {
    // 値を返す
    string Inspect();
    // タイプを返す
    ObjectType Type();
  }

  public class IntegerObject : IObject
  {
    public int Value { get; set; }
    public IntegerObject(int value)
    {
      this.Value = value;
    }
    public string Inspect() => Value.ToString();
    public ObjectType Type() => ObjectType.INTEGER_OBJ;
  }

  public class StringObject : IObject
  {
    public string Value { get; set; }
    public StringObject(string value)
    {
      this.Value = value;
    }
    public string Inspect() => Value;
    public ObjectType Type() => ObjectType.STRING_OBJ;
  }

  public class NullObject : IObject
  {
    /// <summary>
    /// Holds no state, so every instance inspects as "null".
    /// </summary>
    public string Inspect() => "null";
    public ObjectType Type() => ObjectType.NULL_OBJ;
  }

  // returnで返された値
  public class ReturnValue : IObject
  {
    public IObject Value { get; set; }
    public ReturnValue(IObject value)
    {
      this.Value = value;
    }
    /// <summary>
    /// A null Value inspects as null rather than "null".
    /// </summary>
    public string Inspect() => Value?.Inspect();
    public ObjectType Type() => ObjectType.RETURN_VALUE_OBJ;
  }

  // エラー Inspectでメッセージを返す
  public class ErrorObject : IObject
  {
    public string Message { get; set; }
    public ErrorObject(string message)
    {
      this.Message = message;
    }
    public string Inspect() => Message;
    public ObjectType Type() => ObjectType.ERROR_OBJ;
  }

  // 関数 定義された環境を持つ
  public class FunctionObject : IObject
  {
    public List<Identifier> Parameters { get; set; }
    public BlockStatement Body { get; set; }
    public Enviroment Enviroment { get; set; }
    /// <summary>
    /// Parameter names come from the identifiers' Value, so parameters a and b with a body print as
    /// "fn(a, b) { ... }".
    /// </summary>
    public string Inspect() => $"fn({string.Join(", ", Parameters.Select(p => p.Value))}) {Body.ToCode()}";
    public ObjectType Type() => ObjectType.FUNCTION_OBJ;
  }

  // gotoタグの飛び先 Targetはラベル名
  public class GotoObject : IObject
  {
    public string Target { get; set; }
    public string Inspect() => Target;
    public ObjectType Type() => ObjectType.GOTO_OBJ;
  }

  // KAGタグの結果 IsActiveでなければスクリプトを中断する
  public class KagObject : IObject
  {
    public bool IsActive { get; set; }
    /// <summary>
    /// Inspects as "active" or "wait", following IsActive.
    /// </summary>
    public string Inspect() => IsActive ? "active" : "wait";
    public ObjectType Type() => ObjectType.KAG_OBJ;
  }

  // KAGタグのパラメータ
  public class KagParam : IObject
  {
    public string Key { get; set; }
    public string Value { get; set; }
    /// <summary>
    /// A Key of "storage" and a Value of "bg1" inspect as "storage=bg1".
    /// </summary>
    public string Inspect() => Key + "=" + Value;
    public ObjectType Type() => ObjectType.KAG_PARAM_OBJ;
  }

  // スクリプトの終わり
  public class Eof : IObject
  {
    public string Inspect() => "<EOF>";
    public ObjectType Type() => ObjectType.EOF_OBJ;
  }
}
