/*
 * Runs the boss fight as a sequence of maps that are shown one at a time, raising UnityEvents that
 * BossAnimator reacts to. Offline or on the host, the play order lives in _shuffledList and
 * _currentMap walks through it. In online play, clients never build that order: the host sends
 * them indexes into _maps through ClientRpcs, and they keep those indexes in _prevMap and
 * _nextMap. A failure hides every map and, after _secondsToReset, restores the intro and rebuilds
 * the order. Completion plays the final cinematic and shows the ending.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;
using Unity.Netcode;

public class BossArea : NetworkBehaviour
{
    [SerializeField] private List<MapChanger> _maps = null;
    [SerializeField] private PlayableDirector _finalCinematic;

    [SerializeField] private bool _randomizeOrder = false;
    [SerializeField] private float _secondsToReset = 5f;
    [SerializeField] private Troncho _door;
    [SerializeField] private Troncho _failTroncho;

    [SerializeField] private GameObject _intro;
    [SerializeField] private GameObject _ending;

    [SerializeField] private Transform _breadSpawn;
    [SerializeField] private Transform _fredSpawn;

    /// <summary>
    /// Number of maps to clear. StartList clamps it to _maps.Count, for example 4 becomes 3 with
    /// three maps, and the clamp persists across resets.
    /// </summary>
    [SerializeField] private int _maxMaps = 4;
    
    /// <summary>
    /// Holds every entry of _maps in play order, shuffled or in inspector order; ActivateNextMap
    /// uses only the first _maxMaps entries.
    /// </summary>
    List<MapChanger> _shuffledList = new List<MapChanger>();

    [SerializeField] private Animator _bachichaAnimator;

    [HideInInspector]
    public UnityEvent LevelCleared = new UnityEvent();
    [HideInInspector]
    public UnityEvent BossFailed = new UnityEvent();
    [HideInInspector]
    public UnityEvent BossStarted = new UnityEvent();

    /// <summary>
    /// _currentMap counts cleared maps and indexes _shuffledList on the host or offline; _nextMap
    /// and _prevMap are _maps indexes used only by clients, where a _nextMap of -1 means no next
    /// map.
    /// </summary>
    int _currentMap = 0;
    int _nextMap = 0;
    int _prevMap = 0;

    void Start()
    {
        StartList();
    }

    private void StartList()
    {
        _currentMap = 0;

        if (_maxMaps > _maps.Count)
        {
            _maxMaps = _maps.Count;
        }

        foreach (var item in _maps)
        {
            // Every peer hides all maps here, so a map is visible only after something activates
            // it.
            item.transform.parent.gameObject.SetActive(false);
            item.BossArea = this;
        }

        if (_ending != null)
            _ending.SetActive(false);

        // Online clients stop here and rely on the indexes the host sends.
        if (PlayerManager.Instance.IsOnline.Value && !NetworkManager.Singleton.IsHost)
            return;

        _shuffledList.Clear();
        
        if (_randomizeOrder)
            RandomizeList();
        else
            SetDefaultLists();

        // Links each map to its successor's parent object; the loop stops one short because the
        // last entry has no successor. Because of this, the last entry gets only CurrentMap, and
        // at least one map is required for the index below.
        for (int i = 0; i < _shuffledList.Count - 1; i++)
        {
            var current = _shuffledList[i];
            
            if (current != null)
            {
                current.CurrentMap = _shuffledList[i].transform.parent.gameObject;
                current.NextMap = _shuffledList[i + 1].transform.parent.gameObject;
            }
        }

        var last = _shuffledList[_shuffledList.Count - 1];
        last.CurrentMap = _shuffledList[_shuffledList.Count - 1].transform.parent.gameObject;
    }

    private void RandomizeList()
    {
        var randomChangers = new List<MapChanger>();

        foreach (var item in _maps)
        {
            randomChangers.Add(item);
        }
        
        while (randomChangers.Count != 0)
        {
            // The int overload of Random.Range excludes the maximum. Removing each pick yields a
            // permutation in which every entry appears exactly once.
            var index = Random.Range(0, randomChangers.Count);
            var temp = randomChangers[index];

            _shuffledList.Add(randomChangers[index]);
            randomChangers.Remove(temp);
        }
    }

    private void SetDefaultLists()
    {
        foreach (var item in _maps)
        {
            _shuffledList.Add(item);
        }
    }

    public void LevelCompleted()
    {
        // Raised on the peer calling this before the host check; BossAnimator breaks a chain from
        // it.
        LevelCleared.Invoke();

        Bread.Instance.PenguinTransform.position = _breadSpawn.position;
        Fred.Instance.PenguinTransform.position = _fredSpawn.position;

        if (PlayerManager.Instance.IsOnline.Value && !IsHost)
            return;

        // After the increment, _currentMap - 1 is the cleared map and _currentMap the next. With
        // _maxMaps 4, the fourth clear gives 4, so clients receive -1.
        _currentMap++;
        if (PlayerManager.Instance.IsOnline.Value)
        {
            if (_currentMap < _maxMaps)
            {
                // Positions in _maps are sent because clients lack the shuffled order; IndexOf
                // returns the first match.
                LevelCompletedClientRPC(_maps.IndexOf(_shuffledList[_currentMap - 1]), _maps.IndexOf(_shuffledList[_currentMap]));
            }
            else
            {
                LevelCompletedClientRPC(_maps.IndexOf(_shuffledList[_currentMap - 1]), -1);
            }
        }
    }

    public void DeactivateCurrentMap()
    {
        if (!PlayerManager.Instance.IsOnline.Value || IsHost)
        {
            // Hides the map just cleared; it needs at least one LevelCompleted, otherwise the
            // index is -1.
            _shuffledList[_currentMap - 1].transform.parent.gameObject.SetActive(false);
            return;
        }
        if (_prevMap >= 0)
            _maps[_prevMap].transform.parent.gameObject.SetActive(false);
    }

    public void ActivateNextMap()
    {
        if (!PlayerManager.Instance.IsOnline.Value || IsHost)
        {
            // Past _maxMaps there is no next map, as clients are told with -1.
            if (_currentMap >= _maxMaps)
                return;
            _shuffledList[_currentMap].transform.parent.gameObject.SetActive(true);
            _shuffledList[_currentMap].StartMap();
            return;
        }
        if (_nextMap < 0)
            return;
        _maps[_nextMap].transform.parent.gameObject.SetActive(true);
        _maps[_nextMap].StartMap();
    }

    public void StartBoss()
    {
        BossStarted.Invoke();
        _intro.SetActive(false);

        if (_door != null)
            _door.TurnOn();

        Bread.Instance.PenguinTransform.position = _breadSpawn.position;
        Fred.Instance.PenguinTransform.position = _fredSpawn.position;

        if (PlayerManager.Instance.IsOnline.Value && !IsHost)
            return;

        _shuffledList[0].transform.parent.gameObject.SetActive(true);
        _shuffledList[0].StartMap();

        if (PlayerManager.Instance.IsOnline.Value)
        {
            LoadFirstMapClientRPC(_maps.IndexOf(_shuffledList[0]));
        }
    }

    [ClientRpc]
    void LoadFirstMapClientRPC(int currentMap)
    {
        // ClientRpcs also run on the host, which has already activated the map itself.
        if (IsHost)
            return;

        StartCoroutine(LoadFirstMapWithDelay(currentMap));
    }

    IEnumerator LoadFirstMapWithDelay(int currentMap)
    {
        // Clients wait half a second before showing and starting the map.
        yield return new WaitForSeconds(0.5f);
        _maps[currentMap].transform.parent.gameObject.SetActive(true);
        _maps[currentMap].StartMap();
    }

    [ClientRpc]
    void LevelCompletedClientRPC(int currentMap, int nextMap)
    {
        if (IsHost)
            return;

        // A -1 next index means the cleared map was the last one.
        if (currentMap >= 0)
            _prevMap = currentMap;
        // A -1 stays in _nextMap so that the client's ActivateNextMap shows nothing; _prevMap
        // keeps its last valid index.
        _nextMap = nextMap;

        LevelCleared.Invoke();

        Bread.Instance.PenguinTransform.position = _breadSpawn.position;
        Fred.Instance.PenguinTransform.position = _fredSpawn.position;

        // Keeps the client's count in step with the host's, although clients index by _prevMap and
        // _nextMap instead.
        _currentMap++;
    }

    public void Fail()
    {
        // Every peer hides the maps and the countdown; only the host or offline play continues
        // past the check.
        foreach (var map in _maps)
        {
            map.transform.parent.gameObject.SetActive(false);
        }

        HUDManager.Instance.EnableAndDisableCountDown(false);

        if (PlayerManager.Instance.IsOnline.Value && !IsHost)
            return;

        _failTroncho.TurnOn();

        // Offline play resets locally. Online, the RPC runs ResetBoss on every peer, host
        // included.
        if (!PlayerManager.Instance.IsOnline.Value)
            StartCoroutine(ResetBoss());
        else
            ResetBossClientRPC();
    }

    IEnumerator ResetBoss()
    {
        yield return new WaitForSeconds(_secondsToReset);
        // BossAnimator replays its reset timeline and zeroes its chain count on this event.
        BossFailed.Invoke();
        if (_door != null)
            _door.TurnOff();

        _intro.SetActive(true);

        if (PlayerManager.Instance.IsOnline.Value)
            EnableIntroClientRPC();

        _failTroncho.TurnOff();
        // Rebuilds the order, reshuffling when _randomizeOrder is set; on clients it only hides
        // the maps and zeroes _currentMap.
        StartList();
    }

    [ClientRpc]
    private void EnableIntroClientRPC()
    {
        if (IsHost)
            return;

        _intro.SetActive(true);
    }

    [ClientRpc]
    private void ResetBossClientRPC()
    {
        StartCoroutine(ResetBoss());
    }

    public void BossCompleted()
    {
        // BossAnimator calls this after the last chain-break timeline; each step is skipped when
        // its reference is missing.
        HUDManager.Instance.EnableAndDisableCountDown(false);
        
        if (_bachichaAnimator != null)
            _bachichaAnimator.Play("Idle");

        if (_door)
            _door.TurnOff();

        if (_finalCinematic != null)
            _finalCinematic.Play();

        if (_ending != null)
            _ending.SetActive(true);
    }
}
