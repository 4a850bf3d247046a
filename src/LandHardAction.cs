/*
 * Hard-landing action asset that adds no behavior to PenguinAction.
 */
using HutongGames.PlayMaker;
using UnityEngine;

[CreateAssetMenu(fileName = "PenguinLandHard", menuName = "Actions/LandHard", order = 1)]
public class LandHardAction : PenguinAction
{
    
}
