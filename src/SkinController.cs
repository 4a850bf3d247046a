/*
 * Applies the chosen skin to one penguin's sprite through its shared material. Awake packs the
 * skin and hand textures into Texture2DArrays on the material. ChangeSkin then sets _SkinId to the
 * index plus _offset and plays a punch scale and a white flash. The selection is saved and loaded
 * under the parent's name, while an online client that is not the host asks the server through its
 * actions controller. It also follows SkinManikin.OnEquipSkin and ignores calls for another
 * penguin ID.
 */
using UnityEngine;
using AlleNex.Utilities;
using DG.Tweening;
using Unity.Netcode;

public class SkinController : MonoBehaviour
{
    public int PenguinID => _penguinID;
    public int SelectedSkin => _selectedSkin;
    
    [SerializeField] private int _penguinID;

    [Space(5)]
    [SerializeField] private SpriteRenderer _spriteRenderer;
    [SerializeField] private PenguinActionsController _actionsController;

    [Space(5)]
    [SerializeField] private int _offset;
    [SerializeField] private int _selectedSkin = -1;

    [SerializeField] private Texture2D[] _skins;
    [SerializeField] private Texture2D[] _hands;

    private Tweener _tweener;

    private void Awake()
    {
        SaveSystem.OnLoad.AddListener(LoadSkinEquiped);
        SaveSystem.OnSave.AddListener(SaveSkinEquiped);

        // Only an online client that is not the host listens for the client load; OnDestroy
        // applies the same test when removing the listener.
        if (NetworkSingleton<PlayerManager>.Instance.IsOnline.Value && !NetworkManager.Singleton.IsHost)
            SaveSystem.OnLoadClient.AddListener(LoadClientSkin);

        CreateAndSetTexture2DArray(_skins, "_Skins");

        CreateAndSetTexture2DArray(_hands, "_HandsSkins");
    }

    private void Start()
    {
        SkinManikin.OnEquipSkin?.AddListener(ChangeSkin);

        // During gameplay the saved skin is not loaded at start.
        if (StaticInstance<GameManager>.Instance.CurrentState == GameStates.Game) return;
        
        if (!NetworkSingleton<PlayerManager>.Instance.IsOnline.Value || NetworkManager.Singleton.IsHost)
            LoadSkinEquiped();
        else
            LoadClientSkin();
    }
    
    private void CreateAndSetTexture2DArray(Texture2D[] texture, string name)
    {
        // Each layer of the array takes the first texture's width and height, so every texture
        // must match them.
        if (texture.Length == 0) return;
        
        var texArray = new Texture2DArray(texture[0].width, texture[0].height, texture.Length, TextureFormat.RGBA32,
            true, false)
        {
            filterMode = FilterMode.Point,
            wrapMode = TextureWrapMode.Clamp
        };
        for (var i = 0; i < texture.Length; i++)
        {
            // Only mip 0 of each source is copied; Apply then rebuilds the other mips, because the
            // mip chain is on.
            texArray.SetPixels(texture[i].GetPixels(0), i, 0);
        }

        texArray.Apply();
        _spriteRenderer.sharedMaterial.SetTexture(name, texArray);
    }

    private void OnDestroy()
    {
        SaveSystem.OnSave?.RemoveListener(SaveSkinEquiped);
        SaveSystem.OnLoad?.RemoveListener(LoadSkinEquiped);
        SkinManikin.OnEquipSkin?.RemoveListener(ChangeSkin);

        if (NetworkSingleton<PlayerManager>.Instance.IsOnline.Value && !NetworkManager.Singleton.IsHost)
            SaveSystem.OnLoadClient.RemoveListener(LoadClientSkin);

        // Changes to sharedMaterial outlive this object on the material, so the id is reset to -1.
        _spriteRenderer.sharedMaterial.SetFloat("_SkinId", -1);
    }

    private void SaveSkinEquiped()
    {
        SaveSystem.SaveData<int>(this.transform.parent.name + "_skinSelected", _selectedSkin);
    }

    private void LoadSkinEquiped()
    {
        string key = this.transform.parent.name + "_skinSelected";
        // A missing key gives -1, the same value SkinManikin broadcasts on unequip.
        _selectedSkin = SaveSystem.KeyExist(key) ? SaveSystem.LoadData<int>(key) : -1;

        ChangeSkin(_selectedSkin, _penguinID);
    }
    
    private void LoadClientSkin()
    {
        _actionsController.ClientLoadEquipedSkinServerRPC();
    }

    public void ChangeSkin(int value, int penguinID)
    {
        if (penguinID != _penguinID)
            return;

        // Completing the running punch first restores the parent's scale, so quick repeats don't
        // compound.
        if (_tweener != null)
            _tweener.Complete();

        _tweener = this.transform.parent.DOPunchScale(new Vector3(0.1f, 0.3f), 0.3f, 10, 1);

        _actionsController.DoWhiteFlash();

        _selectedSkin = value;

        // For example, value 3 with _offset 5 sets _SkinId to 8.
        _spriteRenderer.sharedMaterial.SetFloat("_SkinId", value + _offset);
    }
    
    public bool IsSkinEquiped(Skins skin)
    {
        if (_selectedSkin == Mathp.FlagToInt((int)skin))
            return true;
        return false;
    }
}
