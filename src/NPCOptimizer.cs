/*
 * Ties an NPC's extra objects and Animator to its Renderer's visibility: Start sets the starting
 * state, then Unity's OnBecameVisible and OnBecameInvisible callbacks switch both on or off
 * together.
 */
using UnityEngine;

public class NPCOptimizer : MonoBehaviour
{
    [SerializeField] private GameObject[] disableObject;
    private Animator animator;
    private void Start() {
        Renderer _renderer = GetComponent<Renderer>();
        this.animator = GetComponent<Animator>();
        // The Animator is synced only inside this loop, so an empty array or a missing Renderer
        // leaves both as authored.
        for (int i = 0; i < this.disableObject.Length; i++) {
            if (_renderer != null) {
                this.disableObject[i].SetActive(_renderer.isVisible);
                this.animator.enabled = _renderer.isVisible;
            }
        }
    }
    public void OnBecameInvisible() {
        for (int i = 0; i < this.disableObject.Length; i++) {
            this.disableObject[i].SetActive(false);
        }
        this.animator.enabled = false;
    }
    public void OnBecameVisible() {
        for (int i = 0; i < this.disableObject.Length; i++) {
            this.disableObject[i].SetActive(true);
        }
        this.animator.enabled = true;
    }
}
