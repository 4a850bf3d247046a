namespace UIControllers
{
    /// <summary>
    /// a class that implements the functionality of the Album UI
    /// </summary>
    public class AlbumUIController : UIController
    {
        public override void Exit()
        {
            base.Exit();
            // Base exit runs before this scene is unloaded.
            StaticInstance<TransitionSystem>.Instance.UnloadScene(Scenes.Album);
        }
    }
}
