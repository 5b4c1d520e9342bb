using System.Collections.Generic;

namespace BelsaVan.Objects
{
  public class Enviroment
  {
    public Dictionary<string, IObject> Store { get; set; } = new Dictionary<string, IObject>();
    public Enviroment Outer { get; set; } = null;

    public static Enviroment CreateNewEnclosedEnviroment(Enviroment outer)
    {
      Enviroment env = new Enviroment();
      env.Outer = outer;
      return env;
    }

    /// <summary>
    /// A name starting with "s." reads a system value with the prefix removed. Any other name reads
    /// a flag. The Store and Outer fields are not used here.
    /// </summary>
    public (IObject value, bool ok) Get(string name)
    {
      if(name.Length > 1 && name[0] == 's' && name[1] == '.')
      {
        return PeltaNia.EngineControler.GetSystemValue(DelHeader(name));
      }else{
        return PeltaNia.EngineControler.GetFlag(name);
      }
    }

    /// <summary>
    /// Set follows the same "s." routing as Get, and it returns the value it was given so that an
    /// assignment can be used as an expression.
    /// </summary>
    public IObject Set(string name, IObject value)
    {
      if(name.Length > 1 && name[0] == 's' && name[1] == '.')
      {
        PeltaNia.EngineControler.SetSystemValue(DelHeader(name),value);
      }else{
        PeltaNia.EngineControler.SetFlag(name, value);
      }
      
      // 呼吸するように値を返す
      return value;
    }

    /// <summary>
    /// It strips the first two characters when the second is a dot. For example, "s.vol" gives
    /// "vol".
    /// </summary>
    private string DelHeader(string name)
    {
      if(name.Length < 3)return name;

      if(name[1] == '.')
      {
        return name.Substring(2,name.Length-2);
      }else{
        return name.Replace(".","");
      }
    }

  }
}
