using System;
using System.IO;
using BelsaVan.Evaluating;
using BelsaVan.Objects;
using PeltaNia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine's state is static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PeltaNia.Tests
{
    /// <summary>
    /// Lays out a temporary Assets folder and joins Core and Evaluator as EngineControler.Start does.
    /// </summary>
    static class Scene
    {
        public static string Assets(params (string path, string text)[] files)
        {
            // A new GUID folder per call keeps each test's files apart from the others.
            string assets = Path.Combine(Path.GetTempPath(), "peltania-" + Guid.NewGuid().ToString("N"), "Assets");
            foreach ((string path, string text) in files)
            {
                string full = Path.Combine(assets, "Resources", path);
                Directory.CreateDirectory(Path.GetDirectoryName(full));
                File.WriteAllText(full, text);
            }
            Application.dataPath = assets;
            Application.isEditor = true;
            // Clearing the cached index makes the next lookup scan this new folder instead of
            // reusing an earlier test's files.
            PeltaNia.DirectoryInfo.Files = null;
            return assets;
        }

        /// <summary>
        /// The scene's EngineControler with both windows, before Start, over a first.ks of the scenario.
        /// </summary>
        public static EngineControler Engine(string scenario)
        {
            Assets(("Scenario/first.ks", scenario));
            EngineControler engine = new GameObject().AddComponent<EngineControler>();
            engine.DebugWindow = new GameObject().AddComponent<Text>();
            engine.MessageWindow = new GameObject().AddComponent<Text>();
            return engine;
        }

        public static Evaluator Load(string scenario, string label = null)
        {
            Assets(("Scenario/t.ks", scenario));
            Core core = new Core(new Text(), new Text());
            Evaluator evaluator = new Evaluator(core, core.ScriptMethod, core.KagTagMethods);
            // A failed load fails the test here, so callers always get an evaluator positioned at
            // the start or at the label.
            Assert.True(evaluator.LoadScript(PeltaNia.DirectoryInfo.GetSEInfo("t"), false, label));
            return evaluator;
        }

        public static IObject Run(string scenario, string label = null)
        {
            return Load(scenario, label).Execution();
        }

        public static string Flag(string name)
        {
            (IObject value, bool found) = EngineControler.GetFlag(name);
            // A flag that was never set maps to null, which the tests use to show a statement did
            // not run.
            return found ? value.Inspect() : null;
        }
    }
}
