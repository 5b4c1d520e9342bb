using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace PeltaNia.Tests
{
    public class PeltaNiaTests
    {
        /// <summary>
        /// Index is set to the last key, so Progress blends from the key before it toward that
        /// final key.
        /// </summary>
        static AnimKeyframes<T> Keys<T>(float progress, params T[] values)
        {
            AnimKeyframes<T> anim = new AnimKeyframes<T>() { Index = values.Length - 1, Progress = progress };
            foreach (T value in values)
            {
                anim.Keys.Add(new AnimKey<T>() { Value = value });
            }
            return anim;
        }

        [Fact]
        public void EditorScansResourcesAndGameReadsTheSavedIndex()
        {
            string assets = Scene.Assets(("first.ks", "a"), ("Scenario/a.ks", "a"), ("Image/bg.png", ""), ("Image/bg.png.meta", ""),
                ("Image/chara.iset.txt", ""), ("Sound/se.ogg", ""), ("Other/y.zzz", ""));
            // Names are looked up without extension. A file at the Resources root keeps its bare
            // name as SubPath, and a FileType narrows the search to one kind.
            Assert.Equal("first", DirectoryInfo.GetSEInfo("first").SubPath);
            Assert.Equal("Scenario/a", DirectoryInfo.GetSEInfo("a", FileType.TEXT).SubPath);
            Assert.Equal("Image/bg", DirectoryInfo.GetSEInfo("bg", FileType.IMAGE).SubPath);
            // The index holds "bg" without ".png", so the full file name is not found. The ".meta"
            // companion is ignored.
            Assert.False(DirectoryInfo.IsFile("bg.png"));
            Assert.True(DirectoryInfo.IsFile("chara.iset", FileType.IMAGE_SET));
            Assert.True(DirectoryInfo.IsFile("se", FileType.AUDIO));
            Assert.True(DirectoryInfo.IsFile("y", FileType.ILLEGAL));
            // The editor scan saves its index to Setting/Storage.txt under Resources, which the
            // non-editor path below reads.
            Assert.True(File.Exists(assets + "/Resources/Setting/Storage.txt"));

            // With isEditor off and the cached Files cleared, lookups must come from the saved
            // Storage.txt rather than a fresh scan.
            Application.isEditor = false;
            DirectoryInfo.Files = null;
            Assert.Equal("Image/bg", DirectoryInfo.GetSEInfo("bg").SubPath);
            // Names joined by "|" count as present only when each one is; a single missing name
            // makes the result false.
            Assert.True(DirectoryInfo.IsFile("a|bg"));
            Assert.False(DirectoryInfo.IsFile("a|nothing"));
            Assert.False(DirectoryInfo.IsFile("bg", FileType.TEXT));
            Assert.Null(DirectoryInfo.GetSEInfo("nothing").SubPath);
            Application.isEditor = true;
        }

        [Fact]
        public void AnimCalcBlendsKeyframes()
        {
            // Between 10 and 20 at Progress 0.25 the result is 10 + 0.25 * 10 = 12.5.
            Assert.Equal(12.5f, AnimCalc.Eval(Keys(0.25f, 10f, 20f)));
            // With Index and Progress left unset, the first key's value 10 comes back unchanged.
            Assert.Equal(10f, AnimCalc.Eval(new AnimKeyframes<float>() { Keys = Keys(0.5f, 10f, 20f).Keys }));

            AnimKeyframes<Vector3> scale = Keys(1f, new Vector3(0, 0, 0), new Vector3(2, 2, 2));
            scale.Keys[1].Relative = true;
            scale.Start = new Vector3(3, 1, 1);
            // The relative last key scales Start component by component: (3*2, 1*2, 1*2) = (6, 2,
            // 2).
            Assert.Equal(new Vector3(6, 2, 2), AnimCalc.Eval(scale));

            // Color32 keys blend to a Color: halfway from black to white gives r near 0.5, and
            // alpha stays 1.
            Color color = AnimCalc.Eval(Keys(0.5f, new Color32(0, 0, 0, 255), new Color32(255, 255, 255, 255)));
            Assert.Equal(0.5f, color.r, 3);
            Assert.Equal(1f, color.a, 3);

            Vector3 pivot = new Vector3(1, 1, 0);
            // The angle is interpolated (0 to 90 gives 45), while the pivot comes out as the
            // target key's pivot.
            RotationValue rotation = AnimCalc.Eval(Keys(0.5f, new RotationValue() { Angle = 0 }, new RotationValue() { Angle = 90, Pivot = pivot }));
            Assert.Equal(45f, rotation.Angle);
            Assert.Equal(pivot, rotation.Pivot);
        }

        [Fact]
        public void PxAndPercentPositionsBecomeWorldPositions()
        {
            Screen.width = 1280;
            Screen.height = 720;
            Camera.main = new GameObject().AddComponent<Camera>();
            Camera.main.orthographicSize = 5;
            GameObject go = new GameObject();
            go.transform.position = new Vector3(0, 0, 3);
            // The expected values imply 10 / 720 world units per pixel (orthographicSize 5 spans
            // 10 units over 720 px). Offsets are measured from the screen centre with y downward:
            // 144 px → 2, 72 px → -1. The object's own z of 3 is kept.
            Vector3 world = AnimCalc.GetWorldPosition(new PositionValue(new Vector3(144, 72), "px"), go);
            Assert.Equal(2f, world.x, 3);
            Assert.Equal(-1f, world.y, 3);
            Assert.Equal(3f, world.z);

            // With a SpriteRenderer present, a percent position resolves to the expected values
            // below.
            go.AddComponent<SpriteRenderer>().sprite = Sprite.Create(null, new Rect(0, 0, 960, 540), Vector2.zero);
            world = AnimCalc.GetWorldPosition(new PositionValue(new Vector3(100, 50), "%"), go);
            Assert.Equal(80f / 9, world.x, 3);
            Assert.Equal(-2.5f, world.y, 3);
        }

        [Fact]
        public void FaceFadesInUnlessSkippingOrEffectsOff()
        {
            Scene.Assets(("Face/mina_FACE.png", ""));
            byte[] png = new byte[24];
            png[19] = 64;
            png[23] = 32;
            File.WriteAllBytes(Application.dataPath + "/Resources/Face/mina_FACE.png", png);
            GameObject faceObject = new GameObject();
            RectTransform rect = faceObject.AddComponent<RectTransform>();
            Image image = faceObject.AddComponent<Image>();
            FaceImage face = new GameObject().AddComponent<FaceImage>();
            // Face and Update are not public, so reflection wires the Image in and drives the
            // per-frame update by hand.
            typeof(FaceImage).GetField("Face", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(face, image);
            Action update = () => typeof(FaceImage).GetMethod("Update", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(face, null);

            // The fade starts from Time.time at SetFace. Alpha is 0 at first, halfway after 0.35
            // s, and full by 11 s. DelFace then returns it to 0 on the next update.
            Time.time = 10f;
            face.SetFace("mina_DEF");
            Assert.Equal(0f, image.color.a);
            Assert.Equal(64f, rect.sizeDelta.x);
            Time.time = 10.35f;
            update();
            Assert.Equal(0.5f, image.color.a, 3);
            Time.time = 11f;
            update();
            Assert.Equal(1f, image.color.a);
            face.DelFace();
            update();
            Assert.Equal(0f, image.color.a);

            // In skip mode, or with effects turned off, SetFace shows the face at full alpha at
            // once with no update needed. Both statics are restored afterwards.
            EngineControler.SkipMode = true;
            face.SetFace("mina_UP");
            EngineControler.SkipMode = false;
            Assert.Equal(1f, image.color.a);
            Preference.IsDisplayEffect = false;
            face.DelFace();
            face.SetFace("mina_FACE");
            Preference.IsDisplayEffect = true;
            Assert.Equal(1f, image.color.a);
        }

        [Fact]
        public void EngineShowsMessagesClickByClickAndFollowsGoto()
        {
            EngineControler engine = Scene.Engine("はじめ。\n\nミナ：つぎ\nの行。\n@goto target=end\nとばす。\n*end\nおわり。");
            engine.Start();
            Assert.Equal("はじめ。", engine.MessageWindow.text);
            // The debug window shows the current script file and line, separated by a tab.
            Assert.Equal("first.ks\t1", engine.DebugWindow.text);

            engine.Update();
            Assert.Equal("はじめ。", engine.MessageWindow.text);
            // Only a frame with MouseButtonDown at 0 advances the text. The speaker's name takes
            // the first line of the window, above the joined message lines.
            Input.MouseButtonDown = 0;
            engine.Update();
            Assert.Equal("ミナ\nつぎ\nの行。", engine.MessageWindow.text);
            // The next clicked frame runs the goto, skipping the line before the end label.
            // Setting the button back to -1 keeps the click from leaking into later tests.
            engine.Update();
            Input.MouseButtonDown = -1;
            Assert.Equal("おわり。", engine.MessageWindow.text);
        }

        [Fact]
        public void UnknownTagIsReportedAndTheScriptGoesOn()
        {
            EngineControler engine = Scene.Engine("@nothing x=1\nつづき。");
            StringWriter errors = new StringWriter();
            TextWriter console = Console.Error;
            // The unknown tag's report is captured from Console.Error, and the following text
            // still appears.
            Console.SetError(errors);
            engine.Start();
            Console.SetError(console);
            Assert.Contains("nothing", errors.ToString());
            Assert.Equal("つづき。", engine.MessageWindow.text);
        }

        [Fact]
        public void ScriptThatFailsToParseIsNotRunOnClick()
        {
            EngineControler engine = Scene.Engine("はじめ。\nlet = 5;\nlet x = (1 + ;");
            engine.Start();
            Input.MouseButtonDown = 0;
            engine.Update();
            engine.Update();
            Input.MouseButtonDown = -1;
            // Once the script fails to parse, clicks leave the window empty instead of running the
            // broken statements.
            Assert.Equal("", engine.MessageWindow.text);
        }
    }
}
