using System.Collections.Generic;
using UnityEngine;
using UnityHost;
using Xunit;

namespace Game.Tests
{
    /// <summary>Game state, scenes and menus.</summary>
    public class MenuTests : EngineTest
    {
        static GameManager BootGameManager()
        {
            GameObject go = Build("GameManager");
            go.AddComponent<PlayMakerFSM>();
            GameManager gm = go.AddComponent<GameManager>();
            Build("UIManager").AddComponent<UIManager>().gameObject.SetActive(true);
            go.SetActive(true);
            return gm;
        }

        [Fact]
        public void ChangingStateRaisesTheEventAndTellsTheUIManager()
        {
            GameManager gm = BootGameManager();
            var raised = new List<GameStates>();
            gm.OnGameStateChange.AddListener(raised.Add);

            gm.SetFSMState("Options MainMenu");
            gm.ChangeGameState(GameStates.OptionsMenu);

            Assert.Equal(GameStates.OptionsMenu, gm.CurrentState);
            Assert.Equal(new[] { GameStates.OptionsMenu }, raised);
            Assert.Equal(GameStates.Game, gm.GetLastState());
            Assert.Equal("Options MainMenu", gm.GetCurrentFSMStateName());
        }
    }
}
