using UnityEngine;

/// <summary>
/// Dresses the rope between the penguins with the outfit a rope dummy equips. The id is the
/// dummy's (-1 none), kept in the save; a guest gets the host's.
/// </summary>
public class RopeSkinController : MonoBehaviour
{
    private const string ROPE_SKIN = "RopeSkinSelected";

    public int _ropeSelected = -1;

    [SerializeField] private LineRenderer _rope;
    [SerializeField] private Material _defaultMaterial;

    /// <summary>
    /// Indexed by rope skin id.
    /// </summary>
    [SerializeField] private Material[] _ropeSkins;

    private void Awake()
    {
        SaveSystem.OnSave.AddListener(SaveRopeSkin);
        SaveSystem.OnLoad.AddListener(LoadRopeSkin);
        SaveSystem.OnLoadClient.AddListener(LoadClientRopeSkin);
    }

    /// <summary>
    /// Rope dummies create their event in Awake, so it is joined here.
    /// </summary>
    private void Start()
    {
        RopeSkinManikin.OnEquipRopeSkin?.AddListener(EquipRopeSkin);
    }

    private void OnDestroy()
    {
        SaveSystem.OnSave.RemoveListener(SaveRopeSkin);
        SaveSystem.OnLoad.RemoveListener(LoadRopeSkin);
        SaveSystem.OnLoadClient.RemoveListener(LoadClientRopeSkin);
        RopeSkinManikin.OnEquipRopeSkin?.RemoveListener(EquipRopeSkin);
    }

    public void EquipRopeSkin(int skin, bool fromNetwork)
    {
        _ropeSelected = skin;
        _rope.sharedMaterial = skin < 0 ? _defaultMaterial : _ropeSkins[skin];
    }

    private void SaveRopeSkin()
    {
        SaveSystem.SaveData(ROPE_SKIN, _ropeSelected);
    }

    private void LoadRopeSkin()
    {
        EquipRopeSkin(SaveSystem.KeyExist(ROPE_SKIN) ? SaveSystem.LoadData<int>(ROPE_SKIN) : -1, false);
    }

    private void LoadClientRopeSkin()
    {
        NetworkSingleton<PlayerManager>.Instance.LoadClientEquippedRopeSkinServerRPC();
    }
}
