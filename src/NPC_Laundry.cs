/*
 * Reacts to the WindController whose GameObject is named "Wind". When wind starts, it plays the
 * pick timeline and swaps one randomly chosen static cloth sprite for its animated twin. When wind
 * stops, it plays the hang timeline and hides that animated sprite. EnableHangingCloth, a public
 * method, shows the chosen static sprite again.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Playables;

public class NPC_Laundry : MonoBehaviour
{
    [SerializeField] private SpriteRenderer[] _animatedCloth;
    [SerializeField] private SpriteRenderer[] _staticCloth;

    [SerializeField] private PlayableDirector _pickCloth;
    [SerializeField] private PlayableDirector _hangCloth;

    /// <summary>
    /// One index is used for both arrays, so the entries of _animatedCloth and _staticCloth must
    /// line up by position.
    /// </summary>
    private int _randomCloth;

    private void Awake()
    {
        // Only a wind object named exactly "Wind" is used. If none is found, an error is logged
        // and the cloth never reacts.
        WindController wind = FindObjectsOfType<WindController>().FirstOrDefault(n => n.name == "Wind");
        if (wind != null)
        {
            wind.WindStarted += PickClothes;
            wind.WindStoped += HangClothes;
        }
        else
        {
            Debug.LogError("Porque alguien ha cambiado el nombre del GameObject de viento?");
        }
    }

    public void PickClothes(WindController wind)
    {
        _pickCloth.Play();
        _hangCloth.Stop();
        // The upper bound is exclusive, so the index is always below _animatedCloth.Length.
        _randomCloth = Random.Range(0, _animatedCloth.Length);
        _staticCloth[_randomCloth].enabled = false;
        _animatedCloth[_randomCloth].enabled = true;
    }

    public void HangClothes()
    {
        _pickCloth.Stop();
        _hangCloth.Play();
        _animatedCloth[_randomCloth].enabled = false;
    }

    public void EnableHangingCloth()
    {
        _staticCloth[_randomCloth].enabled = true;
    }
}
