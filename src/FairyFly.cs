using UnityEngine;

/// <summary>
/// Moves the object in a small circle around its parent.
/// </summary>
public class FairyFly : MonoBehaviour
{
    private Transform _transform;

    private const float ANIMATION_SPEED = 1.5f;
    private const float FLY_RADIUS = 0.04f;
    private float currentAnimation;

    // Start is called before the first frame update
    void Start()
    {
        _transform = transform;
        currentAnimation = 0f;
    }

    // Update is called once per frame
    void Update()
    {
        // Counting down makes the circle run clockwise; at 1.5 rad/s one turn takes about 4.2
        // seconds.
        currentAnimation -= ANIMATION_SPEED * Time.deltaTime;
        if (currentAnimation <= 0f)
        {
            // Wrapping by 2π keeps the angle within one turn without changing sine or cosine.
            currentAnimation += 2 * Mathf.PI;
        }

        _transform.localPosition = new Vector3(Mathf.Cos(currentAnimation), Mathf.Sin(currentAnimation), 0f) * FLY_RADIUS;
    }
}
