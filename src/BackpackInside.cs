/*
 * Moves items between world and backpack layers by overlap with this trigger: an item on the world
 * layer that is inside it gets the backpack physics and sorting layers, and one that leaves
 * returns to the world layers.
 */
using UnityEngine;

public class BackpackInside : MonoBehaviour
{
    // Start is called before the first frame update
    private void Start()
    {

    }

    // Update is called once per frame
    private void Update()
    {

    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        CheckCollisions(col);
    }

    /// <summary>
    /// Re-checking every physics step catches an item released inside the backpack, because
    /// GameItem.Release resets it to the world layer while it still overlaps.
    /// </summary>
    private void OnTriggerStay2D(Collider2D col)
    {
        CheckCollisions(col);
    }

    private void CheckCollisions(Collider2D col)
    {
        if (col.gameObject.layer == LayerMask.NameToLayer("Items in World"))
        {
            col.gameObject.layer = LayerMask.NameToLayer("Items in Backpack");
            col.gameObject.GetComponent<SpriteRenderer>().sortingLayerName = "Items in Backpack";
        }
    }

    private void OnTriggerExit2D(Collider2D col)
    {
        if (col.gameObject.layer == LayerMask.NameToLayer("Items in Backpack"))
        {
            col.gameObject.layer = LayerMask.NameToLayer("Items in World");
            col.gameObject.GetComponent<SpriteRenderer>().sortingLayerName = "Items in World";
        }
    }
}
