using System.Collections.Generic;
using quarefen.services.analytics;
using quarefen.services.remote;
using quarefen.VSS;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;

namespace Game.Tests
{
    public class SampleEvent : AnalyticsEvent
    {
        public override string EventKey => "deck_saved";
        public override Dictionary<string, object> Values => new Dictionary<string, object> { { "cards", 12 } };
    }

    public class SampleHeader : AnalyticsEvent
    {
        public int updates;
        public override string EventKey => "header";
        public override Dictionary<string, object> Values => new Dictionary<string, object> { { "session", updates } };
        public override void UpdateEvent() { updates++; }
    }

    public class RemoteAndAnalyticsTests : EngineTest
    {
        static RemoteObject Remote(string name, RemoteSettingsType type, string value)
        {
            return new RemoteObject { name = name, type = type, defaultValue = value };
        }

        static RemoteSettingsService BootRemote()
        {
            var data = ScriptableObject.CreateInstance<RemoteSettingsServiceData>();
            data.UseUnityRemoteSettings = true;
            data.remotes = new List<RemoteObject>
            {
                Remote("count", RemoteSettingsType.INT, "3"),
                Remote("ratio", RemoteSettingsType.FLOAT, "1.5"),
                Remote(AnalyticsServiceData.USE_UNITY_ANALYTICS, RemoteSettingsType.BOOL, "true"),
                Remote("motd", RemoteSettingsType.STRING, "hello"),
                Remote("broken", RemoteSettingsType.INT, "x"),
            };
            BootServices();
            return Services.Instance.GetService<RemoteSettingsService, RemoteSettingsServiceData>(data);
        }

        [Fact]
        public void Remote_values_come_from_defaults_then_updates()
        {
            RemoteSettingsService remote = BootRemote();
            Assert.Equal(3, remote["count"].GetInt());
            Assert.Equal(1.5f, remote["ratio"].GetFloat());
            Assert.True(remote[AnalyticsServiceData.USE_UNITY_ANALYTICS].GetBool());
            Assert.Equal("hello", remote["motd"].GetString());
            Assert.Equal(0, remote["broken"].GetInt());
            Assert.Equal(-1, remote["motd"].GetInt());
            Assert.Equal(string.Empty, remote["count"].GetString());
            Assert.Null(remote["missing"]);

            int changes = 0;
            remote["count"].OnValueChanged += () => changes++;
            RemoteSettings.Apply(new Dictionary<string, object> { { "count", 7 } });
            RemoteSettings.Apply(new Dictionary<string, object> { { "count", 7 } });
            Assert.Equal(7, remote["count"].GetInt());
            Assert.Equal("hello", remote["motd"].GetString());
            Assert.Equal(1, changes);
        }

        [Fact]
        public void Events_are_sent_with_the_header_when_the_remote_setting_enables_them()
        {
            BootRemote();
            Analytics.sentEvents.Clear();
            var data = ScriptableObject.CreateInstance<AnalyticsServiceData>();
            AnalyticsService analytics = Services.Instance.GetService<AnalyticsService, AnalyticsServiceData>(data);
            var header = new SampleHeader();
            analytics.Header = header;

            analytics.SendEvent(new SampleEvent());
            analytics.SendEvent(null);

            var sent = Assert.Single(Analytics.sentEvents);
            Assert.Equal("deck_saved", sent.Key);
            Assert.Equal(12, sent.Value["cards"]);
            Assert.Equal(1, sent.Value["session"]);
            Assert.Equal(1, header.updates);
        }
    }
}
