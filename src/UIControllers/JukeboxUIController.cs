namespace UIControllers
{
    public class JukeboxUIController : UIController
    {
        public override void Exit()
        {
            // The jukebox scene is unloaded before the base exit runs.
            StaticInstance<TransitionSystem>.Instance.UnloadScene(Scenes.Jukebox);
            base.Exit();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            // Input and pause are restored on destroy unless SkipExit returns true.
            if (SkipExit())
            {
                return;
            }

            Bread.Instance.EnableInput();
            Fred.Instance.EnableInput();
            StaticInstance<Pause>.Instance.SetEnablePause(true);
        }
    }
}
