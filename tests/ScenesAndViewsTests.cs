using System;
using System.Collections.Generic;
using quarefen.scenesmanagement;
using quarefen.VSS;
using quarefen.VSS.defaults;
using quarefen.VSS.services;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class SampleLevel : Level<string>
    {
        public string prepared;
        public override void Prepare(string data, Action levelReady) { prepared = data; levelReady(); }
        public override void StartLevel(Action callback) { callback(); }
    }

    public class SampleAsyncView : AsyncView
    {
        public bool prepared;
        public override void Prepare(Action viewReady) { prepared = true; base.Prepare(viewReady); }
    }

    public class ServicesReader : MonoBehaviour
    {
        void Awake() { Assert.NotNull(Services.Instance); }
    }

    public class ScenesAndViewsTests : EngineTest
    {
        [Fact]
        public void A_scene_list_loads_its_enabled_scenes_and_calls_back()
        {
            SceneManager.SetSceneBuilder("Start", s => { new GameObject("reader").AddComponent<ServicesReader>(); new GameObject("Services").AddComponent<Services>(); });
            SceneManager.LoadScene("Start");
            FrameLoop.Step();
            Services services = Services.Instance;
            var list = ScriptableObject.CreateInstance<SceneList>();
            list.scenesToLoad = new List<SceneItem>
            {
                new SceneItem { scene = "Menu", enabled = true },
                new SceneItem { scene = "Hud", enabled = true, isMainScene = true },
                new SceneItem { scene = "Debug", enabled = false },
            };
            bool loaded = false;
            SceneManager.LoadScene("Other", LoadSceneMode.Additive);
            SceneList.Load(list, true, () => loaded = true);
            Run(() => loaded);
            Assert.Empty(exceptions);
            Assert.True(services && services == Services.Instance);
            Assert.Equal("Hud", SceneManager.GetActiveScene().name);
            Assert.True(SceneManager.GetSceneByName("Menu").isLoaded);
            Assert.False(SceneManager.GetSceneByName("Debug").IsValid());
            Assert.False(SceneManager.GetSceneByName("Boot").IsValid());
        }

        [Fact]
        public void The_level_loader_finds_the_level_of_the_main_scene()
        {
            SceneManager.SetSceneBuilder("Level1", s => new GameObject("root").AddComponent<SampleLevel>());
            SampleLevel level = null;
            bool called = false;
            new LevelLoader().Load<SampleLevel>(new LevelTemplate { mainScene = new SceneStruct { sceneName = "Level1" } }, l => { level = l; called = true; });
            Run(() => called);
            Assert.NotNull(level);
            level.Prepare(() => { });

            called = false;
            new LevelLoader().Load(new LevelTemplate { mainScene = new SceneStruct { sceneName = "Empty" } }, l => { level = (SampleLevel)l; called = true; });
            Run(() => called);
            Assert.Null(level);
        }

        [Fact]
        public void LoadAndPrepare_prepares_the_view_and_honours_disableOnLoad()
        {
            SceneManager.SetSceneBuilder("ViewScene", s => new GameObject("view").AddComponent<SampleAsyncView>().disableOnLoad = true);
            SampleAsyncView view = null;
            ViewLoader.LoadAndPrepare<SampleAsyncView>(new SceneStruct { sceneName = "ViewScene" }, v => view = v);
            Run(() => view != null);
            Assert.True(view.prepared);
            Assert.False(view.gameObject.activeSelf);

            bool called = false;
            ViewLoader.LoadAndPrepare<SampleAsyncView>(new SceneStruct { sceneName = "Nothing" }, v => { view = v; called = true; });
            Run(() => called);
            Assert.Null(view);
        }

        static PopupView NewPopup(out Button yes, out Button no, out TextMeshProUGUI message)
        {
            PopupView popup = Prefab.Build<PopupView>();
            yes = popup.Get<Button>("yesButton");
            no = popup.Get<Button>("noButton");
            message = popup.Get<TextMeshProUGUI>("message");
            popup.gameObject.SetActive(true);
            return popup;
        }

        [Fact]
        public void A_popup_answers_with_the_button_pressed_and_back_cancels()
        {
            BootServices();
            PopupView popup = NewPopup(out Button yes, out Button no, out TextMeshProUGUI message);
            Assert.False(popup.gameObject.activeSelf);

            var answers = new List<string>();
            popup.Prepare(new PopupViewData { popupType = PopupType.alert, message = "Sure?" });
            Assert.True(yes.gameObject.activeSelf);
            Assert.False(no.gameObject.activeSelf);
            Assert.Equal("Sure?", message.text);

            popup.Prepare(new PopupViewData { popupType = PopupType.dialog });
            popup.Show(b => answers.Add("answer " + b), () => answers.Add("cancel"));
            no.Click();
            Assert.False(popup.gameObject.activeSelf);

            popup.Show(b => answers.Add("answer " + b), () => answers.Add("cancel"));
            Input.PressKey(KeyCode.Escape);
            FrameLoop.Step();
            Assert.Equal(new[] { "answer False", "cancel" }, answers);

            Services.Instance.GetService<BackButtonService>().MapBackButton(() => answers.Add("screen"));
            popup.Show(b => answers.Add("answer " + b), () => answers.Add("cancel"));
            yes.Click();
            popup.Show(b => answers.Add("answer " + b), () => answers.Add("cancel"));
            popup.Hide();
            Input.PressKey(KeyCode.Escape);
            FrameLoop.Step();
            Assert.Equal(new[] { "answer False", "cancel", "answer True", "screen" }, answers);
            popup.Prepare();
        }

        [Fact]
        public void The_input_popup_submits_its_field_text()
        {
            BootServices();
            PopupInputView popup = Prefab.Build<PopupInputView>();
            Button validate = popup.Get<Button>("validateButton");
            TMP_InputField field = popup.Get<TMP_InputField>("inputField");
            field.placeholder = new GameObject("placeholder").AddComponent<TextMeshProUGUI>();
            popup.gameObject.SetActive(true);

            string submitted = null;
            popup.Prepare(new InputPopupViewData { placeholder = "Name" });
            popup.Show(s => submitted = s, null);
            field.text = "Bob";
            validate.Click();
            Assert.Equal("Bob", submitted);
            Assert.Equal("Name", ((TextMeshProUGUI)field.placeholder).text);

            bool cancelled = false;
            Services.Instance.GetService<BackButtonService>().MapBackButton(() => submitted = "screen");
            popup.Show(s => submitted = s, () => cancelled = true);
            validate.Click();
            Input.PressKey(KeyCode.Escape);
            FrameLoop.Step();
            Assert.Equal(("screen", false), (submitted, cancelled));
            popup.Prepare();
        }

        [Fact]
        public void The_back_key_runs_the_last_mapped_action_once()
        {
            BootServices();
            var back = Services.Instance.GetService<BackButtonService>();
            var ran = new List<string>();
            back.MapBackButton(() => ran.Add("first"));
            back.MapBackButton(() => ran.Add("second"));
            back.MapBackButton(null);
            back.PopLast();
            FrameLoop.Step();
            Assert.Empty(ran);
            for (int i = 0; i < 3; i++) { Input.PressKey(KeyCode.Escape); FrameLoop.Step(); FrameLoop.Step(); }
            Assert.Equal(new[] { "second", "first" }, ran);
        }
    }
}
