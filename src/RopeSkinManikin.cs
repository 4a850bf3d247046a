/*
 * A dummy holding a rope skin. Equipping hides its skin sprites, keeps an equipped flag and
 * broadcasts the skin's index on the static OnEquipRopeSkin event. Each unlocked rope dummy
 * listens on that event and clears its own flags when a different index arrives, so equipping one
 * rope skin releases the others. The Manikin load and save hooks keep the flag under the object's
 * name, and when no data exists the sprites are shown.
 */
using UnityEngine;
using UnityEngine.Events;
using AlleNex.Utilities;

public class RopeSkinManikin : Manikin
{
    public static UnityEvent<int, bool> OnEquipRopeSkin;

    [SerializeField] private Material _material;
    [SerializeField] private Sprite _ropeEndSprite;
    [SerializeField] private float _ropeWidth;

    protected override void Awake()
    {
        base.Awake();

        // The event is static and made by the first instance's Awake, so a dummy that comes later
        // (e.g. in an additively loaded scene) keeps the listeners already on it. Each dummy
        // removes its own listener when it is destroyed.
        OnEquipRopeSkin ??= new UnityEvent<int, bool>();
    }

    protected override void Start()
    {
        base.Start();

        OnEquipRopeSkin.AddListener(UnEquipSkin);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        OnEquipRopeSkin.RemoveListener(UnEquipSkin);
    }

    protected override void LoadManekin()
    {
        if (SaveSystem.KeyExist(this.gameObject.name + "_RopeSkinEnabled"))
        {
            // Only slot 0 is saved and restored here.
            _skinEquiped[0] = SaveSystem.LoadData<bool>(this.gameObject.name + "_RopeSkinEnabled");

            foreach (var sr in _skinSprite)
                sr.enabled = !_skinEquiped[0];
        }
        else
        {
            foreach (var sr in _skinSprite)
                sr.enabled = true;
        }
    }

    protected override void SaveManekin()
    {
        SaveSystem.SaveData<bool>(this.gameObject.name + "_RopeSkinEnabled", _skinEquiped[0]);
    }

    private void UnEquipSkin(int skinEquiped, bool rope)
    {
        if (!_unLocked)
            return;

        // Computes this dummy's own index the same way EquipSkin does, so its own broadcast is
        // recognised and ignored.
        int refSkinEquiped = Mathp.FlagToInt((int)((_skin == Skins.None) ? _singleSkin : (SingleSkins)_skin));
        
        if (_skin == Skins.None)
            //Adds _singleSkin offset
            refSkinEquiped += 11;

        //Validates the skin that is equiped
        if (skinEquiped == refSkinEquiped)
            return;

        _skinEquiped[0] = false;
        _skinEquiped[1] = false;

        foreach (var sr in _skinSprite)
            sr.enabled = true;
    }

    /// <summary>
    /// Broadcasts -1 as the index; the other dummies compare it with their own before clearing
    /// their flags.
    /// </summary>
    protected override void UnEquipSkin(int penguinID)
    {
        _skinEquiped[0] = false;
        _skinEquiped[1] = false;

        foreach (var sr in _skinSprite)
            sr.enabled = true;

        _removeSkinSound.Play();

        OnEquipRopeSkin.Invoke(-1, true);
    }

    protected override void EquipSkin(int penguinID)
    {
        _skinEquiped[0] = true;
        _skinEquiped[1] = true;

        foreach (var sr in _skinSprite)
            sr.enabled = false;
        
        // With _skin set, the index is Mathp.FlagToInt of it. With _skin None, _singleSkin's index
        // is used plus 11, so an index of 2 becomes 13.
        var skinEquiped = Mathp.FlagToInt((int)((_skin == Skins.None) ? _singleSkin : (SingleSkins)_skin));
        
        if (_skin == Skins.None)
            //Adds _singleSkin offset
            skinEquiped += 11;
        
        OnEquipRopeSkin.Invoke(skinEquiped, true);

        _equipSkinSound.Play();
    }
}
