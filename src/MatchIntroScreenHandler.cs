/*
 * Fills the match-intro names and arena, fires the Animator's "Show" trigger, and raises
 * OnAnimationFinished once the AnimatorFinished behaviour reports a state entry. Setup must run
 * before StartAnimation so that the handler is subscribed. Update copies VeilAlpha to the veil
 * every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class MatchIntroScreenHandler : MonoBehaviour
{
    public static MatchIntroScreenHandler Instance;

    public Animator Animator;
    public Text TxtLocalPlayerName;
    public Text TxtOtherPlayerName;
    public Text TxtArenaName;
    public CanvasGroup VeilCanvasGroup;

    public float VeilAlpha = 1f;

    public event System.Action OnAnimationFinished;

    private void Awake()
    {
        Instance = this;
    }

    public void Setup(string localPlName, string otherPlName, string arenaName)
    {
        TxtLocalPlayerName.text = localPlName;
        TxtOtherPlayerName.text = otherPlName;
        TxtArenaName.text = arenaName;

        Animator.GetBehaviour<AnimatorFinished>().OnStateEntered += HandleAnimationFinished;
    }

    void HandleAnimationFinished()
    {
        // Unsubscribing before raising the event means it fires only once for each Setup.
        Animator.GetBehaviour<AnimatorFinished>().OnStateEntered -= HandleAnimationFinished;
        OnAnimationFinished();
    }

    void Update()
    {
        VeilCanvasGroup.alpha = VeilAlpha;
    }

    public void StartAnimation()
    {
        Animator.SetTrigger("Show");
    }
}
