/*
 * Exercises utility components by stepping FrameLoop with given frame lengths and checking their
 * state in between. The components are the chronometer, delayed invocation, timestamp conversion,
 * the main-thread dispatcher, animator state events, a fading panel and a loading filler, the
 * Android camera permission, and platform, visibility, language and connectivity helpers.
 * Components are added to objects built inactive and then switched on. Settings the components
 * keep private are written or read by field name through Set and Get.
 */
using System;
using System.Collections.Generic;
using quarefen.localization;
using quarefen.permissions;
using quarefen.talvetia.commons;
using quarefen.tools.platfomspecific;
using quarefen.tools;
using quarefen.tools.animation;
using quarefen.tools.ui;
using quarefen.utils;
using quarefen.VSS;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ToolsTests : EngineTest
    {
        [Fact]
        public void The_chronometer_counts_unscaled_time_until_paused()
        {
            var chrono = new Chronometer();
            chrono.Reset();
            // A timeScale of 0 freezes scaled time, so reading 1 after four 0.25 s frames shows
            // the chronometer counts unscaled time.
            Time.timeScale = 0f;
            FrameLoop.RunFor(1f, 0.25f);
            Assert.Equal(1f, chrono.Time, 3);
            // Pause returns the elapsed 1 s and freezes it through the next second.
            Assert.Equal(1f, chrono.Pause(), 3);
            FrameLoop.RunFor(1f, 0.25f);
            Assert.Equal(1f, chrono.Time, 3);
            chrono.Start();
            FrameLoop.RunFor(0.5f, 0.25f);
            // Resuming adds 0.5 s to the frozen 1 s.
            Assert.Equal(1.5f, chrono.Time, 3);
            // A new chronometer counts from its creation without needing Reset.
            var late = new Chronometer();
            FrameLoop.RunFor(0.5f, 0.25f);
            Assert.Equal(0.5f, late.Time, 3);
        }

        [Fact]
        public void Delays_wait_for_scaled_seconds_frames_or_a_condition()
        {
            var host = new GameObject("host").AddComponent<MonoBehaviour>();
            var fired = new List<string>();
            bool open = false;
            host.DelayInvoke(() => fired.Add("seconds"), 2f);
            host.DelayInvokeTwoFrames(() => fired.Add("frames"));
            host.WaitUntil(() => open, () => fired.Add("until"));
            // The two-frame delay fires on the second step. The condition fires on the step after
            // open turns true. The 2 s delay fires on the fourth step, when 4 × 0.5 reaches 2.
            FrameLoop.Step(0.5f);
            Assert.Empty(fired);
            FrameLoop.Step(0.5f);
            Assert.Equal(new[] { "frames" }, fired);
            open = true;
            FrameLoop.Step(0.5f);
            Assert.Equal(new[] { "frames", "until" }, fired);
            FrameLoop.Step(0.5f);
            Assert.Equal(new[] { "frames", "until", "seconds" }, fired);

            host.DelayInvoke(() => fired.Add("cancelled"), 1f);
            // Deactivating the host drops its pending delay.
            host.gameObject.SetActive(false);
            FrameLoop.RunFor(2f);
            Assert.DoesNotContain("cancelled", fired);
        }

        [Fact]
        public void Timestamps_are_seconds_or_milliseconds_since_the_epoch()
        {
            // 86400 seconds is one day after the epoch, 1000 milliseconds is one second, and the
            // local variant returns Local kind.
            Assert.Equal(new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc), DateTimeHelper.TimestampToDateTime(86400));
            Assert.Equal(new DateTime(1970, 1, 1, 0, 0, 1, DateTimeKind.Utc), DateTimeHelper.TimestampMillisecondsToDateTime(1000));
            Assert.Equal(DateTimeKind.Local, DateTimeHelper.TimestampToLocalDateTime(0).Kind);
        }

        [Fact]
        public void The_dispatcher_runs_one_task_a_frame_in_order_and_stays_single()
        {
            var dispatcher = new GameObject("dispatcher").AddComponent<ApplicationMainThreadDispatcher>();
            // The second dispatcher is destroyed, so the first stays the instance; copy == null
            // uses Unity's destroyed-object equality.
            var copy = new GameObject("copy").AddComponent<ApplicationMainThreadDispatcher>();
            var ran = new List<int>();
            ApplicationMainThreadDispatcher.Instance.AddTask(() => ran.Add(1));
            ApplicationMainThreadDispatcher.Instance.AddTask(null);
            ApplicationMainThreadDispatcher.Instance.AddTask(() => ran.Add(3));
            // One task runs per frame, and the null entry uses up a frame without running
            // anything, so tasks 1, null and 3 take three steps.
            FrameLoop.Step();
            Assert.Equal(new[] { 1 }, ran);
            FrameLoop.Step();
            FrameLoop.Step();
            Assert.Equal(new[] { 1, 3 }, ran);
            Assert.True(copy == null);
            Assert.Same(dispatcher, ApplicationMainThreadDispatcher.Instance);

            int count = 0;
            // 100000 tasks are queued up front and 300000 more come from another thread while
            // frames run. The tasks that ran plus the non-null tasks still waiting in the private
            // list must total 400000, with no exception logged.
            for (int i = 0; i < 100000; i++) dispatcher.AddTask(() => count++);
            var adder = new System.Threading.Thread(() => { for (int i = 0; i < 300000; i++) { dispatcher.AddTask(() => count++); System.Threading.Thread.SpinWait(20); } });
            adder.Start();
            while (adder.IsAlive) FrameLoop.Step();
            Assert.Equal(400000, count + dispatcher.Get<List<Action>>("executionListWithoutParams").FindAll(a => a != null).Count);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void Animator_state_events_reach_their_subscribers()
        {
            GameObject go = Inactive("animated");
            Animator animator = go.AddComponent<Animator>();
            // Handler subscriptions are keyed by the state name's hash.
            animator.AddBehaviour<AnimatorEvent>();
            AnimatorEventHandler handler = go.AddComponent<AnimatorEventHandler>();
            go.SetActive(true);
            int open = Animator.StringToHash("Open");
            var events = new List<string>();
            handler.SubscribeEnterState(open, () => events.Add("enter"));
            handler.SubscribeEndState(open, () => events.Add("end"));
            handler.SubscribeExitState(open, () => events.Add("exit"));

            animator.Play("Open");
            FrameLoop.RunFor(2.5f);
            animator.Play("Closed");
            // Open gets 2.5 s to enter and end, and its exit is reported as soon as Closed is
            // played, without stepping a frame.
            Assert.Equal(new[] { "enter", "end", "exit" }, events);
        }

        [Fact]
        public void A_hideable_panel_fades_and_stops_taking_input()
        {
            GameObject go = Inactive("panel");
            HideablePanel panel = go.AddComponent<HideablePanel>();
            go.SetActive(true);
            CanvasGroup group = go.GetComponent<CanvasGroup>();
            // FadeOut marks the panel hidden at once; after 1.2 s the alpha is 0 and input is off.
            panel.FadeOut(1f);
            Assert.False(panel.IsShown);
            FrameLoop.RunFor(1.2f);
            Assert.Equal(0f, group.alpha);
            Assert.False(group.interactable);
            panel.Show();
            // Show restores raycast blocking immediately, and FadeOut(0) applies the hidden state
            // without waiting a frame.
            Assert.True(group.blocksRaycasts);
            panel.FadeOut(0f);
            Assert.Equal((0f, false, false), (group.alpha, group.interactable, group.blocksRaycasts));

            LoadingFiller filler = Prefab.Build<LoadingFiller>();
            var images = new List<UnityEngine.UI.Image>();
            for (int i = 0; i < 6; i++) images.Add(new GameObject("delta" + i).AddComponent<UnityEngine.UI.Image>());
            // The filler's six images and its animation time are set by field name before it is
            // enabled.
            filler.Set("deltas", images);
            filler.Set("animationTime", 0.5f);
            filler.gameObject.SetActive(true);
            FrameLoop.RunFor(0.3f);
            filler.gameObject.SetActive(false);
            // Disabling the filler halts its animation, so the alpha holds still while inactive
            // and moves again once the filler is reactivated.
            float stopped = images[0].color.a;
            FrameLoop.RunFor(0.3f);
            Assert.Equal(stopped, images[0].color.a);
            filler.gameObject.SetActive(true);
            FrameLoop.RunFor(0.3f);
            Assert.NotEqual(0f, images[0].color.a);
        }

        [Fact]
        public void The_camera_permission_is_asked_through_the_android_service()
        {
            BootServices();
            // Granted permissions are cleared first, so the camera status starts false.
            AndroidDevice.grantedPermissions.Clear();
            var permissions = Services.Instance.GetService<PermissionService>();
            Assert.False(permissions.GetPermissionStatus(PermissionType.Camera));

            var answers = new List<bool>();
            AndroidDevice.grantWhenAsked = false;
            permissions.RequestPermission(PermissionType.Camera, answers.Add);
            // Each request answers within one frame with the device's grant setting, so the first
            // is refused and the second is granted.
            FrameLoop.Step();
            AndroidDevice.grantWhenAsked = true;
            permissions.RequestPermission(PermissionType.Camera, answers.Add);
            FrameLoop.Step();
            Assert.Equal(new[] { false, true }, answers);
            Assert.True(permissions.GetPermissionStatus(PermissionType.Camera));
            // The last permission asked of the device is the Android camera permission string.
            Assert.Equal("android.permission.CAMERA", AndroidDevice.askedPermissions[^1]);
        }

        [Fact]
        public void Platform_visibility_language_and_connectivity_tools_follow_their_settings()
        {
            GameObject shown = Inactive("android only");
            shown.AddComponent<PlatformSpecificEnable>().Set("isEnabled", new List<PlatformSpecificBool> { new PlatformSpecificBool { platform = RuntimePlatform.Android, isOn = false } });
            GameObject other = Inactive("default");
            other.AddComponent<PlatformSpecificEnable>().Set("defaultIsEnabled", true);
            shown.SetActive(true);
            other.SetActive(true);
            // The object with an Android entry set to off turns itself off when activated; the
            // object with only defaultIsEnabled set stays on.
            Assert.False(shown.activeSelf);
            Assert.True(other.activeSelf);

            GameObject meshes = Inactive("meshes");
            Renderer a = new GameObject("a").AddComponent<Renderer>(), b = new GameObject("b").AddComponent<Renderer>();
            VisibilitySwitch visibility = meshes.AddComponent<VisibilitySwitch>();
            visibility.meshs = new List<VisibilitySwitch.MeshVisibility> { new VisibilitySwitch.MeshVisibility { targetRenderer = a, hiddenOnAwake = true }, new VisibilitySwitch.MeshVisibility { targetRenderer = b } };
            meshes.SetActive(true);
            // One switch flips each renderer: a, hidden on awake, becomes enabled, and b becomes
            // disabled.
            visibility.SwitchVisibility();
            Assert.Equal((true, false), (a.enabled, b.enabled));

            BootServices();
            var language = Services.Instance.GetService<LocalizationServiceGeneric<SystemLanguage>>();
            bool loaded = false;
            language.LoadLanguage(SystemLanguage.German, () => loaded = true);
            // LoadLanguage calls back before returning here, so loaded is true without stepping a
            // frame.
            Assert.True(loaded);
            language.CurrentLanguage = SystemLanguage.French;
            Assert.Equal(SystemLanguage.French, language.CurrentLanguage);

            var statuses = new List<bool>();
            var checker = new GameObject("connectivity").AddComponent<InternetConnectivityChecker>();
            checker.OnConnectionStatusChanged += statuses.Add;
            FrameLoop.Step();
            // The first frame reports the current status once, and the checker registers itself as
            // Instance.
            Assert.Equal(new[] { checker.IsConnectedToInternet }, statuses);
            Assert.Same(checker, InternetConnectivityChecker.Instance);
        }
    }
}
