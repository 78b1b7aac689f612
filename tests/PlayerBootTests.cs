using quarefen.jalrolix;
using quarefen.jalrolix.services;
using quarefen.VSS;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PlayerBootTests : ServerTest
    {
        [Fact]
        public void Without_a_saved_token_the_start_stops_at_login()
        {
            Program.Boot();
            Run(() => ApplicationManager.Instance.GetState() == ApplicationState.Login);
            FrameLoop.RunFor(1f);
            Assert.Contains("REST SERVICE :: NO TOKEN WAS LOADED", log);
            Assert.EndsWith("THERE IS NO COMPONENT OF TYPE quarefen.jalrolix.login.LoginState IN LOADED SCENE", log[^1]);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void A_saved_token_is_refreshed_and_the_start_goes_on_to_the_menu()
        {
            Assert.True(Login());
            Program.Boot();
            Run(() => ApplicationManager.Instance.GetState() == ApplicationState.Menu);
            FrameLoop.RunFor(1f);
            Assert.Contains("REST SERVICE :: AUTHENTICATION SUCCESS", log);
            Assert.Equal("player1", Services.Instance.GetService<ProfileService>().Profile.user);
            Assert.Equal(18, Services.Instance.GetService<ProfileService>().Profile.collection.Deltas.Count);
            Assert.EndsWith("THERE IS NO COMPONENT OF TYPE quarefen.jalrolix.main.MainMenuState IN LOADED SCENE", log[^1]);
            Assert.Empty(exceptions);
        }
    }
}
