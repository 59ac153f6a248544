/*
 * The phone in SMS mode: the messages of the talk with one character, and the answers the player
 * can send back. Choosing an answer sends it as the scene's answer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.GamePlay
{
    /// <summary>
    /// Keeps the SMS conversation as two string lists and redraws each Text field in full from its
    /// list after every change.
    /// </summary>
    public class GamePlayPhoneSMS : MonoBehaviour
    {
        /// <summary>
        /// Set by Awake, so it points to the last phone that woke.
        /// </summary>
        public static GamePlayPhoneSMS instance;
        public Text txtMessages;
        public Text txtAnswers;
        public int npcId;
        /// <summary>
        /// One line of "header: text" per message, kept in the order the messages were added.
        /// </summary>
        public readonly List<string> messages = new List<string>();
        public readonly List<string> answers = new List<string>();

        void Awake()
        {
            instance = this;
            // The phone hides itself as soon as it wakes. Only ShowPhoneInAnim makes it visible
            // again.
            gameObject.SetActive(false);
        }

        public void CustomInit()
        {
            // CustomInit empties both the messages and the answers, then hides the phone.
            ClearMessagesContainer();
            ClearAnswers();
            gameObject.SetActive(false);
        }

        public void ShowPhoneInAnim(int npc_id)
        {
            npcId = npc_id;
            gameObject.SetActive(true);
        }

        public void HidePhoneOutAnim()
        {
            gameObject.SetActive(false);
        }

        public void ClearMessagesContainer()
        {
            messages.Clear();
            txtMessages.text = string.Empty;
        }

        public void ClearAnswers()
        {
            answers.Clear();
            txtAnswers.text = string.Empty;
        }

        /// <summary>
        /// Must be run with StartCoroutine. The message appears half a second after the call, and
        /// only if the coroutine is still running then.
        /// </summary>
        public IEnumerator SetupNPC(GamePlayScreen.GamePlayScreenState state)
        {
            yield return new WaitForSeconds(0.5f);
            AddMessage(state.headerText + ": " + state.text);
        }

        public IEnumerator SetupMe(string header, string text)
        {
            yield return new WaitForSeconds(0.5f);
            AddMessage(header + ": " + text);
        }

        void AddMessage(string message)
        {
            messages.Add(message);
            // The whole list is rejoined every time. After two messages the text is the first
            // message, a line break, then the second.
            txtMessages.text = string.Join("\n", messages);
        }

        public void SetupAnswers(ChapterDataResponse.Element el)
        {
            ClearAnswers();
            // Reads a1 to a10 in order and skips any that are null or have no text. For example,
            // if only a1 and a3 are set, two lines are shown, and the list index no longer matches
            // the a-number.
            foreach (var item in new[] { el.texts.a1, el.texts.a2, el.texts.a3, el.texts.a4, el.texts.a5, el.texts.a6, el.texts.a7, el.texts.a8, el.texts.a9, el.texts.a10 })
                if (item != null && item.text != null) answers.Add(item.text);
            txtAnswers.text = string.Join("\n", answers);
        }

        public void AnswerClickEvent(int n)
        {
            // The answers are cleared first, so the choice cannot be made twice. The number n then
            // goes unchanged to the play screen, flagged true.
            ClearAnswers();
            GamePlayScreen.instance.OnAnswerButton(n, true);
        }
    }
}
