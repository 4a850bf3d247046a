/*
 * A skin dummy for a single player. An unlocked dummy within _range of the interacting penguin
 * toggles slots 0 and 1 together, choosing equip or unequip by slot 0.
 */
using UnityEngine;

public class SinglePlayerManikin : SkinManikin
{
    protected override void Interact(int penguinID, Transform penguin)
    {
        if (Mathf.Abs((penguin.position - this.transform.position).magnitude) > _range || !_unLocked)
            return;

        if (_skinEquiped[0])
        {
            UnEquipSkin(0);
            UnEquipSkin(1);
        }
        else
        {
            EquipSkin(0);
            EquipSkin(1);
        }
    }
}
