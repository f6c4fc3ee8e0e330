/*
 * Makes a world object hoverable, grabbable and able to play impact sounds. GameCursor calls
 * Hover, Grab and Release. Grab registers the item in GameCursor.GrabbedItem, and while it stays
 * registered Update steers its rigidbody toward the cursor. Release picks a layer by whether a
 * joint still holds the item, and hard collisions and joint breaks play sounds.
 */
using UnityEngine;

public class GameItem : MonoBehaviour
{
    public int ResourceValue = 1;

    private Transform _transform;
    private SpriteRenderer _spriteRenderer;
    private GameObject _gameObject;
    private Rigidbody2D _rigidbody;
    private AudioSource _audioSource;
    private const float MOVE_SPEED_TO_CURSOR_WHILE_GRABBED = 20f;
    private static Color HOVER_COLOR_NOT_HOVERED = Color.white;
    private static Color HOVER_COLOR_HOVERED = new Color(0.65f, 0.65f, 0.65f, 1f);
    private const float SLOW_ROTATION_COEF = 15f;

    public AudioClip[] SoundsIngredientGather;
    public AudioClip[] SoundsItemHit;

    private void Awake()
    {
        _spriteRenderer = GetComponent<SpriteRenderer>();
        _gameObject = gameObject;
        _rigidbody = GetComponent<Rigidbody2D>();
        _transform = transform;
        _audioSource = _transform.GetComponent<AudioSource>();
    }

    // Start is called before the first frame update
    private void Start()
    {

    }

    // Update is called once per frame
    private void Update()
    {
        if (GameCursor.GrabbedItem == this)
        {
            // Velocity is proportional to the gap, so the item eases in: at 0.1 units away it
            // moves at 2 units per second, and the speed shrinks as it closes.
            Vector2 distance = GameCursor.CurrentCursorPosition - _transform.position;
            _rigidbody.velocity = distance * MOVE_SPEED_TO_CURSOR_WHILE_GRABBED;

            // Spin decays each frame. At 60 frames per second the factor is 1 - 0.0167 * 15, about
            // 0.75.
            _rigidbody.angularVelocity *= (1f - Time.deltaTime*SLOW_ROTATION_COEF);
        }
    }

    public void Hover(bool hovered)
    {
        if (hovered)
        {
            _spriteRenderer.color = HOVER_COLOR_HOVERED;
        }
        else
        {
            _spriteRenderer.color = HOVER_COLOR_NOT_HOVERED;
        }
    }

    public void Grab()
    {
        _gameObject.layer = LayerMask.NameToLayer("Grabbed Items");
        _spriteRenderer.sortingLayerName = "Grabbed Items";

        GameCursor.GrabbedItem = this;
    }

    public void Release()
    {
        // An item still attached by a joint goes back to the "Growing Items" layers instead of the
        // world layers.
        if (GetComponent<Joint2D>() == null)
        {
            _gameObject.layer = LayerMask.NameToLayer("Items in World");
            _spriteRenderer.sortingLayerName = "Items in World";
        }
        else
        {
            _gameObject.layer = LayerMask.NameToLayer("Growing Items");
            _spriteRenderer.sortingLayerName = "Growing Items";
        }

        GameCursor.GrabbedItem = null;
    }

    private void OnJointBreak2D(Joint2D brokenJoint)
    {
        Sounds.PlaySound(_audioSource, SoundsIngredientGather, 1f);
    }

    private void OnCollisionEnter2D(Collision2D col)
    {
        // playing sound with volume depending on crash velocity
        float impactVelocity = col.relativeVelocity.magnitude;

        if (impactVelocity >= Sounds.MIN_VELOCITY_FOR_SOUND)
        {
            // Lerp clamps its fraction to 0..1. An impact at the minimum velocity plays silently,
            // one halfway between the thresholds plays at half volume, and any at or above the
            // maximum plays at full volume.
            float volumeCoefficient = Mathf.Lerp(0f, 1f, (impactVelocity - Sounds.MIN_VELOCITY_FOR_SOUND) / (Sounds.MAX_VELOCITY_FOR_SOUND - Sounds.MIN_VELOCITY_FOR_SOUND));
            Sounds.PlaySound(_audioSource, SoundsItemHit, volumeCoefficient);
        }
    }
}
