/*
 * Tracks which mole in _moles is current and moves through them in order. Each time a mole raises
 * OnMoleTalked, NextMole sends the previous mole home and spawns the next one. After the last mole
 * it grants the music and achievement and shows the cinematic. The index is saved and loaded
 * through SaveSystem. An online client that is not the host asks for the host's index, and
 * LoadClientMoles rebuilds the same state. Only the current mole and the one before it are left
 * active.
 */
using AlleNex.Utilities;
using UnityEngine;

public class MoleOrderController : MonoBehaviour
{
    [SerializeField] private MoleController[] _moles;
    [SerializeField] private MolesCinematic _cinematic;

    /// <summary>
    /// Ranges from -1 to _moles.Length. A value equal to Length means every mole is done.
    /// </summary>
    [HideInInspector] public int _currentMole = 0;
    [HideInInspector] public static MoleOrderController Instance;
    
    private void Awake()
    {
        // Start treats -1 as no loaded progress and calls NextMole, which raises it to 0 and
        // spawns the first mole.
        _currentMole = -1;
        SaveSystem.OnSave.AddListener(SaveMoleList);
        SaveSystem.OnLoad.AddListener(LoadMoleList);
        SaveSystem.OnLoadClient.AddListener(LoadClientMoleList);

        Instance = this;
    }

    private void OnDestroy()
    {
        SaveSystem.OnSave.RemoveListener(SaveMoleList);
        SaveSystem.OnLoad.RemoveListener(LoadMoleList);
        SaveSystem.OnLoadClient.RemoveListener(LoadClientMoleList);
        MoleController.OnMoleTalked.RemoveListener(NextMole);
    }

    private void SaveMoleList()
    {
        SaveSystem.SaveData("CurrentMole", _currentMole);
    }

    private void LoadMoleList()
    {
        if(!SaveSystem.KeyExist("CurrentMole"))
        {
            return;
        }

        _currentMole = SaveSystem.LoadData<int>("CurrentMole");
        Debug.Log("CurrentMole = " + _currentMole);

        if(_currentMole == 0)
        {
            _moles[0].SpawnMole();
            return;
        }

        // Example with _currentMole 3: moles 0 and 1 are spawned, marked talked and sent home.
        // Mole 2 is spawned and marked talked but not sent home. Mole 3 is spawned if it exists.
        for (int i = 0; i < _currentMole - 1; i++)
        {
            _moles[i].SpawnMole();
            _moles[i].InitializeMoleTalked();
            _moles[i].GoBackToVillage();
        }

        _moles[_currentMole - 1].InitializeMoleTalked();
        _moles[_currentMole - 1].SpawnMole();
        // An index equal to _moles.Length means every mole has talked, so all of them go to their
        // final spots.
        if (_currentMole < _moles.Length)
        {
            _moles[_currentMole].SpawnMole();
        }
        else
        {
            MoveMolesToFinalPosition();
            return;
        }
    }

    private void LoadClientMoleList()
    {
        // Only an online peer that is not the host requests the host's index.
        if (!NetworkSingleton<PlayerManager>.Instance.IsOnline.Value || Unity.Netcode.NetworkManager.Singleton.IsHost) return;

        NetworkSingleton<PlayerManager>.Instance.LoadCLientMolesServerRPC();
    }

    public void LoadClientMoles(int hostCurrentMole)
    {
        _currentMole = hostCurrentMole;

        if (_currentMole == 0)
        {
            _moles[0].SpawnMole();
            return;
        }

        for (int i = 0; i < _currentMole - 1; i++)
        {
            _moles[i].SpawnMole();
            _moles[i].InitializeMoleTalked();
            _moles[i].GoBackToVillage();
        }

        _moles[_currentMole - 1].InitializeMoleTalked();
        _moles[_currentMole - 1].SpawnMole();
        if (_currentMole < _moles.Length)
        {
            _moles[_currentMole].SpawnMole();
        }
        else
        {
            MoveMolesToFinalPosition();
        }

        // Disables the moles from the current index on, then re-enables the current one and its
        // predecessor, as Start does.
        for (int i = _currentMole; i < _moles.Length; i++)
        {
            _moles[i].gameObject.SetActive(false);
        }

        if (_currentMole < _moles.Length)
        {
            _moles[_currentMole].gameObject.SetActive(true);
        }

        if (_currentMole > 0)
        {
            _moles[_currentMole - 1].gameObject.SetActive(true);
        }
    }

    void Start()
    {
        // Subscribed here and not in Awake, because each MoleController's Awake replaces the
        // OnMoleTalked instance.
        MoleController.OnMoleTalked.AddListener(NextMole);

        if (_currentMole == -1)
        {
            NextMole();
        }


        // Example with _currentMole 2 and four moles: moles 2 and 3 are disabled, then moles 2 and
        // 1 are enabled, and mole 0 is left as it was.
        for (int i = _currentMole; i < _moles.Length; i++)
        {
            _moles[i].gameObject.SetActive(false);
        }

        if (_currentMole < _moles.Length)
        {
            _moles[_currentMole].gameObject.SetActive(true);
        }

        if (_currentMole > 0)
        {
            _moles[_currentMole - 1].gameObject.SetActive(true);
        }
    }

    private void NextMole()
    {
        // The mole that just finished is at _currentMole - 1 before the increment.
        if (_currentMole > 0)
        {
            _moles[_currentMole - 1].GoBackToVillage();
        }

        _currentMole++;

        if (_currentMole < _moles.Length)
        {
            _moles[_currentMole].gameObject.SetActive(true);
            _moles[_currentMole].SpawnMole();
        }
        else
        {
            // Here _currentMole equals _moles.Length, so _currentMole - 1 is the last mole. It is
            // sent home before every mole is hidden and the cinematic's parent object is shown.
            CollectablesManager.Instance.UnlockMusic(Music.Remix2,true);
            CollectablesManager.Instance.AchievementCompleted(Achievements.AllMoles, true, false);
            _moles[_currentMole-1].GoBackToVillage();

            foreach (MoleController mole in _moles)
            {
                mole.gameObject.SetActive(false);
            }
            _cinematic.transform.parent.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Shows the cinematic scenery. Every mole is reactivated, sent to its base with no delay, and
    /// then moved to its final spot one second later.
    /// </summary>
    public void MoveMolesToFinalPosition()
    {
        _cinematic.ActivateScenary();

        foreach (MoleController mole in _moles)
        {
            mole.gameObject.SetActive(true);
            mole.GoBackToVillage(0);
            StartCoroutine(mole.MoveToFinalPosition());
        }
    }

    
}
