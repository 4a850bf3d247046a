using FMODUnity;
using UnityEngine;

/// <summary>
/// A wardrobe dummy wearing an outfit that a penguin in range can take with Interact and give
/// back with a second Interact. It can be used once its skin is unlocked.
/// </summary>
public abstract class Manikin : MonoBehaviour
{
    [SerializeField] protected Skins _skin;
    [SerializeField] protected SingleSkins _singleSkin;
    [SerializeField] protected float _range;
    [SerializeField] protected SpriteRenderer[] _skinSprite;
    [SerializeField] protected StudioEventEmitter _equipSkinSound;
    [SerializeField] protected StudioEventEmitter _removeSkinSound;

    /// <summary>
    /// Per penguin id: whether that penguin wears this outfit.
    /// </summary>
    protected bool[] _skinEquiped = new bool[2];
    protected bool _unLocked;

    protected virtual void Awake()
    {
        SaveSystem.OnLoad.AddListener(LoadManekin);
        SaveSystem.OnSave.AddListener(SaveManekin);
    }

    protected virtual void Start()
    {
        _unLocked = IsUnlocked();
        PenguinInputController.OnInteract.AddListener(OnInteract);
    }

    protected virtual void OnDestroy()
    {
        SaveSystem.OnLoad.RemoveListener(LoadManekin);
        SaveSystem.OnSave.RemoveListener(SaveManekin);
        PenguinInputController.OnInteract.RemoveListener(OnInteract);
    }

    protected abstract void LoadManekin();

    protected abstract void SaveManekin();

    protected virtual void EquipSkin(int penguinID)
    {
        _skinEquiped[penguinID] = true;
        _equipSkinSound.Play();
    }

    protected virtual void UnEquipSkin(int penguinID)
    {
        _skinEquiped[penguinID] = false;
        _removeSkinSound.Play();
    }

    protected virtual void Interact(int penguinID, Transform penguin)
    {
        if ((penguin.position - transform.position).magnitude > _range || !_unLocked)
            return;

        if (_skinEquiped[penguinID])
            UnEquipSkin(penguinID);
        else
            EquipSkin(penguinID);
    }

    /// <summary>
    /// Unlocking is checked again on every press, so a skin won during play opens the dummy.
    /// </summary>
    private void OnInteract(int penguinID, Transform penguin)
    {
        _unLocked = IsUnlocked();
        Interact(penguinID, penguin);
    }

    private bool IsUnlocked()
    {
        if (_skin != Skins.None)
            return StaticInstance<CollectablesManager>.Instance.HasMultiplayerSkin(_skin);
        return StaticInstance<CollectablesManager>.Instance.HasSinglePlayerSkin(_singleSkin);
    }
}
