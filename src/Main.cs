using UnityEngine;

public class Main : MonoBehaviour
{
    void Start()
    {
        // Resets the shared final quest count at scene start, since statics survive a scene
        // reload.
        Quest.FinalQuestProgress = 0;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
