namespace UIControllers
{
    /// <summary>
    /// Controller for the Action Screen Uis.
    /// </summary>
    public class ActionScreenUIController : UIController
    {
        /// <summary>
        /// Exits the UI.
        /// </summary>
        public override void Exit()
        {
            base.Exit();
            // Base exit runs before this scene is unloaded.
            StaticInstance<TransitionSystem>.Instance.UnloadScene(Scenes.ActionScreen);
        }
    }
}
