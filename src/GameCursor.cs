/*
 * Moves a cursor object to the mouse each frame and routes clicks to items. It keeps static state
 * shared with GameItem: the cursor's world position, the item under it and the item being grabbed.
 * Trigger contacts pick the hovered item, a left press grabs it, and a release frees whatever
 * GameItem has registered as grabbed. Each frame it also tells Player whether the cursor is over
 * the backpack.
 */
using UnityEngine;

public class GameCursor : MonoBehaviour
{
    public static Vector3 CurrentCursorPosition;
    public static GameItem HoveredItem;
    public static GameItem GrabbedItem;

    private bool OutOfReach = false;
    public Transform _transform;
    private SpriteRenderer _spriteRenderer;

    public Sprite SpriteIdle;
    public Sprite SpriteGrab;
    public LayerMask LayerMaskForBackpackHover;

    private void Awake()
    {
        _transform = transform;
        _spriteRenderer = _transform.Find("Sprite").GetComponent<SpriteRenderer>();
    }

    private void Start()
    {
        UpdateCursorPosition();
    }

    private void LateUpdate()
    {
        UpdateCursorPosition();

        // A zero-length raycast tests only the point under the cursor against the backpack-hover
        // layers.
        Player.RevealOrHideInventory(Physics2D.Raycast(_transform.position, Vector2.zero, 0f, LayerMaskForBackpackHover).collider != null);

        if (Input.GetMouseButtonDown(0))
        {
            Grab();
        }

        if (Input.GetMouseButtonUp(0))
        {
            Release();
        }
    }

    private void UpdateCursorPosition()
    {
        // Zeroing z puts the cursor on the 2D play plane instead of at the camera's depth.
        Vector3 newPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        newPosition.z = 0f;
        _transform.position = newPosition;
        CurrentCursorPosition = _transform.position;
    }

    private void OnApplicationFocus(bool hasFocus)
    {
    }

    private void Grab()
    {
        _spriteRenderer.sprite = SpriteGrab;
        if (HoveredItem)
        {
            HoveredItem.Grab();
        }
    }

    private void Release()
    {
        _spriteRenderer.sprite = SpriteIdle;

        if (GrabbedItem)
        {
            GrabbedItem.Release();
        }
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        CheckForHover(col);
    }

    private void OnTriggerStay2D(Collider2D col)
    {
        CheckForHover(col);
    }

    private void CheckForHover(Collider2D col)
    {
        GameItem newHoverGameObject = col.GetComponent<GameItem>();

        // Hover is frozen while an item is grabbed, so passing over other items does not highlight
        // them.
        if (GrabbedItem == null)
        {
            CheckIfCurrentHoveredItemIsStillActive();

            if (HoveredItem == null && newHoverGameObject != null)
            {
                HoveredItem = newHoverGameObject;
                HoveredItem.Hover(true);
            }
        }
    }

    private void CheckIfCurrentHoveredItemIsStillActive()
    {
        // A deactivated item gets no exit callback, so the stale reference is dropped here to let
        // a new item be hovered.
        if (HoveredItem != null)
        {
            if (!HoveredItem.gameObject.activeSelf)
            {
                HoveredItem = null;
            }
        }
    }

    private void OnTriggerExit2D(Collider2D col)
    {
        GameItem newExitGameItem = col.GetComponent<GameItem>();
        if (HoveredItem != null && HoveredItem == newExitGameItem)
        {
            HoveredItem.Hover(false);
            HoveredItem = null;
        }
    }
}
