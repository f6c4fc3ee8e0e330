/*
 * Redraws four rope lines every frame so they follow their anchor points. Each rope pairs a
 * LineRenderer, found by child name in Start, with an array of anchor transforms, and point i of
 * the line is set to the world position of anchor i. The four update methods share one pattern and
 * differ only in which array and renderer they use.
 */
using UnityEngine;

public class BackpackRopes : MonoBehaviour
{
    /// <summary>
    /// Each anchor array must not be longer than its LineRenderer's position count, because
    /// SetPosition is called with every index of the array.
    /// </summary>
    public Transform[] BackgroundRopeAnchorsTransforms;
    public Transform[] ForegroundRope1AnchorsTransforms;
    public Transform[] ForegroundRope2AnchorsTransforms;
    public Transform[] ForegroundRope3AnchorsTransforms;

    private LineRenderer BackgroundRopeLineRenderer;
    private LineRenderer ForegroundRope1LineRenderer;
    private LineRenderer ForegroundRope2LineRenderer;
    private LineRenderer ForegroundRope3LineRenderer;

    // Start is called before the first frame update
    private void Start()
    {
        BackgroundRopeLineRenderer = transform.Find("BackgroundRope").GetComponent<LineRenderer>();
        ForegroundRope1LineRenderer = transform.Find("ForegroundRope1").GetComponent<LineRenderer>();
        ForegroundRope2LineRenderer = transform.Find("ForegroundRope2").GetComponent<LineRenderer>();
        ForegroundRope3LineRenderer = transform.Find("ForegroundRope3").GetComponent<LineRenderer>();

        UpdateBackgroundRopePositions();
    }

    // Update is called once per frame
    private void LateUpdate()
    {
        UpdateBackgroundRopePositions();
        UpdateForegroundRope1Positions();
        UpdateForegroundRope2Positions();
        UpdateForegroundRope3Positions();
    }

    private void UpdateBackgroundRopePositions()
    {
        // An inactive anchor reuses the last active anchor's position, so the line collapses onto
        // it instead of keeping a stale point. An inactive first anchor falls back to the world
        // origin. Example: anchors A, B (inactive), C give points A, A, C.
        Vector3 v3Pos = new Vector3();
        for (int i = 0; i < BackgroundRopeAnchorsTransforms.Length; i++)
        {
            Transform currentTransform = BackgroundRopeAnchorsTransforms[i];

            if (currentTransform.gameObject.activeSelf)
            {
                v3Pos = currentTransform.position;
            }

            BackgroundRopeLineRenderer.SetPosition(i, v3Pos);
        }
    }

    private void UpdateForegroundRope1Positions()
    {
        Vector3 v3Pos = new Vector3();
        for (int i = 0; i < ForegroundRope1AnchorsTransforms.Length; i++)
        {
            Transform currentTransform = ForegroundRope1AnchorsTransforms[i];

            if (currentTransform.gameObject.activeSelf)
            {
                v3Pos = currentTransform.position;
            }

            ForegroundRope1LineRenderer.SetPosition(i, v3Pos);
        }
    }

    private void UpdateForegroundRope2Positions()
    {
        Vector3 v3Pos = new Vector3();
        for (int i = 0; i < ForegroundRope2AnchorsTransforms.Length; i++)
        {
            Transform currentTransform = ForegroundRope2AnchorsTransforms[i];

            if (currentTransform.gameObject.activeSelf)
            {
                v3Pos = currentTransform.position;
            }

            ForegroundRope2LineRenderer.SetPosition(i, v3Pos);
        }
    }

    private void UpdateForegroundRope3Positions()
    {
        Vector3 v3Pos = new Vector3();
        for (int i = 0; i < ForegroundRope3AnchorsTransforms.Length; i++)
        {
            Transform currentTransform = ForegroundRope3AnchorsTransforms[i];

            if (currentTransform.gameObject.activeSelf)
            {
                v3Pos = currentTransform.position;
            }

            ForegroundRope3LineRenderer.SetPosition(i, v3Pos);
        }
    }
}
