/*
 * Runs one quest. Items with the required tag that touch its trigger are consumed, their
 * ResourceValue adds to progress, and reaching NumberOfRequiredItems completes the quest.
 * Completion plays a sound, spawns a reward copy and deactivates listed objects, then either rolls
 * progress back for a repeat or hides the quest. Final quests also add to a static counter shared
 * by every Quest, and the instance whose completion brings it to 7 or more starts a timed
 * countdown chain that ends in the scene-wide cleanse.
 */
using UnityEngine;
using TMPro;

public class Quest : MonoBehaviour
{
    public bool FinalQuest;
    public bool DontHideAfterCompletion;
    public bool RepeatableQuest;
    public string RequiredItemTag;
    public int NumberOfRequiredItems;
    public GameObject[] DestroyOnQuestCompletion;
    public bool Reward = true;

    private int CurrentQuestProgress = 0;
    private TextMeshPro _textMeshPro;
    private AudioSource _audioSource;

    public AudioClip[] SoundsCompleteQuest;
    public AudioClip[] SoundsAcceptItem;
    public AudioClip[] SoundsHideQuest;
    public AudioClip[] SoundsCleanse;
    public GameObject Rainbow;

    /// <summary>
    /// Set only by HideQuest; once true, further items are ignored.
    /// </summary>
    private bool QuestCompleted = false;

    void Start()
    {
        _textMeshPro = transform.Find("Tracker").GetComponent<TextMeshPro>();
        _audioSource = transform.GetComponent<AudioSource>();
        UpdateQuestTracker();
    }

    void Update()
    {

    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        // Matching items are deactivated rather than destroyed, so GameCursor has to drop its
        // hovered reference itself.
        if (col.gameObject.CompareTag(RequiredItemTag) && !QuestCompleted)
        {
            Sounds.PlaySound(_audioSource, SoundsAcceptItem, 1f);
            AddProgressToQuest(col.gameObject.GetComponent<GameItem>().ResourceValue);
            col.gameObject.SetActive(false);
        }
    }

    private void AddProgressToQuest(int change)
    {
        CurrentQuestProgress += change;
        if (CurrentQuestProgress >= NumberOfRequiredItems)
        {
            FinishQuest();
        }
        // This runs after FinishQuest, so a non-repeatable quest's text keeps any overshoot, e.g.
        // 4/3.
        UpdateQuestTracker();
    }

    private void FinishQuest()
    {
        Sounds.PlaySound(_audioSource, SoundsCompleteQuest, 1f);
        GiveReward();
        DestroyAsAReward();
        if (RepeatableQuest)
        {
            // Subtracting the target recurses into AddProgressToQuest, so surplus carries over and
            // can complete the quest again. With a target of 3, progress 6 finishes, drops to 3,
            // finishes again and ends at 0/3.
            AddProgressToQuest(-NumberOfRequiredItems);
        }
        else
        {
            HideQuest();
        }
        if (FinalQuest)
        {
            AddFinalQuestProgress(1);
        }
    }

    private void AddFinalQuestProgress(int change)
    {
        Quest.FinalQuestProgress += change;
        // Each countdown step is scheduled by method name with Invoke, one second apart. Renaming
        // any PrepareForCleanse method or StartCleanse breaks the chain without a compile error.
        if (Quest.FinalQuestProgress >= 7)
        {
            Invoke("PrepareForCleanse4Seconds", 1f);
            // The hint is found on the parent, beside this quest object.
            transform.parent.Find("Hint").GetComponent<TextMeshPro>().text = "You did it!\nI will start the Ritual in 5...";
        }

    }

    private void PrepareForCleanse4Seconds()
    {
        Sounds.PlaySound(_audioSource, SoundsAcceptItem, 1f);
        Invoke("PrepareForCleanse3Seconds", 1f);
        transform.parent.Find("Hint").GetComponent<TextMeshPro>().text = "You did it!\nI will start the Ritual in 4...";
    }

    private void PrepareForCleanse3Seconds()
    {
        Sounds.PlaySound(_audioSource, SoundsAcceptItem, 1f);
        Invoke("PrepareForCleanse2Seconds", 1f);
        transform.parent.Find("Hint").GetComponent<TextMeshPro>().text = "You did it!\nI will start the Ritual in 3...";
    }

