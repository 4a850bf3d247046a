/*
 * A dummy that lends its skin to a penguin slot. Equipping hides that slot's sprite, shows a
 * notification once and broadcasts the skin index with the penguin ID on the static OnEquipSkin
 * event, which SkinController also follows. Each unlocked dummy listens too, and when a different
 * index arrives it clears that slot and shows its sprite again. Slots 0 and 1 are saved and
 * restored under the object's name.
 */
using UnityEngine;
using UnityEngine.Events;
using AlleNex;
using AlleNex.Utilities;

public class SkinManikin : Manikin
{
    public static UnityEvent<int, int> OnEquipSkin;

    [SerializeField] private NotificationData _stJudeData;
    
    private bool _notificationShowed = false;

    protected override void Awake()
    {
        base.Awake();

        // This static event is made by the first instance's Awake, so a dummy that comes later
        // keeps the listeners already on it. Each dummy removes its own listener when destroyed.
        OnEquipSkin ??= new UnityEvent<int, int>();
    }

    protected override void Start()
    {
        base.Start();

        OnEquipSkin.AddListener(UnEquipSkin);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        OnEquipSkin.RemoveListener(UnEquipSkin);
    }

    protected override void LoadManekin()
    {
        if (SaveSystem.KeyExist(this.gameObject.name + "_SkinEquiped"))
        {
            _skinEquiped[0] = SaveSystem.LoadData<bool>(this.gameObject.name + "_SkinEquiped");
            // A worn skin leaves the dummy's slot sprite hidden; when no data exists the sprite is
            // shown.
            _skinSprite[0].enabled = !_skinEquiped[0];
        }
        else
        {
            _skinSprite[0].enabled = true;
        }

        if (SaveSystem.KeyExist(this.gameObject.name + "_SkinEquiped1"))
        {
            _skinEquiped[1] = SaveSystem.LoadData<bool>(this.gameObject.name + "_SkinEquiped1");
            _skinSprite[1].enabled = !_skinEquiped[1];
        }
        else
        {
            _skinSprite[1].enabled = true;
        }
    }

    protected override void SaveManekin()
    {
        SaveSystem.SaveData<bool>(this.gameObject.name + "_SkinEquiped", _skinEquiped[0]);
        SaveSystem.SaveData<bool>(this.gameObject.name + "_SkinEquiped1", _skinEquiped[1]);
    }

    /// <summary>
    /// penguinID indexes _skinEquiped and _skinSprite directly.
    /// </summary>
    protected void UnEquipSkin(int skinEquiped, int penguinID)
    {
        if (!_unLocked)
            return;

        //Validates the skin that is equiped
        if (_skin != Skins.None)
        {
            // A broadcast of this dummy's own index, from _skin or _singleSkin, comes from its own
            // equip and is ignored.
            if (skinEquiped == Mathp.FlagToInt((int)_skin))
                return;
        }

        if (_singleSkin != SingleSkins.None)
        {
            if (skinEquiped == Mathp.FlagToInt((int)_singleSkin))
                return;
        }

        _skinEquiped[penguinID] = false;
        _skinSprite[penguinID].enabled = true;
    }

    protected override void UnEquipSkin(int penguinID)
    {
        base.UnEquipSkin(penguinID);
        _skinSprite[penguinID].enabled = true;
        // -1 reaches SkinController as the new selection and goes through every dummy's check
        // above.
        OnEquipSkin.Invoke(-1, penguinID);
    }

    protected override void EquipSkin(int penguinID)
    {
        base.EquipSkin(penguinID);
        _skinSprite[penguinID].enabled = false;

        // If both _skin and _singleSkin are set, two events fire and the _singleSkin index reaches
        // listeners last.
        if (_skin != Skins.None)
        {
            OnEquipSkin.Invoke(Mathp.FlagToInt((int)_skin), penguinID);
        }

        if (_singleSkin != SingleSkins.None)
        {
            OnEquipSkin.Invoke(Mathp.FlagToInt((int)_singleSkin), penguinID);
        }

        // The flag is per dummy and is not saved, so the notification shows once each time a dummy
        // is created.
        if (!_notificationShowed && _stJudeData != null)
        {
            _notificationShowed = true;
            StaticInstance<NotificationManager>.Instance.ShowNotification(_stJudeData);
        }
    }
}
