/*
 * Interaction that runs the base behaviour, saves the game, then sends the Halloween UI event.
 */
using AlleNex.SaveSystem;
using TinyGiantStudio.Text;

namespace _Scripts.SeasonalEvents.Halloween
{
	public class HalloweenEventEntrance : InteractableObject
	{
		protected override void Interact ()
		{
			base.Interact ();

			SaveSystem.SaveGame ();
			GameManager.Instance.SendEvent (UIStateMachineEvents.Halloween);
		}
	}
}
