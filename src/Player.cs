/*
 * Drives the player character and the fade of its backpack. FixedUpdate samples a small circle at
 * groundCheck to set isGrounded, with a short lockout after each landing or jump. Update then
 * applies horizontal input, jumping, animations and the looping walk sound, all keyed on
 * isGrounded. Static state lets GameCursor call RevealOrHideInventory, and Update eases a shared
 * 0..1 value that fades the backpack sprites, the rope colours and the front sprite. Start stores
 * this instance in a static field, so the fade applies to the Player whose Start ran last.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
    /// <summary>
    /// Set in Start. ChangeInventoryTransparency reads this instance's arrays and sprite, so it
    /// must not run before a Player has started.
    /// </summary>
    private static Player PlayerObject;
    public static Transform _transform;
    private Rigidbody2D _rigidbody2D;
    private const float PLAYER_MOVE_SPEED_X = 0.85f;
    private const float PLAYER_JUMP_SPEED = 2.5f;
    private const float GROUND_CHECK_RADIUS = 0.071f;
    public LayerMask LayerMaskForGroundCheck;

    public Transform groundCheck; //checking if player is standing on something, like ground
    private bool isGrounded;
    private float moveInput;
    private SpriteRenderer _spriteRendererFront;
    private Animator _animatorBack;
    private Animator _animatorFront;

    /// <summary>
    /// After landing or jumping, further landings are ignored for 0.5 s, so a brief bounce off the
    /// ground, or the ground check still touching it as a jump starts, does not register again.
    /// </summary>
    private float currentGroundedDelay = 0f;
    private const float GROUNDED_DELAY = 0.5f;

    private AudioSource _audioSourceWalk;
    private AudioSource _audioSource;

    /// <summary>
    /// InventoryRevealed is the target set from the cursor. InventoryRevealAnimation is 1 when the
    /// backpack and front sprite are fully opaque and 0 when they are fully transparent, so
    /// revealing the inventory fades them out.
    /// </summary>
    private static bool InventoryRevealed = false;
    private static float InventoryRevealAnimation = 0f;
    private const float INVENTORY_REVEAL_ANIMATION_SPEED = 2.5f;
    public GameObject[] ObjectsToHideOnInventoryReveal;
    public GameObject[] RopesToHideOnInventoryReveal;
    private static Color ROPE_COLOR_SOLID = new Color(0.2078432f, 0.1607843f, 0.1411765f, 1f);
    private static Color ROPE_COLOR_TRANSPARENT = new Color(0f, 0f, 0f, 0f);
    private static Color BACKPACK_COLOR_WHITE = new Color(1f, 1f, 1f, 1f);
    private static Color BACKPACK_COLOR_TRANSPARENT = new Color(1f, 1f, 1f, 0f);
    private static Color PLAYER_COLOR_SOLID = new Color(1f, 1f, 1f, 1f);
    private static Color PLAYER_COLOR_SHADOWED = new Color(1f, 1f, 1f, 0f);

    public AudioClip[] SoundPlayerLanding;
    public AudioClip[] SoundPlayerJump;

    private void Awake()
    {
        _transform = transform;
        _rigidbody2D = _transform.GetComponent<Rigidbody2D>();
        _animatorBack = _transform.Find("SpriteBack").GetComponent<Animator>();
        _animatorFront = _transform.Find("SpriteFront").GetComponent<Animator>();
        _spriteRendererFront = _transform.Find("SpriteFront").GetComponent<SpriteRenderer>();
        _audioSourceWalk = _transform.Find("SoundWalkLoop").GetComponent<AudioSource>();
        _audioSource = _transform.GetComponent<AudioSource>();
    }

    private void Start()
    {
        PlayerObject = this;
        _audioSourceWalk.Pause();
    }

    void FixedUpdate()
    {
        // Countdown timer for grounded delay
        if (currentGroundedDelay > 0f)
        {
            // Clamped at zero so the check below treats an expired delay exactly like no delay.
            currentGroundedDelay -= Time.fixedDeltaTime;
            if (currentGroundedDelay < 0f)
            {
                currentGroundedDelay = 0f;
            }
        }

        // True when any collider on the ground-check layers overlaps the circle.
        bool checkGrounded = Physics2D.OverlapCircle(groundCheck.position, GROUND_CHECK_RADIUS, LayerMaskForGroundCheck);

        // A landing is accepted only once the delay has run out, and accepting it restarts the
        // delay; leaving the ground applies at once. Example: 0.2 s after a jump the circle may
        // still touch the floor, but the 0.3 s of delay left keeps isGrounded false.
        if (isGrounded != checkGrounded)
        {
            if (checkGrounded)
            {
                if (currentGroundedDelay <= 0f)
                {
                    isGrounded = checkGrounded;
                    currentGroundedDelay = GROUNDED_DELAY;
                }
            }
            else
            {
                isGrounded = checkGrounded;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        ControlsForDebugging();
        MovePlayerByX();
        Jump();
        ChangeInventoryTransparency();
    }

    private void ControlsForDebugging()
    {
        // The Pause key halts play only when running inside the editor; builds ignore it.
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.LinuxEditor || Application.platform == RuntimePlatform.OSXEditor)
        {
            if (Input.GetKeyDown(KeyCode.Pause))
            {
                Cursor.visible = true;
                Debug.Break();
            }
        }
    }

    // Moving player
    private void MovePlayerByX()
    {

        // Here we store the horizontal input: 
        // +1 for if we want to go to the right, -1 to the left
        // Note that pressing both at the same time will give us an output of 0
        int movement = 0;

        if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow))
        {
            movement--;
        }

        if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow))
        {
            movement++;
        }

        // New velocity vector, using the movement direction and X velocity as defined above
        _rigidbody2D.velocity = new Vector2(movement * PLAYER_MOVE_SPEED_X, _rigidbody2D.velocity.y);

        // If moving right and not facing right... or else if moving left and facing right
        if ((movement > 0 && !facingRight)
            || (movement < 0 && facingRight))
        {
            // Flip
            Flip();
        }

        // Ground animations and the walk loop change only while grounded; in the air, Jump sets
        // them.
        if (isGrounded)
        {
            // Idle
            if (movement == 0)
            {
                _animatorBack.Play("Idle");
                _animatorFront.Play("Idle");

                // Pause rather than Stop keeps the loop's playback position for the next UnPause.
                _audioSourceWalk.Pause();
            }
            else
            {
                _animatorBack.Play("Walk");
                _animatorFront.Play("Walk");

                _audioSourceWalk.UnPause();
            }
        }
    }

    // Jumping
    private void Jump()
    {
        // If grounded...
        if (isGrounded)
        {
            // Jump
            if (Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.Space))
            {
                // Clearing isGrounded here and arming the delay keeps FixedUpdate from
                // re-grounding the player while the check circle still touches the floor on
                // take-off.
                isGrounded = false;
                currentGroundedDelay = GROUNDED_DELAY;
                _rigidbody2D.velocity = new Vector2(_rigidbody2D.velocity.x, PLAYER_JUMP_SPEED);
                Sounds.PlaySound(_audioSource, SoundPlayerJump, 1f);
            }
        }

        // This also runs after walking off a ledge, because FixedUpdate clears isGrounded as soon
        // as the ground check loses contact.
        if (!isGrounded)
        {
            _animatorBack.Play("Jump");
            _animatorFront.Play("Jump");

            _audioSourceWalk.Pause();
        }
    }

    // If I want the player to face the other direction
    private bool facingRight = true;
    /// <summary>
    /// Mirrors the whole object by negating its x scale, which flips every child with it.
    /// </summary>
    void Flip()
    {
        facingRight = !facingRight;
        Vector3 NewScaleX = _transform.localScale;
        NewScaleX.x *= -1;
        _transform.localScale = NewScaleX;
    }

    public static void RevealOrHideInventory(bool reveal)
    {
        if (InventoryRevealed != reveal)
        {
            InventoryRevealed = reveal;
        }
    }

    private static void ChangeInventoryTransparency()
    {
        // Attributes are rewritten only while the value is still moving, so nothing is touched
        // once it settles at 0 or 1.
        bool doUpdateAttributes = false;

        if (InventoryRevealed)
        {
            // tries to reveal this
            if (InventoryRevealAnimation > 0f)
            {
                doUpdateAttributes = true;
                // At 2.5 per second a full fade takes 0.4 s. At 60 frames per second the value
                // changes by about 0.042 each frame.
                InventoryRevealAnimation -= INVENTORY_REVEAL_ANIMATION_SPEED * Time.deltaTime;
                if (InventoryRevealAnimation < 0f)
                {
                    InventoryRevealAnimation = 0f;
                }
            }
        }
        else
        {
            // tries to hide this
            if (InventoryRevealAnimation < 1f)
            {
                doUpdateAttributes = true;
                InventoryRevealAnimation += INVENTORY_REVEAL_ANIMATION_SPEED * Time.deltaTime;
                if (InventoryRevealAnimation > 1f)
                {
                    InventoryRevealAnimation = 1f;
                }
            }
        }

        if (doUpdateAttributes)
        {
            // Player's backpack
            for (int i = 0; i < PlayerObject.ObjectsToHideOnInventoryReveal.Length; i++)
            {
                // The backpack keeps its white tint, and only its alpha follows the value.
                PlayerObject.ObjectsToHideOnInventoryReveal[i].GetComponent<SpriteRenderer>().color = Color.Lerp(BACKPACK_COLOR_TRANSPARENT, BACKPACK_COLOR_WHITE, InventoryRevealAnimation);
            }

            // Player's backpack's ropes
            for (int i = 0; i < PlayerObject.RopesToHideOnInventoryReveal.Length; i++)
            {
                GameObject ropeObject = PlayerObject.RopesToHideOnInventoryReveal[i];
                // Ropes lerp every channel, so midway they are both darker and half opaque.
                ropeObject.GetComponent<LineRenderer>().startColor = Color.Lerp(ROPE_COLOR_TRANSPARENT, ROPE_COLOR_SOLID, InventoryRevealAnimation);
                ropeObject.GetComponent<LineRenderer>().endColor = Color.Lerp(ROPE_COLOR_TRANSPARENT, ROPE_COLOR_SOLID, InventoryRevealAnimation);
            }

            // Player's front sprite
            PlayerObject._spriteRendererFront.color = Color.Lerp(PLAYER_COLOR_SHADOWED, PLAYER_COLOR_SOLID, InventoryRevealAnimation);
        }
    }

    private void OnCollisionEnter2D(Collision2D col)
    {
        // playing sound with volume depending on crash velocity
        float impactVelocity = col.relativeVelocity.magnitude;

        if (impactVelocity >= Sounds.MIN_VELOCITY_FOR_SOUND)
        {
            // Uses the same volume curve as GameItem: silent at the minimum velocity, full at or
            // above the maximum.
            float volumeCoefficient = Mathf.Lerp(0f, 1f, (impactVelocity - Sounds.MIN_VELOCITY_FOR_SOUND) / (Sounds.MAX_VELOCITY_FOR_SOUND - Sounds.MIN_VELOCITY_FOR_SOUND));
            Sounds.PlaySound(_audioSource, SoundPlayerLanding, volumeCoefficient);
        }
    }
}
