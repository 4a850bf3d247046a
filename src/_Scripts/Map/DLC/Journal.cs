/*
 * Shows an interact prompt while players are inside its trigger, and when a penguin in range
 * presses interact it creates a journal entry at the camera position. Offline the entry is
 * instantiated locally. Online only the host creates it and spawns it as a network object, so
 * other peers do nothing here.
 */
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Serialization;

namespace _Scripts.Map.DLC
{
    public class Journal : MonoBehaviour
    {
        #region Variables

        [SerializeField] private GameObject _interactSprite;
        [SerializeField] private GameObject _journalEntry;
        [SerializeField] private float _interactRange;

        private int _playersInRange;

        #endregion
        
        #region MonoBehaviours

        private void Start()
        {
            PenguinInputController.OnInteract.AddListener(OpenJournal);
        }
        
        private void OnDestroy()
        {
            if (PenguinInputController.OnInteract != null)
            {
                PenguinInputController.OnInteract.RemoveListener(OpenJournal);
            }
        }
        
        #endregion

        #region Private Methods

        private void OpenJournal(int penguinId, Transform penguinTransform)
        {
            // Every journal receives the interact event, so both a player inside the trigger and
            // the calling penguin's own distance are checked.
            if (_playersInRange == 0)
                return;

            if (Vector3.Distance(transform.position, penguinTransform.position) > _interactRange)
                return;
            
            Vector3 cameraPosition = StaticInstance<CameraController>.Instance.GetCameraPosition();
            // Flattens the camera position onto z = 0 before the entry is placed there.
            cameraPosition.z = 0;

            if (!NetworkSingleton<PlayerManager>.Instance.IsOnline.Value || NetworkManager.Singleton.IsHost)
            {
                var journal = Instantiate(_journalEntry, cameraPosition, Quaternion.identity);

                if (NetworkSingleton<PlayerManager>.Instance.IsOnline.Value)
                    journal.GetComponent<NetworkObject>().Spawn(true);
            }
        }
        

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.gameObject.layer != 9)
                return;

            // The count is capped at two, so further enters past that are not counted.
            if (_playersInRange < 2)
                _playersInRange++;
            
            _interactSprite.SetActive(true);
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            if (other.gameObject.layer != 9)
                return;
            
            // Exits from colliders without a Rigidbody2D or with a static body leave the count and
            // the prompt unchanged.
            if (!other.TryGetComponent(out Rigidbody2D rb))
                return;
            
            if (rb.bodyType == RigidbodyType2D.Static)
                return;
            
            if (_playersInRange > 0)
                _playersInRange--;
            
            _interactSprite.SetActive(_playersInRange > 0);
        }
        #endregion
    }
}
