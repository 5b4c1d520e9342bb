/*
 * Wraps a bool as a runtime object that inspects as lowercase "true" or "false" and reports type
 * BOOLEAN.
 */
using System;

namespace BelsaVan.Objects
{
  public class BooleanObject : IObject
  {
    // Value
    public bool Value { get; set; }

    // コンストラクタ☆
    public BooleanObject(bool value)
    {
      this.Value = value;
    }

    // 値を返す
    public string Inspect()
    {
      return Value ? "true" : "false";
    }

    // タイプを返す
    public ObjectType Type()
    {
      return ObjectType.BOOLEAN;
    }
  }
}
