using UnityEngine;

namespace UIControllers
{
    public class PlayMenuController : UIController
    {

        public override void Start()
        {
            base.Start();

            Time.timeScale = 1f;
            StaticInstance<ControllerManager>.Instance.ClearAllControllers();
            // While a mode is being chosen, every controller is given to player 3. Single mode
            // moves them to player 2.
            StaticInstance<ControllerManager>.Instance.AssignAllControllersToPlayer(3);

            // A flag missing from the save counts as false, so a fresh save plays the normal
            // intro.
            if (SaveSystem.KeyExist("GameJustCompleted"))
            {
                StaticInstance<GameManager>.Instance.GameJustCompleted = SaveSystem.LoadData<bool>("GameJustCompleted");
            }
            else
            {
                StaticInstance<GameManager>.Instance.GameJustCompleted = false;
            }
            
            if (SaveSystem.KeyExist("DLCTimeLineShown"))
            {
                StaticInstance<GameManager>.Instance.DLCTimeLineShown = SaveSystem.LoadData<bool>("DLCTimeLineShown");
            }
            else
            {
                StaticInstance<GameManager>.Instance.DLCTimeLineShown = false;
            }
            StaticInstance<AssistModeManager>.Instance.LoadAssistOptions();
            StaticInstance<CollectablesManager>.Instance.LoadCollectables();
        }

        public void SetGameModeSingle()
        {
            // Single mode always turns on the PullingRope assist before the mode is set.
            StaticInstance<AssistModeManager>.Instance.PullingRope = true;
            StaticInstance<GameManager>.Instance.SetGameMode(1);
            StaticInstance<ControllerManager>.Instance.AssignAllControllersToPlayer(2);
        }

        public void SetGameModeMulti()
        {
            StaticInstance<GameManager>.Instance.SetGameMode(GameModes.Cooperative);
        }
    }
}
