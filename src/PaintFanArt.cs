/*
 * Shows a selectable painting, locked behind the Canvas_Delivered mission; until that mission is
 * complete _noPainting is shown. When Bread or Fred is within _range, the interact icon appears.
 * An interact from a penguin in range spawns a PaintingPreviewer at the camera, networked when
 * online, seeded with the current selection. While that previewer exists, Update copies its
 * CurrentPainting back every frame. The chosen index is saved and loaded through SaveSystem.
 */
using AlleNex;
using Unity.Netcode;
using UnityEngine;

public class PaintFanArt : MonoBehaviour
{
    [SerializeField] private SpriteRenderer _paintingSprite;
    /// <summary>
    /// Must stay below _paintings.Length, because Awake and Update index _paintings with it
    /// directly.
    /// </summary>
    [SerializeField] private int _currentSelectedPainting;
    [SerializeField] private Sprite[] _paintings;
    [SerializeField] private PaintingPreviewer _paintingPrefab;

    [SerializeField] protected float _range;

    [SerializeField] private GameObject _interactIcon;

    [SerializeField] private Sprite _noPainting;

    private PaintingPreviewer _currentPaintingPrefab;
    private bool _paintingShowing;

    private void Awake()
    {
        PenguinInputController.OnInteract.AddListener(ShowPainting);
        _paintingSprite.sprite = _paintings[_currentSelectedPainting];
        SaveSystem.OnSave.AddListener(SaveCurrentPainting);
        SaveSystem.OnLoad.AddListener(LoadCurrentPainting);
    }

    private void OnDestroy()
    {
        PenguinInputController.OnInteract.RemoveListener(ShowPainting);
        SaveSystem.OnSave.RemoveListener(SaveCurrentPainting);
        SaveSystem.OnLoad.RemoveListener(LoadCurrentPainting);
    }

    private void SaveCurrentPainting()
    {
        SaveSystem.SaveData("CurrentPaintingSelected", _currentSelectedPainting);
    }

    private void LoadCurrentPainting()
    {
        if(SaveSystem.KeyExist("CurrentPaintingSelected"))
        {
            _currentSelectedPainting = SaveSystem.LoadData<int>("CurrentPaintingSelected");
        }
    }

    private void Update()
    {
        if(!DialogMisionController.Instance.MissionsCompleted.HasFlag(DialogMision.Canvas_Delivered))
        {
            _paintingSprite.sprite = _noPainting;
            return;
        }

        // Magnitude is never negative, so Mathf.Abs leaves it unchanged; this is a plain distance
        // check against _range.
        if (Mathf.Abs((Bread.Instance.PenguinTransform.position - transform.position).magnitude) <= _range || Mathf.Abs((Fred.Instance.PenguinTransform.position - transform.position).magnitude) <= _range)
        {
            _interactIcon.SetActive(true);
        }
        else _interactIcon.SetActive(false);

        // When the previewer is destroyed, Unity's null comparison turns true. That clears the
        // flag and lets a later interact spawn a new previewer.
        if(_paintingShowing)
        {
            if(_currentPaintingPrefab == null)
            {
                _paintingShowing = false;
            }
            else
            {
                _currentSelectedPainting = _currentPaintingPrefab.CurrentPainting;
            }
        }

        _paintingSprite.sprite = _paintings[_currentSelectedPainting];
    }

    private void ShowPainting(int penguinID, Transform penguin)
    {
        // Online clients that are not the host ignore interact, so only the host or an offline
        // game spawns the previewer.
        if (NetworkSingleton<PlayerManager>.Instance.IsOnline.Value && !Unity.Netcode.NetworkManager.Singleton.IsHost) return;

        if (!DialogMisionController.Instance.MissionsCompleted.HasFlag(DialogMision.Canvas_Delivered))
        {
            return;
        }

        if (Mathf.Abs((penguin.position - transform.position).magnitude) > _range) return;

        if (_paintingShowing)
        {
            return;
        }

        _paintingShowing = true;

        Vector3 cameraPos = CameraController.Instance.GetCameraPosition();
        // z is set to 0 so the previewer sits in the 2D plane at the camera's x and y.
        cameraPos.z = 0;

        _currentPaintingPrefab = Instantiate(_paintingPrefab, cameraPos, Quaternion.identity);

        if (NetworkSingleton<PlayerManager>.Instance.IsOnline.Value)
        {
            _currentPaintingPrefab.GetComponent<NetworkObject>().Spawn();
        }

        // The previewer's Start reads this to pick its first sprite and author.
        _currentPaintingPrefab.CurrentPainting = _currentSelectedPainting;
    }

    protected void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, _range);
    }
}
