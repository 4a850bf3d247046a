/*
 * Counts presents dropped into the tree's trigger and drives the tree's animation and saved state
 * from that count. A present entering on the grab layer with the present tag is locked, remembered
 * in a list, and raises _currentState, which feeds the Animator's "State" integer. On save, the
 * count and each remembered present's position are written. On load, the host reads the count
 * back, while a client asks the server for its count through an RPC pair.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Unity.Netcode;

public class ChristmasTree : NetworkBehaviour
{
    [SerializeField] private Animator _animator = null;
    [SerializeField] private ParticleSystem _feedbackParticles = null;
    [SerializeField] private ParticleSystem _skinsAppear = null;

    private List<ChristmasPresent> _presents = new List<ChristmasPresent>();

    private int _currentState = 0;

    void Awake()
    {
        SaveSystem.OnLoad.AddListener(LoadTree);
        SaveSystem.OnLoadClient.AddListener(LoadClientTree);
        SaveSystem.OnSave.AddListener(SaveTree);
    }

    private void OnDestroy()
    {
        SaveSystem.OnLoad.RemoveListener(LoadTree);
        SaveSystem.OnLoadClient.RemoveListener(LoadClientTree);
        SaveSystem.OnSave.RemoveListener(SaveTree);
    }

    private void LoadTree()
    {
        if (SaveSystem.KeyExist("ChristmasTree_State"))
        {
            _currentState = SaveSystem.LoadData<int>("ChristmasTree_State");
            _animator.SetInteger("State", _currentState);
        }
    }

    private void LoadClientTree()
    {
        LoadTreeServerRPC();
    }

    private void SaveTree()
    {
        SaveSystem.SaveData("ChristmasTree_State", _currentState);

        foreach (ChristmasPresent present in _presents)
        {
            present.SavePresent();
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.layer == LayerUtils.GRABS)
        {
            // Present Layer
            if (collision.tag != "ChristmasPresent") return;

            ChristmasPresent present = collision.GetComponent<ChristmasPresent>();
            // PresentPlaced retags the present as "Untagged", so if it enters the trigger again it
            // fails the tag check and is not counted twice.
            present.PresentPlaced();

            _presents.Add(present);
            _currentState++;

            _feedbackParticles.Play();
            _animator.SetInteger("State", _currentState);

            // Six presents complete the tree. For example, the sixth entry raises the count from 5
            // to 6 and starts the delayed skin unlock.
            if (_currentState >= 6)
            {
                StartCoroutine(UnlockSkinWithDelay());
            }
        }
    }

    IEnumerator UnlockSkinWithDelay()
    {
        yield return new WaitForSeconds(1.0f);

        _skinsAppear.gameObject.SetActive(true);
        StaticInstance<CollectablesManager>.Instance.UnlockMultiplayerSkin(Skins.Christmas, false);
    }

    [ServerRpc(RequireOwnership = false)]
    private void LoadTreeServerRPC()
    {
        // The server sends its own count to every client, overwriting whatever state each client
        // had loaded.
        LoadTreeClientRPC(_currentState);
    }

    [ClientRpc]
    private void LoadTreeClientRPC(int state)
    {
        _currentState = state;
        _animator.SetInteger("State", _currentState);
    }
}