    private void PrepareForCleanse2Seconds()
    {
        Sounds.PlaySound(_audioSource, SoundsAcceptItem, 1f);
        Invoke("PrepareForCleanse1Second", 1f);
        transform.parent.Find("Hint").GetComponent<TextMeshPro>().text = "You did it!\nI will start the Ritual in 2...";
    }

    private void PrepareForCleanse1Second()
    {
        Sounds.PlaySound(_audioSource, SoundsAcceptItem, 1f);
        Invoke("StartCleanse", 1f);
        transform.parent.Find("Hint").GetComponent<TextMeshPro>().text = "You did it!\nI will start the Ritual in 1...";
    }

    private void StartCleanse()
    {
        Sounds.PlaySound(_audioSource, SoundsAcceptItem, 1f);
        Sounds.PlaySound(_audioSource, SoundsAcceptItem, 1f);
        Sounds.PlaySound(_audioSource, SoundsAcceptItem, 1f);
        Sounds.PlaySound(_audioSource, SoundsAcceptItem, 1f);
        Sounds.PlaySound(_audioSource, SoundsAcceptItem, 1f);
        Sounds.PlaySound(_audioSource, SoundsCleanse, 1f);
        Rainbow.SetActive(true);
        Camera.main.backgroundColor = new Color(0.263261f, 0.396049f, 0.6415094f, 1f);
        // Cleanup goes through transform.root, so the root must hold ShowHint, a CircleCollider2D,
        // a Hint, a Sprite with an animator, and children Quest1 through Quest7, each with a
        // Tracker.
        transform.root.Find("Sprite").GetComponent<Animator>().Play("Fairy Animation Cast");
        Camera.main.transform.Find("RainParticles").GetComponent<ParticleSystem>().Stop();
        Camera.main.transform.Find("SoundRain").gameObject.SetActive(false);
        transform.root.gameObject.GetComponent<ShowHint>().enabled = false;
        transform.root.gameObject.GetComponent<CircleCollider2D>().enabled = false;
        transform.root.Find("Hint").gameObject.SetActive(false);
        transform.root.Find("Quest1/Tracker").gameObject.SetActive(false);
        transform.root.Find("Quest2/Tracker").gameObject.SetActive(false);
        transform.root.Find("Quest3/Tracker").gameObject.SetActive(false);
        transform.root.Find("Quest4/Tracker").gameObject.SetActive(false);
        transform.root.Find("Quest5/Tracker").gameObject.SetActive(false);
        transform.root.Find("Quest6/Tracker").gameObject.SetActive(false);
        transform.root.Find("Quest7/Tracker").gameObject.SetActive(false);
    }

    private void GiveReward()
    {
        if (Reward)
        {
            // The template is the first child of a Reward child. The clone is created without a
            // parent at the template's world position and then activated.
            GameObject ChildObjectToDuplicate = transform.Find("Reward").GetChild(0).gameObject;
            GameObject rewardObject = GameObject.Instantiate(ChildObjectToDuplicate);
            rewardObject.transform.position = ChildObjectToDuplicate.transform.position;
            rewardObject.SetActive(true);
        }
    }

    /// <summary>
    /// Listed objects are deactivated, not destroyed.
    /// </summary>
    private void DestroyAsAReward()
    {
        foreach (GameObject gameObject in DestroyOnQuestCompletion)
        {
            gameObject.SetActive(false);
        }
    }

    private void HideQuest()
    {
        // This is set even when DontHideAfterCompletion keeps the quest visible, so a finished
        // quest accepts no more items.
        QuestCompleted = true;
        if (!DontHideAfterCompletion)
        {
            Sounds.PlaySound(_audioSource, SoundsHideQuest, 1f);
            transform.root.gameObject.GetComponent<ShowHint>().enabled = false;
            transform.root.gameObject.GetComponent<CircleCollider2D>().enabled = false;
            transform.root.Find("Hint").gameObject.SetActive(false);
            transform.Find("Tracker").gameObject.SetActive(false);
        }
    }

    private void UpdateQuestTracker()
    {
        _textMeshPro.text = CurrentQuestProgress.ToString() + "/" + NumberOfRequiredItems.ToString();
    }

    /// <summary>
    /// Shared by all Quest instances. Main resets it to 0 on start, and AddFinalQuestProgress
    /// compares it with 7.
    /// </summary>
    public static int FinalQuestProgress = 0;
}
