namespace UIControllers
{
    public class ManualUIController : UIController
    {
        public override void Exit()
        {
            // The base exit runs first, then the manual scene is unloaded.
            base.Exit();
            StaticInstance<TransitionSystem>.Instance.UnloadScene(Scenes.Manual);
        }
    }
}
