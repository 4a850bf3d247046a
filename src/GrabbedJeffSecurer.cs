/// <summary>
/// Resends a "Grabbed" event to the penguin controller every frame until its current state reports
/// Grabbed; JeffGrabbed restarts this retry loop and JeffIsNoLongerGrabbed stops it.
/// </summary>
public class GrabbedJeffSecurer : UnityEngine.MonoBehaviour
{
    [UnityEngine.SerializeField]
    private PenguinActionsController _jeffController;

    private UnityEngine.Coroutine _jeffGrabbedCoroutine;

    public void JeffGrabbed()
    {
        if (_jeffGrabbedCoroutine != null)
        {
            StopCoroutine(_jeffGrabbedCoroutine);
        }
        _jeffGrabbedCoroutine = StartCoroutine(MakeSureJeffIsGrabbed());
    }

    public void JeffIsNoLongerGrabbed()
    {
        if (_jeffGrabbedCoroutine != null)
        {
            StopCoroutine(_jeffGrabbedCoroutine);
        }
    }

    private System.Collections.IEnumerator MakeSureJeffIsGrabbed()
    {
        while (true)
        {
            // The state is checked before sending, so no event goes out if it is already Grabbed.
            if (_jeffController.CurrentState.Type == PenguinActions.Grabbed)
            {
                break;
            }
            _jeffController.SendPlayerMakerEvent("Grabbed");
            yield return null;
        }
    }
}
