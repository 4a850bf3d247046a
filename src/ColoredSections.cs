/*
 * Makes a section solid for both penguins, one of them or neither, depending on power. TurnOn
 * applies the _collideWhenOn setting and TurnOff applies _collideWhenOff. IgnoreCollisions sets
 * the physics layer of the object and its collider, toggles collision between that collider and
 * each penguin's box collider, and tints the sprite to show the state.
 */
using UnityEngine;
using Extentions;
using UnityEngine.Tilemaps;

public class ColoredSections : ElectricObject
{
    [SerializeField] private CollideWith _collideWhenOn;
    [SerializeField] private CollideWith _collideWhenOff;
    [SerializeField] private Collider2D _collider;
    [SerializeField] private SpriteRenderer _sprite;

    public override void Start()
    {
        base.Start();
    }
    
    public override void Reset()
    {
        base.Reset();
        // base.Reset may already have called TurnOn when _workOnAwake is set, and this TurnOff
        // runs after it, so the section always ends a Reset in its off setting.
        TurnOff();
    }

    public override void TurnOn()
    {
        _hasElectricity = true;
        IgnoreCollisions(_collideWhenOn);
        // Only the on transition raises ElectricObjectFinishedMovement; TurnOff raises no event.
        ElectricObjectFinishedMovement?.Invoke();
    }

    public override void TurnOff()
    {
        _hasElectricity = false;
        IgnoreCollisions(_collideWhenOff);
    }
    
    /// <summary>
    /// Physics2D.IgnoreCollision affects one collider pair at a time, so each case sets both
    /// penguins explicitly and passes false to restore contact that an earlier state ignored.
    /// </summary>
    private void IgnoreCollisions(CollideWith collisions)
    {
        // Any value other than these four cases leaves the layers, collisions and colour
        // unchanged.
        switch (collisions)
        {
            case CollideWith.None:
                gameObject.layer = 0;
                _collider.gameObject.layer = 0;
                
                Physics2D.IgnoreCollision(Bread.Instance.Penguin.BoxCollider2D, _collider);
                Physics2D.IgnoreCollision(Fred.Instance.Penguin.BoxCollider2D, _collider);
                // An alpha of 125 out of 255 shows the section about half transparent when neither
                // penguin can touch it.
                _sprite.color = new Color32(255,255,255,125);
                break;
            case CollideWith.Bread:
                gameObject.layer = 22;
                _collider.gameObject.layer = 22;
                
                Physics2D.IgnoreCollision(Bread.Instance.Penguin.BoxCollider2D, _collider, false);
                Physics2D.IgnoreCollision(Fred.Instance.Penguin.BoxCollider2D, _collider);
                _sprite.color = new Color32(255,0,0,255);
                break;
            case CollideWith.Fred:
                gameObject.layer = 23;
                _collider.gameObject.layer = 23;
                
                Physics2D.IgnoreCollision(Bread.Instance.Penguin.BoxCollider2D, _collider);
                Physics2D.IgnoreCollision(Fred.Instance.Penguin.BoxCollider2D, _collider, false);
                _sprite.color = new Color32(0,255,0,255);
                break;
            case CollideWith.Both:
                gameObject.layer = 10;
                _collider.gameObject.layer = 10;
                
                Physics2D.IgnoreCollision(Bread.Instance.Penguin.BoxCollider2D, _collider, false);
                Physics2D.IgnoreCollision(Fred.Instance.Penguin.BoxCollider2D, _collider, false);
                _sprite.color = new Color32(255,255,255,255);
                break;
        }
    }
}
