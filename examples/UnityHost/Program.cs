// Does Unity's part for the engine, and no more: builds the scene's objects, calls Start, then
// makes one click per line read from standard input, printing the windows whenever they change.
using System;
using System.IO;
using PeltaNia;
using UnityEngine;
using UnityEngine.UI;

// 第1引数のAssetsフォルダ、無ければこのプロジェクトのサンプル
Application.dataPath = args.Length > 0 ? Path.GetFullPath(args[0]) : Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../Assets"));

GameObject scene = new GameObject();
EngineControler engine = scene.AddComponent<EngineControler>();
engine.DebugWindow = new GameObject().AddComponent<Text>();
engine.MessageWindow = new GameObject().AddComponent<Text>();

string shown = "";
engine.Start();
Show();
while (Console.ReadLine() != null)
{
    Time.time += 0.5f;
    Input.MouseButtonDown = 0;
    engine.Update();
    Input.MouseButtonDown = -1;
    Show();
}

void Show()
{
    if (engine.MessageWindow.text == shown) return;
    shown = engine.MessageWindow.text;
    Console.WriteLine("--- " + engine.DebugWindow.text);
    Console.WriteLine(shown);
}
