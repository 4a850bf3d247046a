/// <summary>
/// Shows a collected photo on an album page. Selecting it spawns a preview object at the camera
/// position and disables the page's event system, and a UI cancel press re-enables the page and
/// reselects this photo. Offline it acts locally; online the server spawns a networked copy and a
/// client RPC toggles the page on every client.
/// </summary>
public class PhotoAlbum : Unity.Netcode.NetworkBehaviour
{
    [UnityEngine.SerializeField]
    private UnityEngine.GameObject _photoPrefab;

    [UnityEngine.SerializeField]
    private UnityEngine.Sprite _photo;

    [UnityEngine.SerializeField]
    private UnityEngine.Transform _cameraPosition;

    [UnityEngine.SerializeField]
    private AlbumPage _albumPage;

    [UnityEngine.SerializeField]
    private PhotosToCollect _photoNumber;

    private UnityEngine.UI.Image _photoImage;

    private bool _previewPhoto;

    private void Awake()
    {
        _photoImage = GetComponent<UnityEngine.UI.Image>();
    }

    private void Start()
    {
        // Without the photo collected, only this component is removed, so the image keeps whatever
        // sprite it already had.
        if (!StaticInstance<CollectablesManager>.Instance.HasPhoto(_photoNumber))
        {
            Destroy(this);
            return;
        }

        _photoImage.sprite = _photo;
        StaticInstance<UIManager>.Instance.UICancelDown += EnableEventSystem;
    }

    private void OnDestroy()
    {
        if (StaticInstance<UIManager>.Instance != null)
        {
            StaticInstance<UIManager>.Instance.UICancelDown -= EnableEventSystem;
        }
    }

    private void EnableEventSystem()
    {
        if (_previewPhoto)
        {
            if (!NetworkSingleton<PlayerManager>.Instance.IsOnline.Value)
            {
                _albumPage.SetSelectedPhoto(gameObject);
                _albumPage.EnableEventSystem(true);
                _previewPhoto = false;
            }
            else
            {
                EnableEventSystemServerRPC(true);
            }
        }
    }

    public void SpawnPhoto()
    {
        if (!NetworkSingleton<PlayerManager>.Instance.IsOnline.Value)
        {
            var pos = _cameraPosition.position;
            // Fixes the preview's depth at z = 10 whatever the camera's own z is.
            pos.z = 10f;
            Instantiate(_photoPrefab, pos, UnityEngine.Quaternion.identity);
            _previewPhoto = true;
            _albumPage.EnableEventSystem(false);
        }
        else
        {
            SpawnPhotoServerRPC();
        }
    }

    [Unity.Netcode.ServerRpc(RequireOwnership = false)]
    private void SpawnPhotoServerRPC()
    {
        var pos = _cameraPosition.position;
        pos.z = 10f;
        Instantiate(_photoPrefab, pos, UnityEngine.Quaternion.identity).GetComponent<Unity.Netcode.NetworkObject>().Spawn(true);
        // Disabling the page on every client keeps navigation off while the preview is open, and
        // also sets _previewPhoto on each client.
        EnableEventSystemClientRPC(false);
    }

    [Unity.Netcode.ServerRpc(RequireOwnership = false)]
    private void EnableEventSystemServerRPC(bool value)
    {
        EnableEventSystemClientRPC(value);
    }

    [Unity.Netcode.ClientRpc]
    private void EnableEventSystemClientRPC(bool value)
    {
        if (value)
        {
            _albumPage.SetSelectedPhoto(gameObject);
        }
        _albumPage.EnableEventSystem(value);
        // Cancel only acts while _previewPhoto is true, so turning the page back on clears it and
        // later cancels do nothing.
        _previewPhoto = !value;
    }
}
