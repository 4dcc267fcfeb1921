using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Shows queued messages one at a time, starting the next only once the animator is back in its
/// idle state.
/// </summary>
public class MessageQueue : MonoBehaviour
{
    public struct Message
    {
        public string text;
        public float duration;

        public Message(string text, float duration)
        {
            this.text = text;
            this.duration = duration;
        }
    }

    [SerializeField]
    private Animator animator = null;

    [SerializeField]
    private Text text = null;

    private Queue<Message> queue = new Queue<Message>();

    void Update()
    {
        if (queue.Count > 0)
        {
            // Waiting for "MessageIdle", out of any transition, stops a new message from overwriting
            // the text while the previous one is still on screen or animating in or out.
            if (animator.GetCurrentAnimatorStateInfo(0).IsName("MessageIdle") && !animator.IsInTransition(0))
            {
                StartCoroutine(ShowMessage(queue.Dequeue()));
            }
        }
    }

    private IEnumerator ShowMessage(Message message)
    {
        text.text = message.text;

        animator.SetTrigger("On");

        yield return new WaitForSeconds(message.duration);

        animator.SetTrigger("Off");
    }

    public void Enqueue(string messageText, float messageDuration)
    {
        // Empty text and durations of zero or less are dropped, so every queued message shows
        // something for some time.
        if (string.IsNullOrEmpty(messageText) || messageDuration <= 0f)
            return;

        queue.Enqueue(new Message(messageText, messageDuration));
    }
}
