/*
 * Shows a floating cost number over a world position and animates it for one of two players. The
 * element destroys itself when that animation finishes. Setup comes before Play: it pins the
 * element to the spawn point, fills in the text and hooks Destroy to the AnimatorFinished
 * behaviour's OnStateEntered.
 */
using UnityEngine;

public class EnergyCostsElement : MonoBehaviour
{
    public GameObject PlayerElements;
    public UnityEngine.UI.Text TxtCostPlayer;
    public Animator Animator;
    public Vector2 Offset;

    private Vector2 SpawnPos;

    public void Setup(Vector2 pos, int value)
    {
        SpawnPos = pos;
        UpdatePosition(SpawnPos);
        TxtCostPlayer.text = value.ToString();
        PlayerElements.SetActive(true);
        // Destruction is driven by the animator entering the state that carries AnimatorFinished,
        // so the element has no timer of its own.
        Animator.GetBehaviour<AnimatorFinished>().OnStateEntered += () => {Destroy(gameObject);};
    }

    void UpdatePosForDeltaChange(Vector3 deltaChange)
    {
        // Moves the anchor opposite to the delta from the stored spawn point: spawn (4,2) with
        // delta (1,0,0) anchors at (3,2).
        UpdatePosition(SpawnPos - deltaChange.ToVector2());
    }

    public void Play(PlayerSlot slot)
    {
        // The local player's slot gets the PlayPlayer1 animation, and any other slot gets
        // PlayPlayer2.
        if (slot == GameManager.Instance.LocalPlayerFaction)
        {
            Animator.SetTrigger("PlayPlayer1");
        }
        else
        {
            Animator.SetTrigger("PlayPlayer2");
        }
    }

    void Update()
    {
    }


    public void UpdatePosition(Vector2 pos)
    {
        // Viewport coordinates run from 0 to 1 across the main camera's view; assigning the result
        // to a Vector2 drops the depth.
        Vector2 newViewPortPos = Camera.main.WorldToViewportPoint(pos);
        var rt = this.transform as RectTransform;
        // Setting both anchors to that point pins the element to the same fraction of its parent,
        // and Offset then shifts it from there in anchored units.
        rt.anchorMin = rt.anchorMax = newViewPortPos;
        rt.anchoredPosition = Offset;
    }


    public void OnDestroy()
    {
    }
}
