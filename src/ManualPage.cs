/*
 * Tracks one page's unlock flag; SetUnlock replaces the serialized value with
 * CollectablesManager's record for _manualPage.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ManualPage : MonoBehaviour
{
	[SerializeField] private bool _unlocked;
	[SerializeField] private ManualPages _manualPage;

	public bool Unlocked => _unlocked;

	public void SetUnlock()
	{
		_unlocked = StaticInstance<CollectablesManager>.Instance.HasManualPage(_manualPage);
	}
}
